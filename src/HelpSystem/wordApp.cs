/*
 * Wraps one hidden Word instance and one document opened from WordFilePath. OpenDocument must run
 * first because it creates both wordApplication and doc. The getters then hand out the document's
 * paragraph and inline picture collections and keep the latest ones in fields. DocumentParser
 * inherits this class and drives the selection through wordApplication.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using Microsoft.Win32;
using Microsoft.Office.Interop.Word;


namespace HelpSystem
{
    public class WordApp
    {
        public Microsoft.Office.Interop.Word.ApplicationClass wordApplication;
        private Microsoft.Office.Interop.Word.Document doc;

        private Microsoft.Office.Interop.Word.Paragraphs DocParagraphs;
        public string WordFilePath;
        private Microsoft.Office.Interop.Word.InlineShapes Inshapes;

        public WordApp()
        {
            wordApplication = null;
            DocParagraphs = null;
            WordFilePath = "";

        }
        public WordApp(string WordDocumentFilePath)
        {
            DocParagraphs = null;
            wordApplication = null;
            WordFilePath = WordDocumentFilePath;
        }
        public string DocumentFilePath
        {
            get { return WordFilePath; }
            set { WordFilePath = value; }
        }
        public void OpenDocument()
        {
            wordApplication = new Microsoft.Office.Interop.Word.ApplicationClass();
            // Optional COM parameters are passed by reference as Missing.Value. The document opens
            // read-only and not visible, in a Word window that is also hidden.
            object oMissing = System.Reflection.Missing.Value;
            object path = WordFilePath;
            object readOnly = true;
            object isVisible = false;
            wordApplication.Visible = false;
            doc = wordApplication.Documents.Open(ref path, ref oMissing, ref readOnly, ref oMissing, ref oMissing, ref oMissing,
                                            ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref isVisible,
                                            ref oMissing, ref oMissing, ref oMissing, ref oMissing);
            doc.Activate();
        }
        /// <summary>
        /// Floating shapes are converted to inline first, so pictures show up in InlineShapes and
        /// can be addressed by index.
        /// </summary>
        public Microsoft.Office.Interop.Word.InlineShapes getInlineDocumentShape()
        {
            foreach (Microsoft.Office.Interop.Word.Shape s in doc.Shapes)
                s.ConvertToInlineShape();

            return Inshapes = doc.InlineShapes;
        }

        public Microsoft.Office.Interop.Word.Paragraphs getDocumentParagraphs()
        {
            return DocParagraphs = doc.Paragraphs;
        }


    }
}
