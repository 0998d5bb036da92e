// Stand-in for Word's interop assembly (Microsoft.Office.Interop.Word): the members that
// DocAnalyze calls, reading a .docx with DocumentFormat.OpenXml. A .doc throws on Open, as Word
// does on a file it cannot open.
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Office.Core;
using W = DocumentFormat.OpenXml.Wordprocessing;
using Wp = DocumentFormat.OpenXml.Drawing.Wordprocessing;

namespace Microsoft.Office.Interop.Word
{
    public enum WdStatistic { wdStatisticPages = 2 }

    public enum WdInlineShapeType { wdInlineShapePicture = 3, wdInlineShapeChart = 12, wdInlineShapeSmartArt = 15 }

    public enum WdPaperSize { wdPaperLetter = 2, wdPaperA3 = 6, wdPaperA4 = 7, wdPaperB5 = 11, wdPaperCustom = 41 }

    public class Application
    {
        /// <summary>
        /// Only stores the value; Word shows or hides its window by it.
        /// </summary>
        public bool Visible { get; set; }
        public Documents Documents { get; } = new Documents();

        /// <summary>
        /// Does nothing here; Word closes when Quit is called.
        /// </summary>
        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
        }
    }

    public class Documents
    {
        /// <summary>
        /// Opens the document read-only; the other arguments change nothing here.
        /// </summary>
        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly)
        {
            return new Document(WordprocessingDocument.Open((string)FileName, false));
        }
    }

    public class Document
    {
        private readonly WordprocessingDocument document;
        private readonly W.Body body;

        internal Document(WordprocessingDocument document)
        {
            this.document = document;
            body = document.MainDocumentPart.Document.Body;
        }

        /// <summary>
        /// Pages come from the statistics Word stored in the file; a document has one at least.
        /// </summary>
        public int ComputeStatistics(WdStatistic Statistic, ref object IncludeFootnotesAndEndnotes)
        {
            // Statistic and the footnote argument are ignored, so every statistic gives the page
            // count stored in the file, where Word lays the document out and counts.
            string pages = Drawing.Extended(document)?.Pages?.Text;
            return pages == null ? 1 : int.Parse(pages);
        }

        /// <summary>
        /// The body's paragraphs, table cells' included, text boxes' not.
        /// </summary>
        public Paragraphs Paragraphs
        {
            get
            {
                return new Paragraphs(body.Descendants<W.Paragraph>().Where(p => !InTextBox(p))
                    .Select(p => new Paragraph { Range = new Range(string.Concat(p.Descendants<W.Text>().Where(t => !InTextBox(t)).Select(t => t.Text)) + "\r") })
                    .ToList());
            }
        }

        private static bool InTextBox(OpenXmlElement e)
        {
            return e.Ancestors().Any(a => a.LocalName == "txbxContent");
        }

        /// <summary>
        /// Floating (anchored) drawings.
        /// </summary>
        public Shapes Shapes
        {
            get
            {
                return new Shapes(body.Descendants<Wp.Anchor>().Select(Graphic).Where(e => e != null)
                    .Select(e => new Shape { Type = Drawing.TypeOf(e), TextFrame = new TextFrame(Drawing.TextOf(e, "\r")) }).ToList());
            }
        }

        /// <summary>
        /// Drawings in the line of text.
        /// </summary>
        public InlineShapes InlineShapes
        {
            get
            {
                return new InlineShapes(body.Descendants<Wp.Inline>().Select(Graphic).Where(e => e != null)
                    .Select(e => new InlineShape
                    {
                        Type = e.LocalName == "pic" ? WdInlineShapeType.wdInlineShapePicture
                            : e.LocalName == "chart" ? WdInlineShapeType.wdInlineShapeChart : WdInlineShapeType.wdInlineShapeSmartArt
                    }).ToList());
            }
        }

        private static OpenXmlElement Graphic(OpenXmlElement drawing)
        {
            return drawing.GetFirstChild<DocumentFormat.OpenXml.Drawing.Graphic>()?.GraphicData?.FirstChild;
        }

        /// <summary>
        /// The first section's page size, either way round, to a twentieth of a millimetre or so.
        /// </summary>
        public PageSetup PageSetup
        {
            get
            {
                W.PageSize size = body.Descendants<W.SectionProperties>().FirstOrDefault()?.GetFirstChild<W.PageSize>();
                uint width = size?.Width?.Value ?? 12240;
                uint height = size?.Height?.Value ?? 15840;
                Func<uint, uint, bool> fits = (w, h) => Math.Abs((int)Math.Min(width, height) - (int)w) <= 20 && Math.Abs((int)Math.Max(width, height) - (int)h) <= 20;
                WdPaperSize paper = fits(11906, 16838) ? WdPaperSize.wdPaperA4
                    : fits(12240, 15840) ? WdPaperSize.wdPaperLetter
                    : fits(16838, 23811) ? WdPaperSize.wdPaperA3
                    : fits(10319, 14571) ? WdPaperSize.wdPaperB5 : WdPaperSize.wdPaperCustom;
                return new PageSetup { PaperSize = paper };
            }
        }

        public object BuiltInDocumentProperties
        {
            get { return new DocumentProperties(document); }
        }

        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            document.Dispose();
        }
    }

    public class Paragraphs : OpenXmlCollection<Paragraph>
    {
        internal Paragraphs(List<Paragraph> list) : base(list)
        {
        }
    }

    public class Paragraph
    {
        public Range Range { get; internal set; }
    }

    public class Range
    {
        internal Range(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }

    public class Shapes : OpenXmlCollection<Shape>
    {
        internal Shapes(List<Shape> list) : base(list)
        {
        }
    }

    public class Shape
    {
        public MsoShapeType Type { get; internal set; }
        public TextFrame TextFrame { get; internal set; }
    }

    public class TextFrame
    {
        internal TextFrame(string text)
        {
            HasText = string.IsNullOrEmpty(text) ? 0 : -1;
            TextRange = new Range(text ?? "");
        }

        public int HasText { get; private set; }
        public Range TextRange { get; private set; }
    }

    public class InlineShapes : OpenXmlCollection<InlineShape>
    {
        internal InlineShapes(List<InlineShape> list) : base(list)
        {
        }
    }

    public class InlineShape
    {
        public WdInlineShapeType Type { get; internal set; }
    }

    public class PageSetup
    {
        public WdPaperSize PaperSize { get; internal set; }
    }
}
