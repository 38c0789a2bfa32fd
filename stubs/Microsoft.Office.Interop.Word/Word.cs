// A plain stand-in for Microsoft Word's object model, for machines without Word. It reads .docx
// files (WordprocessingML in a zip) with the framework's System.IO.Compression and System.Xml,
// and holds only the types and members that HelpSystem calls, each doing for it what Word does.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Word
{
    public enum WdUnderline { wdUnderlineNone, wdUnderlineSingle }

    public enum WdListType { wdListNoNumbering, wdListBullet, wdListSimpleNumbering }

    public class ApplicationClass
    {
        public ApplicationClass()
        {
            Documents = new Documents(this);
            Selection = new Selection();
        }

        public bool Visible { get; set; }
        public Documents Documents { get; private set; }
        public Selection Selection { get; private set; }
        public string Caption { get { return "Microsoft Word"; } }
    }

    public class Documents
    {
        private readonly ApplicationClass application;

        internal Documents(ApplicationClass application)
        {
            this.application = application;
        }

        /// <summary>
        /// Opens the .docx named by the first argument; the other fifteen are Word's open options,
        /// which change nothing that the stand-in reads.
        /// </summary>
        public Document Open(ref object FileName, ref object option2, ref object option3, ref object option4,
            ref object option5, ref object option6, ref object option7, ref object option8, ref object option9,
            ref object option10, ref object option11, ref object option12, ref object option13,
            ref object option14, ref object option15, ref object option16)
        {
            return new Document(application, (string)FileName);
        }
    }

    public class Document : _Document
    {
        internal Document(ApplicationClass application, string fileName) : base(application, fileName)
        {
        }
    }

    public class _Document
    {
        private static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        private static readonly XNamespace R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        private static readonly XNamespace Rel = "http://schemas.openxmlformats.org/package/2006/relationships";
        private static readonly XNamespace A = "http://schemas.openxmlformats.org/drawingml/2006/main";
        private static readonly XNamespace WP = "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing";

        // Bit flags of one character's formatting.
        internal const int BoldFlag = 1, ItalicFlag = 2, UnderlineFlag = 4;

        private readonly List<Paragraph> paragraphs = new List<Paragraph>();
        private readonly List<InlineShape> pictures = new List<InlineShape>();
        private readonly Dictionary<string, XElement> styles = new Dictionary<string, XElement>();
        private readonly Dictionary<string, XElement> abstractNums = new Dictionary<string, XElement>();
        private readonly Dictionary<string, string> nums = new Dictionary<string, string>();
        // Running counters for each list (numId), one per level.
        private readonly Dictionary<string, int[]> counters = new Dictionary<string, int[]>();

        internal _Document(ApplicationClass application, string fileName)
        {
            using (ZipArchive zip = new ZipArchive(File.OpenRead(fileName)))
            {
                foreach (XElement style in Part(zip, "word/styles.xml").Elements(W + "style"))
                    styles[(string)style.Attribute(W + "styleId")] = style;
                XElement numbering = Part(zip, "word/numbering.xml");
                foreach (XElement abstractNum in numbering.Elements(W + "abstractNum"))
                    abstractNums[(string)abstractNum.Attribute(W + "abstractNumId")] = abstractNum;
                // Only the abstractNumId is kept from each w:num, so any lvlOverride or
                // startOverride is ignored; Word applies those and restarts or renumbers such a
                // list.
                foreach (XElement num in numbering.Elements(W + "num"))
                    nums[(string)num.Attribute(W + "numId")] = Val(num.Element(W + "abstractNumId"));
                Dictionary<string, string> targets = Part(zip, "word/_rels/document.xml.rels").Elements(Rel + "Relationship")
                    .ToDictionary(r => (string)r.Attribute("Id"), r => (string)r.Attribute("Target"));

                XElement body = Part(zip, "word/document.xml").Element(W + "body");
                // Every w:p under the body counts, including those inside text boxes, which Word
                // keeps in the text box's own story and leaves out of Document.Paragraphs.
                foreach (XElement p in body.Descendants(W + "p"))
                    paragraphs.Add(ReadParagraph(p));
                foreach (XElement drawing in body.Descendants(W + "drawing"))
                {
                    XAttribute embed = drawing.Descendants(A + "blip").Select(b => b.Attribute(R + "embed")).FirstOrDefault();
                    MemoryStream data = new MemoryStream();
                    if (embed != null)
                        using (Stream s = zip.GetEntry("word/" + targets[embed.Value]).Open())
                            s.CopyTo(data);
                    pictures.Add(new InlineShape(application, data.ToArray(), drawing.Element(WP + "inline") != null));
                }
            }
        }

        /// <summary>
        /// The stand-in keeps one window per document, so there is nothing to bring forward.
        /// </summary>
        public void Activate()
        {
        }

        public Paragraphs Paragraphs { get { return new Paragraphs(paragraphs); } }

        public InlineShapes InlineShapes { get { return new InlineShapes(pictures.Where(s => s.Inline)); } }

        /// <summary>
        /// The floating pictures, as they stand when asked.
        /// </summary>
        public IEnumerable<Shape> Shapes { get { return pictures.Where(s => !s.Inline).Select(s => new Shape(s)).ToList(); } }

        private static XElement Part(ZipArchive zip, string name)
        {
            ZipArchiveEntry entry = zip.GetEntry(name);
            if (entry == null)
                return new XElement("missing");
            using (Stream s = entry.Open())
                return XDocument.Load(s).Root;
        }

        private static string Val(XElement e)
        {
            return e == null ? null : (string)e.Attribute(W + "val");
        }

        private Paragraph ReadParagraph(XElement p)
        {
            XElement pPr = p.Element(W + "pPr");
            XElement style = null;
            string styleId = Val(pPr?.Element(W + "pStyle"));
            if (styleId != null)
                styles.TryGetValue(styleId, out style);
            // The name is always given English capitals, whatever the display language, while
            // Word's NameLocal is the localized style name.
            string name = Val(style?.Element(W + "name")) ?? styleId ?? "Normal";
            // Word shows its built-in names, which a .docx stores in lower case, capitalised.
            if (name.StartsWith("heading "))
                name = "H" + name.Substring(1);
            else if (name.StartsWith("toc "))
                name = "TOC" + name.Substring(3);

            string text = "";
            List<int> formats = new List<int>();
            foreach (XElement run in p.Descendants(W + "r").Where(r => r.Ancestors(W + "p").First() == p))
            {
                int format = Format(run.Element(W + "rPr"));
                foreach (XElement e in run.Elements())
                {
                    string part = e.Name == W + "t" ? e.Value : e.Name == W + "tab" ? "\t" : "";
                    text += part;
                    formats.AddRange(Enumerable.Repeat(format, part.Length));
                }
            }
            // The paragraph mark carries the formatting stored in the paragraph's properties.
            formats.Add(Format(pPr?.Element(W + "rPr")));
            XElement numPr = pPr?.Element(W + "numPr") ?? style?.Element(W + "pPr")?.Element(W + "numPr");
            return new Paragraph(name, new Range(text + "\r", formats.ToArray(), ReadListFormat(numPr)));
        }

        /// <summary>
        /// Only direct run properties count here: bold or italic from a paragraph or character
        /// style gives 0, and a double or other underline reads as none, whereas Word reports
        /// formatting as displayed and the actual underline style.
        /// </summary>
        private static int Format(XElement rPr)
        {
            return (On(rPr?.Element(W + "b")) ? BoldFlag : 0) | (On(rPr?.Element(W + "i")) ? ItalicFlag : 0)
                | (Val(rPr?.Element(W + "u")) == "single" ? UnderlineFlag : 0);
        }

        private static bool On(XElement toggle)
        {
            return toggle != null && !new[] { "0", "false", "off" }.Contains(Val(toggle));
        }

        /// <summary>
        /// Counts the paragraph in its list and builds the number that Word shows from the level's
        /// lvlText, e.g. "%1.%2." with counters 2 and 1 gives "2.1.".
        /// </summary>
        private ListFormat ReadListFormat(XElement numPr)
        {
            string numId = Val(numPr?.Element(W + "numId"));
            string abstractNumId;
            XElement abstractNum;
            if (numId == null || !nums.TryGetValue(numId, out abstractNumId) || !abstractNums.TryGetValue(abstractNumId, out abstractNum))
                return new ListFormat(WdListType.wdListNoNumbering, 1, "");
            int level = int.Parse(Val(numPr.Element(W + "ilvl")) ?? "0");
            int[] count;
            if (!counters.TryGetValue(numId, out count))
                counters[numId] = count = new int[9];
            count[level] = count[level] == 0 ? Start(abstractNum, level) : count[level] + 1;
            // A deeper level starts again after a shallower one.
            for (int k = level + 1; k < count.Length; k++)
                count[k] = 0;
            XElement lvl = Level(abstractNum, level);
            string listString = Val(lvl?.Element(W + "lvlText")) ?? "";
            // Every numbered level is written in decimal, whereas Word shows letter or Roman
            // formats as letters or Roman numerals.
            for (int k = 0; k <= level; k++)
                listString = listString.Replace("%" + (k + 1), (count[k] == 0 ? Start(abstractNum, k) : count[k]).ToString());
            // Any list that is not a bullet list reports wdListSimpleNumbering, whereas Word can
            // also report outline, mixed and other list types.
            WdListType type = Val(lvl?.Element(W + "numFmt")) == "bullet" ? WdListType.wdListBullet : WdListType.wdListSimpleNumbering;
            return new ListFormat(type, level + 1, listString);
        }

        private static XElement Level(XElement abstractNum, int level)
        {
            return abstractNum.Elements(W + "lvl").FirstOrDefault(l => (string)l.Attribute(W + "ilvl") == level.ToString());
        }

        private static int Start(XElement abstractNum, int level)
        {
            return int.Parse(Val(Level(abstractNum, level)?.Element(W + "start")) ?? "1");
        }
    }

    public class Paragraphs : List<Paragraph>
    {
        internal Paragraphs(IEnumerable<Paragraph> items) : base(items)
        {
        }

        public new Paragraph this[int index] { get { return base[index - 1]; } }
    }

    public class Words : List<Range>
    {
        internal Words(IEnumerable<Range> items) : base(items)
        {
        }

        public new Range this[int index] { get { return base[index - 1]; } }
    }

    public class InlineShapes : List<InlineShape>
    {
        internal InlineShapes(IEnumerable<InlineShape> items) : base(items)
        {
        }

        public new InlineShape this[int index] { get { return base[index - 1]; } }
    }

    public class Style
    {
        internal Style(string nameLocal)
        {
            NameLocal = nameLocal;
        }

        public string NameLocal { get; private set; }
    }

    public class Paragraph
    {
        internal Paragraph(string styleName, Range range)
        {
            Style = new Style(styleName);
            Range = range;
        }

        public Style Style { get; private set; }
        public Range Range { get; private set; }
    }

    public class ListFormat
    {
        internal ListFormat(WdListType listType, int listLevelNumber, string listString)
        {
            ListType = listType;
            ListLevelNumber = listLevelNumber;
            ListString = listString;
        }

        public WdListType ListType { get; private set; }
        public int ListLevelNumber { get; private set; }
        public string ListString { get; private set; }
    }

    /// <summary>
    /// A paragraph or a word: its text, each character's formatting and its paragraph's list format.
    /// </summary>
    public class Range
    {
        private readonly int[] formats;

        internal Range(string text, int[] formats, ListFormat listFormat)
        {
            Text = text;
            this.formats = formats;
            ListFormat = listFormat;
        }

        public string Text { get; private set; }
        public ListFormat ListFormat { get; private set; }
        public Range FormattedText { get { return this; } }

        // -1 where every character has the format, as Word reports true; 0 otherwise.
        public int Bold { get { return Has(_Document.BoldFlag); } }
        /// <summary>
        /// Mixed formatting across the range gives 0 for Bold and Italic and none for Underline
        /// here, whereas Word returns wdUndefined (9999999).
        /// </summary>
        public int Italic { get { return Has(_Document.ItalicFlag); } }
        public WdUnderline Underline
        {
            get { return Has(_Document.UnderlineFlag) == -1 ? WdUnderline.wdUnderlineSingle : WdUnderline.wdUnderlineNone; }
        }

        /// <summary>
        /// Splits as Word does: a word keeps its trailing spaces, and any other character, such as
        /// a punctuation mark, a tab or the paragraph mark, is a word of its own.
        /// </summary>
        public Words Words
        {
            get
            {
                List<Range> words = new List<Range>();
                for (int i = 0; i < Text.Length; )
                {
                    int start = i++;
                    if (char.IsLetterOrDigit(Text[start]))
                        while (i < Text.Length && char.IsLetterOrDigit(Text[i]))
                            i++;
                    while (i < Text.Length && Text[i] == ' ')
                        i++;
                    words.Add(new Range(Text.Substring(start, i - start), formats.Skip(start).Take(i - start).ToArray(), ListFormat));
                }
                return new Words(words);
            }
        }

        private int Has(int flag)
        {
            return formats.All(f => (f & flag) != 0) ? -1 : 0;
        }
    }

    /// <summary>
    /// A floating picture; converting it makes it an inline shape in its place.
    /// </summary>
    public class Shape
    {
        private readonly InlineShape picture;

        internal Shape(InlineShape picture)
        {
            this.picture = picture;
        }

        public InlineShape ConvertToInlineShape()
        {
            picture.Inline = true;
            return picture;
        }
    }

    public class InlineShape
    {
        internal InlineShape(ApplicationClass application, byte[] data, bool inline)
        {
            Application = application;
            Data = data;
            Inline = inline;
        }

        internal byte[] Data { get; private set; }
        internal bool Inline { get; set; }
        public ApplicationClass Application { get; private set; }

        public void Select()
        {
            Application.Selection.Picture = this;
        }
    }

    public class Selection
    {
        internal InlineShape Picture { get; set; }

        /// <summary>
        /// Puts the selected picture, from its image part, on the clipboard as a Bitmap.
        /// </summary>
        public void CopyAsPicture()
        {
            using (Image image = Image.FromStream(new MemoryStream(Picture.Data)))
                Clipboard.SetImage(new Bitmap(image));
        }
    }
}
