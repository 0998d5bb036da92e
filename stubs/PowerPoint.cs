// Stand-in for PowerPoint's interop assembly (Microsoft.Office.Interop.PowerPoint): the members
// that PptAnalyze calls, reading a .pptx with DocumentFormat.OpenXml. A .ppt throws on Open, as
// PowerPoint does on a file it cannot open.
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Office.Core;
using P = DocumentFormat.OpenXml.Presentation;

namespace Microsoft.Office.Interop.PowerPoint
{
    /// <summary>
    /// In the order of the file format's slide size types (screen4x3, letter, A4, ...).
    /// </summary>
    public enum PpSlideSizeType
    {
        ppSlideSizeOnScreen = 1, ppSlideSizeLetterPaper, ppSlideSizeA4Paper, ppSlideSize35MM, ppSlideSizeOverhead,
        ppSlideSizeBanner, ppSlideSizeCustom, ppSlideSizeLedgerPaper, ppSlideSizeA3Paper, ppSlideSizeB4ISOPaper,
        ppSlideSizeB5ISOPaper, ppSlideSizeB4JISPaper, ppSlideSizeB5JISPaper, ppSlideSizeHagakiCard,
        ppSlideSizeOnScreen16x9, ppSlideSizeOnScreen16x10
    }

    public class Application
    {
        public Presentations Presentations { get; } = new Presentations();

        /// <summary>
        /// Does nothing here; PowerPoint closes when Quit is called.
        /// </summary>
        public void Quit()
        {
        }
    }

    public class Presentations
    {
        /// <summary>
        /// Opens the presentation read-only; the other arguments change nothing here.
        /// </summary>
        public Presentation Open(string FileName, MsoTriState ReadOnly, MsoTriState Untitled, MsoTriState WithWindow)
        {
            return new Presentation(PresentationDocument.Open(FileName, false));
        }
    }

    public class Presentation
    {
        private static readonly string[] sizeTypes = { "screen4x3", "letter", "A4", "35mm", "overhead", "banner", "custom",
            "ledger", "A3", "B4ISO", "B5ISO", "B4JIS", "B5JIS", "hagakiCard", "screen16x9", "screen16x10" };

        private readonly PresentationDocument document;

        internal Presentation(PresentationDocument document)
        {
            this.document = document;
        }

        public Slides Slides
        {
            get
            {
                PresentationPart part = document.PresentationPart;
                IEnumerable<P.SlideId> ids = part.Presentation.SlideIdList?.Elements<P.SlideId>() ?? new P.SlideId[0];
                return new Slides(ids.Select((id, i) => new Slide(i + 1, (SlidePart)part.GetPartById(id.RelationshipId))).ToList());
            }
        }

        /// <summary>
        /// The slide size type stored in the file, custom where it names none.
        /// </summary>
        public PageSetup PageSetup
        {
            get
            {
                string type = document.PresentationPart.Presentation.SlideSize?.Type?.InnerText ?? "custom";
                return new PageSetup { SlideSize = (PpSlideSizeType)(Array.IndexOf(sizeTypes, type) + 1) };
            }
        }

        public object BuiltInDocumentProperties
        {
            get { return new DocumentProperties(document); }
        }

        public void Close()
        {
            document.Dispose();
        }
    }

    public class Slides : OpenXmlCollection<Slide>
    {
        internal Slides(List<Slide> list) : base(list)
        {
        }
    }

    public class Slide
    {
        internal Slide(int index, SlidePart part)
        {
            SlideIndex = index;
            Shapes = new Shapes(part.Slide.CommonSlideData.ShapeTree.Elements().Where(Drawing.IsShape).Select(e => new Shape(e)).ToList());
        }

        public int SlideIndex { get; private set; }
        public Shapes Shapes { get; private set; }
    }

    public class Shapes : OpenXmlCollection<Shape>
    {
        internal Shapes(List<Shape> list) : base(list)
        {
        }
    }

    public class GroupShapes : OpenXmlCollection<Shape>
    {
        internal GroupShapes(List<Shape> list) : base(list)
        {
        }
    }

    public class Shape
    {
        private readonly OpenXmlElement element;

        internal Shape(OpenXmlElement element)
        {
            this.element = element;
        }

        public MsoShapeType Type
        {
            get { return Drawing.TypeOf(element); }
        }

        public GroupShapes GroupItems
        {
            get { return new GroupShapes(element.Elements().Where(Drawing.IsShape).Select(e => new Shape(e)).ToList()); }
        }

        public MsoTriState HasTextFrame
        {
            get { return Drawing.TextOf(element, "\r") == null ? MsoTriState.msoFalse : MsoTriState.msoTrue; }
        }

        public TextFrame TextFrame
        {
            get { return new TextFrame { TextRange = new TextRange { Text = Drawing.TextOf(element, "\r") } }; }
        }
    }

    public class TextFrame
    {
        public TextRange TextRange { get; internal set; }
    }

    public class TextRange
    {
        public string Text { get; internal set; }
    }

    public class PageSetup
    {
        public PpSlideSizeType SlideSize { get; internal set; }
    }
}
