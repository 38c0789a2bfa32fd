/*
 * Runs the whole conversion from the command line: the parser reads the Word document and writes
 * the project's files and XML, then the convertor turns that project's HelpSystem folder into HTML
 * and prints its path.
 */
using System;
using HelpSystem;

namespace HelpSystemExample
{
    /// <summary>
    /// Turns a Word document into a help project: HelpSystemExample.exe DOCUMENT PROJECTNAME.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // Fewer than two arguments throws IndexOutOfRangeException before anything is written.
            DocumentParser parser = new DocumentParser(args[1]);
            parser.DocumentFilePath = args[0];
            parser.OpenDocument();
            string projectFolder = parser.getPath();
            parser.createrFiles();
            parser.ParsToXml();

            HtmlConvertor convertor = new HtmlConvertor();
            convertor.FileDocumentPath = projectFolder + "\\HelpSystem";
            convertor.HtmlConvertorFunction();
            Console.WriteLine(convertor.FileDocumentPath);
        }
    }
}
