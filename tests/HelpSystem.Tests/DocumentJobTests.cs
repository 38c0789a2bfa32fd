/*
 * Runs the example program as a separate mono process on a sample .docx. It then checks the help
 * project left under a temporary HOME: topic, paragraph and list XML, table-of-contents nesting,
 * and the generated pages and support files.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace HelpSystem.Tests
{
    public class DocumentJobTests
    {
        /// <summary>
        /// Joins the shown form of each element the XPath selects with '|', so one string compares
        /// a whole sequence in document order; no match gives an empty string.
        /// </summary>
        private static string Runs(XmlNode node, string xpath, Func<XmlElement, string> show)
        {
            return string.Join("|", node.SelectNodes(xpath).Cast<XmlElement>().Select(show));
        }

        [Fact]
        public void ExampleTurnsTheDocumentIntoAHelpProject()
        {
            // A fresh folder under the temp path serves as HOME, so the project is written where
            // the test can find it and delete it.
            string home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(home);
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            ProcessStartInfo start = new ProcessStartInfo("mono",
                "\"" + Path.Combine(bin, "HelpSystemExample.exe") + "\" \"" + Path.Combine(bin, "Data", "Sample.docx") + "\" Demo");
            start.UseShellExecute = false;
            start.RedirectStandardError = true;
            start.EnvironmentVariables["HOME"] = home;
            // MONO_IOMAP=all lets mono accept the backslash-joined paths the program builds and
            // match file names without regard to case.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process example = Process.Start(start))
            {
                // Standard error is read to the end before waiting, so a full pipe cannot stall
                // the child, and its text becomes the failure message.
                string errors = example.StandardError.ReadToEnd();
                example.WaitForExit();
                Assert.True(example.ExitCode == 0, errors);
            }

            string folder = Path.Combine(home, "HelpSystemProject", "Demo", "HelpSystem");
            XmlDocument document = new XmlDocument();
            document.Load(Path.Combine(folder, "Document.xml"));
            Assert.Equal("Introduction 1|Scope 1.1|Usage 2",
                Runs(document, "/Document/Topic", t => t.GetAttribute("Name") + " " + t.GetAttribute("Level")));
            // An empty Format means plain text; each run's trailing paragraph mark is trimmed
            // before comparing.
            Assert.Equal(":Plain text, |Bold:bold words |:and |Italic:italic |:end.",
                Runs(document, "/Document/Topic[1]/Paragraph/Text", t => t.GetAttribute("Format") + ":" + t.InnerText.TrimEnd('\r', '\n')));
            Assert.Equal("wdListBullet 1 First item|wdListBullet 2 Nested item",
                Runs(document, "/Document/Topic[2]/List", l => l.GetAttribute("ListType") + " " + l.GetAttribute("ListLevel") + " " + l.InnerText));
            // The empty paragraph is closed before the next one opens.
            Assert.Equal(2, document.SelectNodes("/Document/Topic[3]/Paragraph").Count);

            XmlDocument toc = new XmlDocument();
            toc.Load(Path.Combine(folder, "TableOfContent.xml"));
            // The TOC Heading is no entry, an entry with no number has an empty level, an entry followed by
            // one two levels deeper is kept, and stepping back from depth 4 to 3 closes one parent.
            Assert.Equal("1 Introduction 1|1.1 Scope 1|1.1.1 Goals 1|1.1.1.1 Detail 1|1.1.2 Limits 1|2 Usage 2|2.1.1 Steps 2| Glossary 3",
                Runs(toc, "//Topic", t => t.GetAttribute("level") + " " + t.GetAttribute("name") + " " + t.GetAttribute("page")));
            // 2.1.1 hangs straight under 2 although it skips a level, and 1.1.2 returns under 1.1
            // after the depth-4 entry.
            Assert.Equal("1.1|2.1.1", Runs(toc, "/TableOfContent/Topic/Topic", t => t.GetAttribute("level")));
            Assert.Equal("1.1.1|1.1.2", Runs(toc, "/TableOfContent/Topic/Topic/Topic", t => t.GetAttribute("level")));

            foreach (string file in new[] { "Index.xml", "TOC.aspx.cs", "Header.aspx", "Header.aspx.cs", "Index.html", "main.html", "bck.jpg", "1.html", "1.1.html", "2.html" })
                Assert.True(File.Exists(Path.Combine(folder, file)), file);
            // The temporary HOME is removed only when every assertion passed, so a failure leaves
            // it in place.
            Directory.Delete(home, true);
        }
    }
}
