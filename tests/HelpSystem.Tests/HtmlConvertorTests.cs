/*
 * Checks HtmlConvertor against hand-written Document.xml: each topic becomes a page named by its
 * Level, with a heading depth, escaped text, format tags, nested lists and images. A Level that
 * leaves the folder, or a page that already exists, stops the run.
 */
using System.IO;
using Xunit;

namespace HelpSystem.Tests
{
    public class HtmlConvertorTests
    {
        /// <summary>
        /// Each call gets its own random temp folder ending in HelpSystem, holding the given topics
        /// inside a Document root; the folder is never deleted afterwards.
        /// </summary>
        private static HtmlConvertor Convertor(string documentXml)
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "HelpSystem");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Document.xml"), "<Document>" + documentXml + "</Document>");
            HtmlConvertor convertor = new HtmlConvertor();
            convertor.FileDocumentPath = folder;
            return convertor;
        }

        [Fact]
        public void WritesAPagePerTopicByLevel()
        {
            HtmlConvertor convertor = Convertor(
                "<Topic Name='A &amp; B' Level='3'><Paragraph><Text Format='Bold,Italic'>x &lt; y</Text><Text Format=''>z</Text></Paragraph></Topic>"
                + "<Topic Name='Sub' Level='3.1'><List ListLevel='1'><Text Format=''>one</Text></List>"
                + "<List ListLevel='2'><Text Format=''>two</Text></List><List ListLevel='1'><Text Format=''>three</Text></List></Topic>"
                + "<Topic Name='Deep' Level='3.1.2' />"
                + "<Topic Name='Nest' Level='4'><List ListLevel='1'><Text Format=''>a</Text></List><List ListLevel='2'><Text Format=''>b</Text></List>"
                + "<Paragraph><List ListLevel='1'><Text Format=''>c</Text></List><Text Format=''>d</Text></Paragraph><Image src='41'>AA==</Image></Topic>");
            // The stylesheet name is given without its extension; the page links help.css.
            convertor.CssFile = "help";
            convertor.HtmlConvertorFunction();

            string page = File.ReadAllText(Path.Combine(convertor.FileDocumentPath, "3.html"));
            Assert.Contains("<link href=\"help.css\" rel=\"stylesheet\" type=\"text/css\">", page);
            // Level 3 gives h1, the entities come out escaped again, and Bold,Italic wraps the
            // text in b, then i.
            Assert.Contains("<h1> A &amp; B </h1><p><b><i> x &lt; y</i></b> z</p>", page);
            // A deeper ListLevel opens a ul inside the current one, and returning to level 1
            // closes it.
            Assert.Contains("<h2> Sub </h2><ul> <li> one </li><ul> <li> two </li></ul> <li> three </li></ul>",
                File.ReadAllText(Path.Combine(convertor.FileDocumentPath, "3.1.html")));
            Assert.Contains("<h3> Deep </h3>", File.ReadAllText(Path.Combine(convertor.FileDocumentPath, "3.1.2.html")));
            // Nested lists all close before the paragraph, a list inside it is written once, and the image is read beside the page.
            Assert.Contains("<h1> Nest </h1><ul> <li> a </li><ul> <li> b </li></ul></ul><p><ul> <li> c </li></ul> d</p>  <img src=\"Image41.jpeg\" /><br>",
                File.ReadAllText(Path.Combine(convertor.FileDocumentPath, "4.html")));
        }

        [Fact]
        public void RefusesALevelOutsideTheFolderAndAnExistingPage()
        {
            // A Level holding .. would put the page outside the folder, so the run throws
            // InvalidDataException and writes nothing there.
            HtmlConvertor outside = Convertor("<Topic Name='Out' Level='../Out' />");
            Assert.Throws<InvalidDataException>(() => outside.HtmlConvertorFunction());
            Assert.False(File.Exists(Path.Combine(outside.FileDocumentPath, "..", "Out.html")));

            HtmlConvertor existing = Convertor("<Topic Name='One' Level='1' /><Topic Name='Two' Level='2' />");
            File.WriteAllText(Path.Combine(existing.FileDocumentPath, "1.html"), "kept");
            // An existing 1.html makes the run throw IOException without overwriting it, and the
            // topic after it gets no page.
            Assert.Throws<IOException>(() => existing.HtmlConvertorFunction());
            Assert.Equal("kept", File.ReadAllText(Path.Combine(existing.FileDocumentPath, "1.html")));
            Assert.False(File.Exists(Path.Combine(existing.FileDocumentPath, "2.html")));
        }
    }
}
