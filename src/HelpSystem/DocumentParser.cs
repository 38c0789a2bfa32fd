/*
 * Turns an opened Word document into XML help files inside a per-project folder under My
 * Documents. The inherited OpenDocument must load the document first. createrFiles then builds the
 * folder, the empty XML files and the copied setup files, and it sets the path field that
 * ParsToXml writes into, so it must run before ParsToXml. ParsToXml walks the paragraphs once.
 * Heading paragraphs and the body after them become Topic elements in Document.xml, with text
 * runs, lists and embedded JPEG images, while TOC-styled paragraphs become nested Topic elements
 * in TableOfContent.xml. FormatingFunction supplies the format labels that group words into runs.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.Xml;
using Microsoft.Win32;
using Microsoft.Office.Interop.Word;



namespace HelpSystem
{
    public class DocumentParser : WordApp
    {
        private string projectName;
        /// <summary>
        /// Set only by getPath; createrFiles and ParsToXml read the field directly, so it holds
        /// nothing useful until getPath has run.
        /// </summary>
        private string path;

        /// <summary>
        /// Rebuilds path from My Documents and the current ProjectName on each call and keeps it in
        /// the field. For project Demo the result is &lt;My Documents&gt;\HelpSystemProject\Demo;
        /// with the default empty name it ends in a backslash.
        /// </summary>
        public String getPath()
        {
            // The user's My Documents folder, e.g. Documents and Settings\<user>\My Documents.
            path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\HelpSystemProject";
            path = path + "\\" + ProjectName;
            return path;
        }
        public string ProjectName
        {
            get { return projectName; }
            set { projectName = value; }
        }
        public DocumentParser()
        {

            projectName = "";
        }
        public DocumentParser(string ProjectName)
        {

            projectName = ProjectName;
        }

        /// <summary>
        /// Labels the format of the 1-based word at index as a comma list in the fixed order Bold,
        /// Italic, UnderLine, e.g. "Bold,UnderLine" for a bold single-underlined word and "" for
        /// plain text. An index past the last word also gives "", which the callers' look-ahead
        /// loops depend on.
        /// </summary>
        public string FormatingFunction(Microsoft.Office.Interop.Word.Words obj, int index)
        {
            if (index > obj.Count)
            {
                return "";
            }

            string string1 = "";
            // Word reports a font flag applied to the whole word as -1; any other value counts as
            // not set here.
            if (obj[index].Bold.ToString() == "-1")
            {
                string1 = "Bold";
            }
            if (obj[index].Italic.ToString() == "-1")
            {
                if (string1 != "")
                {
                    string1 = string1 + ",Italic";
                }
                else
                {
                    string1 = "Italic";
                }
            }
            // Only single underline is recognized; other underline kinds leave no label.
            if (obj[index].Underline.ToString() == "wdUnderlineSingle")
            {
                if (string1 != "")
                {
                    string1 = string1 + ",UnderLine";
                }
                else
                {
                    string1 = "UnderLine";
                }
            }
            return string1;





        }

        /// <summary>
        /// Creates &lt;path&gt;\HelpSystem and the three XML files when they are absent; the checks
        /// matter because FileMode.CreateNew throws on an existing file. Setup files are copied
        /// from the HelpSetupFile folder beside the running program with overwrite on, so each run
        /// refreshes them. A missing source makes File.Copy throw, so true is the only value
        /// returned.
        /// </summary>
        public Boolean createrFiles()
        {
        
            
                if (!(System.IO.Directory.Exists(getPath() + "\\HelpSystem")))
                {
                    System.IO.Directory.CreateDirectory(getPath() + "\\HelpSystem");
                }
                string file = path + "\\HelpSystem";
                if (!(File.Exists(file + "\\TableOfContent.xml")))
                {
                    FileStream fs;
                    fs = new FileStream(file + "\\TableOfContent.xml", FileMode.CreateNew);
                    fs.Close();
                }
                if (!(File.Exists(file + "\\Document.xml")))
                {
                    FileStream fs;
                    fs = new FileStream(file + "\\Document.xml", FileMode.CreateNew);
                    fs.Close();
                }
                if (!(File.Exists(file + "\\Index.xml")))
                {
                    FileStream fs;
                    fs = new FileStream(file + "\\Index.xml", FileMode.CreateNew);
                    fs.Close();
                }
                string PickingPath;
                PickingPath = System.Windows.Forms.Application.StartupPath.ToString();
                PickingPath +="\\HelpSetupFile";
                File.Copy(PickingPath + "\\TOC.aspx.cs", file + "\\TOC.aspx.cs", true);
                File.Copy(PickingPath + "\\Header.aspx", file + "\\Header.aspx", true);
                File.Copy(PickingPath + "\\Header.aspx.cs", file + "\\Header.aspx.cs", true);
                File.Copy(PickingPath + "\\Index.html", file + "\\Index.html", true);
                File.Copy(PickingPath + "\\main.html", file + "\\main.html", true);
                File.Copy(PickingPath + "\\bck.jpg", file + "\\bck.jpg", true);
         return true;
        }

        /// <summary>
        /// Needs path from createrFiles and the document from OpenDocument. The three writers
        /// replace the files' content, and Index.xml receives only an empty Index root.
        /// endElementNo counts TableOfContent Topics left open for children; checkNode counts
        /// elements still open under the Document root so each heading's Topic can be fully closed.
        /// </summary>
        public void ParsToXml()
        {
            string pathName = path + "\\HelpSystem\\";
            XmlTextWriter tocWriter;
            XmlTextWriter Writer;
            XmlTextWriter Index;
            int endElementNo = 0;
            int checkNode = 0;

            tocWriter = new XmlTextWriter(pathName + "\\TableOfContent.xml", null);
            Writer = new XmlTextWriter(pathName + "\\Document.xml", null);
            Index = new XmlTextWriter(pathName + "\\Index.xml", null);
            tocWriter.Formatting = Formatting.Indented;
            // No WriteStartDocument call is made, so each file's declaration is written by hand as
            // an xml processing instruction before its root.
            tocWriter.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
            tocWriter.WriteStartElement("TableOfContent");
            Writer.Formatting = Formatting.Indented;
            Writer.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
            Writer.WriteStartElement("Document");
            Index.Formatting = Formatting.Indented;
            Index.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
            Index.WriteStartElement("Index");
            Microsoft.Office.Interop.Word.Paragraphs p;
            p = getDocumentParagraphs();

            // Floating shapes are made inline first, so every picture is reachable by position.
            // imageNo walks that collection across all topics, pairing the nth ImageStyle
            // paragraph with the nth inline shape.
            Microsoft.Office.Interop.Word.InlineShapes insl = getInlineDocumentShape();
            int imageNo = 1;

            // The loop is 1-based and stops one short of Count, so the p[i + 1] look-aheads start
            // in range. The body loop below advances i itself, so after a topic the for loop
            // resumes at the next unread paragraph; paragraphs that are neither Heading, TOC nor
            // inside a topic are skipped.
            for (int i = 1; i < p.Count; i++)
            {


                string stylename = p[i].Style.NameLocal;

                if (stylename.StartsWith("Heading "))
                {
                    Microsoft.Office.Interop.Word.Words ws;
                    string nodeName;
                    string numerateName;
                    nodeName = p[i].Range.Text;
                    nodeName = nodeName.Trim();
                    // The heading's visible list number, e.g. "2.1." written as Level "2.1"; an
                    // unnumbered heading gets an empty Level.
                    numerateName = p[i].Range.ListFormat.ListString;
                    numerateName = numerateName.Trim();
                    numerateName = numerateName.TrimEnd('.');

                    Writer.WriteStartElement("Topic");
                    checkNode++;
                    Writer.WriteAttributeString("Name", nodeName);
                    Writer.WriteAttributeString("Level", numerateName);

                    // Each pass moves i onto the following paragraph before handling it. The loop
                    // ends when the next paragraph is a heading or the document runs out.
                    string nextStyleName = p[i + 1].Style.NameLocal;
                    while (!nextStyleName.StartsWith("Heading "))
                    {
                        i++;

                        if (nextStyleName == ("ImageStyle"))
                        {
                            Writer.WriteStartElement("Image");


                            checkNode++;
                            // src joins the heading number and the running image counter with no
                            // separator. For Level 2.1 and the third picture it is "2.13", and the
                            // file saved below is Image2.13.Jpeg.
                            Writer.WriteAttributeString("src", numerateName + imageNo);
                            // Selecting the shape lets Selection.CopyAsPicture put it on the
                            // clipboard. The Caption attribute is taken from the Application
                            // object's caption and is written only when that differs from
                            // "Microsoft Word".
                            insl[imageNo].Select();
                            string newStr;
                            newStr = insl[imageNo].Application.Caption;
                            if ((newStr) != ("Microsoft Word"))
                            {
                                Writer.WriteAttributeString("Caption", newStr);
                            }
                            wordApplication.Selection.CopyAsPicture();
                            IDataObject data = Clipboard.GetDataObject();
                            // The clipboard bitmap is copied into bm and disposed; bm is what gets
                            // saved as JPEG into the HelpSystem folder.
                            Bitmap clipboardBitmap = (Bitmap)data.GetData("Bitmap", true);
                            System.Drawing.Bitmap bm = new Bitmap(clipboardBitmap);
                            clipboardBitmap.Dispose();

                            string name;
                            name = "Image" + numerateName + imageNo;
                            string path2 = path + "\\HelpSystem\\" + name + ".Jpeg";

                            bm.Save(path2, System.Drawing.Imaging.ImageFormat.Jpeg);
                            bm.Dispose();


                            // The saved JPEG is read back and embedded as Base64 in 1000-byte
                            // chunks. The loop continues while a read fills the buffer, so a
                            // 2500-byte file goes out as 1000, 1000 and 500 bytes, and an exact
                            // multiple ends with one empty read.
                            FileStream fs;
                            fs = new FileStream(path + "\\HelpSystem\\" + name + ".Jpeg", FileMode.OpenOrCreate);
                            System.IO.BinaryReader br = new System.IO.BinaryReader(fs);

                            int ciCount = 1000;
                            byte[] bu = new byte[ciCount];
                            int i1 = 0;
                            do
                            {
                                i1 = br.Read(bu, 0, ciCount);
                                Writer.WriteBase64(bu, 0, i1);
                            } while (ciCount <= i1);
                            br.Close();
                            checkNode--;
                            Writer.WriteEndElement();



                            Clipboard.Clear();
                            imageNo++;
                        }
                        else
                        {
                            // Records whether this body paragraph opened a Paragraph element that
                            // must be closed after its words.
                            Boolean paragraphOpen = false;
                            ws = p[i].Range.Words;
                            if (p[i].Range.Words.Count >= 1)
                            {


                                // A Paragraph element is opened only when the first word is not in
                                // a list, and closed at the end of the paragraph.
                                if (ws[1].FormattedText.ListFormat.ListType.ToString() == "wdListNoNumbering")
                                {
                                    checkNode++;
                                    Writer.WriteStartElement("Paragraph");
                                    paragraphOpen = true;
                                }


                                // Each word either starts a formatted text run or, at the first
                                // list word, starts a List that consumes the rest of the
                                // paragraph.
                                for (int j = 1; j <= ws.Count; j++)
                                {
                                    if (ws[j].FormattedText.ListFormat.ListType.ToString() == "wdListNoNumbering")
                                    {

                                        string textStr = "";
                                        // Consecutive words with the same label merge into one
                                        // Text element. Word's words keep their trailing spaces,
                                        // so bold "Hello " and "world " give Format "Bold" and
                                        // text "Hello world ".
                                        string format = FormatingFunction(ws, j);

                                        Writer.WriteStartElement("Text");
                                        checkNode++;
                                        Writer.WriteAttributeString("Format", format);
                                        textStr = ws[j].Text;
                                        if (j + 1 <= ws.Count)
                                        {
                                            // Past the last word FormatingFunction returns "", so
                                            // an unformatted run would match it; the bounds check
                                            // below breaks out instead of reading beyond the
                                            // collection.
                                            while (FormatingFunction(ws, j + 1) == format)
                                            {
                                                if (j + 1 <= ws.Count)
                                                {
                                                    j++;
                                                    textStr = textStr + "" + ws[j].Text;
                                                }
                                                else
                                                {

                                                    break;
                                                }
                                            }
                                        }
                                        checkNode--;
                                        Writer.WriteValue(textStr);
                                        Writer.WriteEndElement();
                                    }


                                    else//list type
                                    {

                                        // An already opened Paragraph is then not closed after the
                                        // words; the closing steps at the end of the topic close
                                        // it instead.
                                        paragraphOpen = false;


                                        // The ListType name and ListLevelNumber of the first list
                                        // word describe the whole List element.
                                        String listType = ws[j].FormattedText.ListFormat.ListType.ToString();
                                        Writer.WriteStartElement("List");
                                        checkNode++;
                                        string level = Convert.ToString(ws[j].FormattedText.ListFormat.ListLevelNumber);
                                        Writer.WriteAttributeString("ListType", listType);
                                        Writer.WriteAttributeString("ListLevel", level);



                                        string testString = "";
                                        string FinalListFormat = "";
                                        // Scans the paragraph's words from the first rather than
                                        // from j, writing each run of equal format as a Text
                                        // element. n and j advance once per word, so j ends past
                                        // Count and the outer loop finishes the paragraph; e.g.
                                        // words Bold, Bold, plain from j = 1 give two Text
                                        // elements and leave j at 4.
                                        for (int n = 1; n <= ws.Count; )
                                        {
                                            if (n + 1 <= ws.Count)
                                            {

                                                if (FormatingFunction(ws, n) == FormatingFunction(ws, n + 1))
                                                {
                                                    testString = testString + "" + ws[n].Text;
                                                    FinalListFormat = FormatingFunction(ws, n);
                                                    n++;
                                                    j++;
                                                }

                                                else
                                               {
                                                   checkNode++;
                                                   // A format change ends the current run: the word is
                                                   // appended after a space, the text is trimmed, and
                                                   // the run is written before starting afresh.
                                                   testString = testString + " " + ws[n].Text;
                                                   FinalListFormat = FormatingFunction(ws, n);
                                                   testString = testString.Trim();
                                                   Writer.WriteStartElement("Text");
                                                   Writer.WriteAttributeString("Format", FinalListFormat);
                                                   Writer.WriteValue(testString);
                                                   Writer.WriteEndElement();
                                                   checkNode--;
                                                   testString = "";
                                                   FinalListFormat = "";
                                                   n++;
                                                   j++;
                                                
                                               }

                                            }
                                           
                                            else
                                            {
                                                // The last word ends the final run whatever its
                                                // format.
                                                testString = testString + "" + ws[n].Text;
                                                FinalListFormat = FormatingFunction(ws, n);
                                                testString = testString.Trim();
                                                Writer.WriteStartElement("Text");
                                                checkNode++;
                                                Writer.WriteAttributeString("Format", FinalListFormat);
                                                Writer.WriteValue(testString);
                                                Writer.WriteEndElement();
                                                checkNode--;
                                                testString = "";
                                                FinalListFormat = "";
                                                n++;
                                                j++;
                                            }

                                        }
                                        Writer.WriteEndElement();
                                        checkNode--;


                                    }
                                }

                                if (paragraphOpen)
                                {
                                    Writer.WriteEndElement();
                                    checkNode--;
                                }


                            }
                            else
                            {
                                i++;
                            }
                        }
                        // At the last paragraph the body loop ends with i resting on it.
                        if (i + 1 <= p.Count)
                            nextStyleName = p[i + 1].Style.NameLocal;
                        else
                            break;
                    }
                    // This end call and the checkNode loop close every element opened since the
                    // Topic, the Topic included, so the next heading starts a sibling Topic under
                    // Document.
                    Writer.WriteEndElement();
                    checkNode--;

                    while (checkNode > 0)
                    {
                        Writer.WriteEndElement();
                        checkNode--;
                    }
                }



                // The TOC Heading style titles the table and is no entry.
                else if (stylename.StartsWith("TOC ") && stylename != "TOC Heading")
                {


                    string myNodeName = p[i].Style.NameLocal;
                    string content = p[i].Range.Text;
                    content = content.Trim();

                    // The text after "TOC " is the entry depth, e.g. style TOC 2 gives "2".
                    string depth = myNodeName.Substring(4);

                    // Entry text is split on tabs into number, title and page; an entry with no
                    // number has one tab and gets an empty number.
                    string[] str = content.Split('\t');
                    if (str.Length == 2)
                        str = new string[] { "", str[0], str[1] };
                    // Drops the trailing dot as heading Levels do, so "2.1." is written as level
                    // "2.1".
                    str[0] = str[0].TrimEnd('.');


                    // The next paragraph's style decides nesting; a non-TOC paragraph counts as
                    // depth 0 so that open parents get closed.
                    string nextDepth = p[i + 1].Style.NameLocal;
                    nextDepth = nextDepth.Trim();
                    if (!(nextDepth.StartsWith("TOC ")))
                    {
                        nextDepth = "0";
                    }
                    else
                    {
                        nextDepth = nextDepth.Substring(4);
                        nextDepth = nextDepth.TrimEnd('.');
                    }

                    if (p[i].Style.NameLocal.StartsWith("TOC "))
                    {

                        if (Convert.ToInt16(nextDepth) - Convert.ToInt16(depth) == 0)
                        {


                            tocWriter.WriteStartElement("Topic");
                            tocWriter.WriteAttributeString("level", str[0]);
                            tocWriter.WriteAttributeString("name", str[1]);
                            tocWriter.WriteAttributeString("page", str[2]);
                            tocWriter.WriteEndElement();


                        }

                        // Next entry deeper: the entry stays open and endElementNo counts it.
                        if (Convert.ToInt16(nextDepth) - Convert.ToInt16(depth) >= 1)
                        {
                            tocWriter.WriteStartElement("Topic");
                            tocWriter.WriteAttributeString("level", str[0]);
                            tocWriter.WriteAttributeString("name", str[1]);
                            tocWriter.WriteAttributeString("page", str[2]);
                            endElementNo = endElementNo + 1;
                        }

                        // Shallower next entry: close one open parent per level stepped back, and
                        // all of them when returning to depth 1.
                        if (Convert.ToInt16(nextDepth) - Convert.ToInt16(depth) < 0)
                        {

                            tocWriter.WriteStartElement("Topic");
                            tocWriter.WriteAttributeString("level", str[0]);
                            tocWriter.WriteAttributeString("name", str[1]);
                            tocWriter.WriteAttributeString("page", str[2]);
                            tocWriter.WriteEndElement();

                            // Example: TOC 3 followed by TOC 1 writes the entry, closes two open
                            // parents, and the depth-1 check closes any still open. Followed by a
                            // non-TOC paragraph (depth 0), it closes up to three.
                            int stepBack = Convert.ToInt16(depth) - Convert.ToInt16(nextDepth);
                            while (endElementNo > 0 && stepBack > 0)
                            {
                                tocWriter.WriteEndElement();
                                endElementNo = endElementNo - 1;
                                stepBack = stepBack - 1;

                            }
                            if (nextDepth == "1")
                            {
                                while (endElementNo >= 1)
                                {
                                    tocWriter.WriteEndElement();
                                    endElementNo = endElementNo - 1;

                                }
                            }
                        }
                    }
                }
            }
            // The roots are ended before each writer closes, finishing TableOfContent.xml,
            // Document.xml and the empty Index.xml.
            tocWriter.WriteEndElement();


            tocWriter.Close();


            Writer.WriteEndElement();


            Writer.Close();


            Index.WriteEndElement();
            Index.Close();
        }
    }
}
