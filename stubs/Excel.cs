// Stand-in for Excel's interop assembly (Microsoft.Office.Interop.Excel): the members that
// XlsAnalyze calls, reading an .xlsx with DocumentFormat.OpenXml. An .xls throws on Open, as Excel
// does on a file it cannot open.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Office.Core;
using S = DocumentFormat.OpenXml.Spreadsheet;
using Xdr = DocumentFormat.OpenXml.Drawing.Spreadsheet;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlRangeValueDataType { xlRangeValueDefault = 10 }

    public enum XlSheetVisibility { xlSheetVisible = -1, xlSheetHidden = 0, xlSheetVeryHidden = 2 }

    public enum XlWindowView { xlNormalView = 1, xlPageBreakPreview = 2 }

    public enum XlPaperSize
    {
        xlPaperLetter = 1, xlPaperLetterSmall, xlPaperTabloid, xlPaperLedger, xlPaperLegal, xlPaperStatement,
        xlPaperExecutive, xlPaperA3, xlPaperA4, xlPaperA4Small, xlPaperA5, xlPaperB4, xlPaperB5, xlPaperFolio,
        xlPaperQuarto, xlPaper10x14, xlPaper11x17, xlPaperNote, xlPaperEnvelope9, xlPaperEnvelope10,
        xlPaperEnvelope11, xlPaperEnvelope12, xlPaperEnvelope14, xlPaperCsheet, xlPaperDsheet, xlPaperEsheet,
        xlPaperEnvelopeDL, xlPaperEnvelopeC5, xlPaperEnvelopeC3, xlPaperEnvelopeC4, xlPaperEnvelopeC6,
        xlPaperEnvelopeC65, xlPaperEnvelopeB4, xlPaperEnvelopeB5, xlPaperEnvelopeB6, xlPaperEnvelopeItaly,
        xlPaperEnvelopeMonarch, xlPaperEnvelopePersonal, xlPaperFanfoldUS, xlPaperFanfoldStdGerman,
        xlPaperFanfoldLegalGerman, xlPaperUser = 256
    }

    public class Application
    {
        /// <summary>
        /// These three flags only store a value here; in Excel they stop screen redrawing, show or
        /// hide the window and suppress prompts.
        /// </summary>
        public bool ScreenUpdating { get; set; }
        public bool Visible { get; set; }
        public bool DisplayAlerts { get; set; }
        public Workbooks Workbooks { get; } = new Workbooks();
        public Window ActiveWindow { get; } = new Window();

        /// <summary>
        /// Does nothing here; Excel closes the application.
        /// </summary>
        public void Quit()
        {
        }
    }

    public class Window
    {
        /// <summary>
        /// Setting View changes only this stored value; in Excel it switches the window's view.
        /// </summary>
        public XlWindowView View { get; set; } = XlWindowView.xlNormalView;
    }

    public class Workbooks
    {
        /// <summary>
        /// Opens the workbook read-only; the other arguments change nothing here.
        /// </summary>
        public _Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable,
            object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            return new _Workbook(SpreadsheetDocument.Open(Filename, false));
        }

        /// <summary>
        /// Empty here; Excel closes every open workbook.
        /// </summary>
        public void Close()
        {
        }
    }

    public class _Workbook
    {
        private readonly SpreadsheetDocument document;

        internal _Workbook(SpreadsheetDocument document)
        {
            this.document = document;
        }

        /// <summary>
        /// The worksheets in workbook order.
        /// </summary>
        public Sheets Sheets
        {
            get
            {
                WorkbookPart part = document.WorkbookPart;
                List<string> strings = part.SharedStringTablePart?.SharedStringTable.Elements<S.SharedStringItem>()
                    .Select(si => string.Concat(si.Descendants<S.Text>().Where(t => !(t.Parent is S.PhoneticRun)).Select(t => t.Text)))
                    .ToList();
                // Chart sheets are left out, although Excel's Sheets collection includes them.
                return new Sheets(part.Workbook.Sheets.Elements<S.Sheet>()
                    .Where(s => part.GetPartById(s.Id) is WorksheetPart)
                    .Select(s => new Worksheet(s, (WorksheetPart)part.GetPartById(s.Id), strings)).ToList());
            }
        }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            // SaveChanges is ignored and nothing is saved; Excel saves or discards by that
            // argument.
            document.Dispose();
        }
    }

    public class Sheets : OpenXmlCollection<Worksheet>
    {
        internal Sheets(List<Worksheet> list) : base(list)
        {
        }
    }

    public class Worksheet
    {
        private readonly S.Worksheet sheet;
        private readonly Dictionary<Tuple<int, int>, object> values = new Dictionary<Tuple<int, int>, object>();
        private readonly Shapes shapes;

        internal Worksheet(S.Sheet entry, WorksheetPart part, List<string> strings)
        {
            sheet = part.Worksheet;
            string state = entry.State?.InnerText;
            Visible = state == "hidden" ? XlSheetVisibility.xlSheetHidden
                : state == "veryHidden" ? XlSheetVisibility.xlSheetVeryHidden : XlSheetVisibility.xlSheetVisible;
            foreach (S.Cell cell in sheet.Descendants<S.Cell>())
            {
                string text = cell.CellValue?.Text;
                string type = cell.DataType?.InnerText;
                object value;
                if (type == "inlineStr")
                {
                    value = cell.InlineString.InnerText;
                }
                else if (text == null)
                {
                    continue;
                }
                else if (type == "s")
                {
                    value = strings[int.Parse(text)];
                }
                else if (type == "b")
                {
                    value = text == "1";
                }
                else if (type == "str" || type == "e")
                {
                    // An error cell gives its text here, where Excel returns an integer error
                    // code.
                    value = text;
                }
                else
                {
                    // Every other value comes back as a double, dates included; Excel gives a
                    // DateTime for a date-formatted cell.
                    value = double.Parse(text, CultureInfo.InvariantCulture);
                }
                values[Position(cell.CellReference.Value)] = value;
            }
            shapes = new Shapes(this, part.DrawingsPart);
        }

        /// <summary>
        /// Row and column, both from 1, of a reference such as "B3".
        /// </summary>
        private static Tuple<int, int> Position(string reference)
        {
            int column = 0;
            int i = 0;
            for (; char.IsLetter(reference[i]); i++)
            {
                column = column * 26 + (reference[i] - 'A' + 1);
            }
            return Tuple.Create(int.Parse(reference.Substring(i)), column);
        }

        internal object ValueAt(int row, int column)
        {
            object value;
            values.TryGetValue(Tuple.Create(row, column), out value);
            return value;
        }

        /// <summary>
        /// Setting Visible changes only this value, not the file; Excel hides or shows the sheet.
        /// </summary>
        public XlSheetVisibility Visible { get; set; }

        /// <summary>
        /// Empty here; Excel activates the sheet.
        /// </summary>
        public void Select(object Replace)
        {
        }

        /// <summary>
        /// From the first to the last cell that holds a value; A1 alone when none does.
        /// </summary>
        public Range UsedRange
        {
            get
            {
                // Only cells with a value count; Excel's UsedRange also takes in cells that are
                // only formatted.
                if (values.Count == 0)
                {
                    return new Range(this, 1, 1, 1, 1);
                }
                return new Range(this, values.Keys.Min(k => k.Item1), values.Keys.Min(k => k.Item2),
                    values.Keys.Max(k => k.Item1), values.Keys.Max(k => k.Item2));
            }
        }

        public Shapes Shapes
        {
            get { return shapes; }
        }

        /// <summary>
        /// The stored row breaks; a break after row n starts the next page at row n + 1.
        /// </summary>
        public HPageBreaks HPageBreaks
        {
            get
            {
                // Only breaks stored in the file are listed; Excel's collection also holds the
                // automatic breaks it computes.
                IEnumerable<S.Break> breaks = sheet.GetFirstChild<S.RowBreaks>()?.Elements<S.Break>() ?? new S.Break[0];
                return new HPageBreaks(breaks.Select(b => (int)b.Id.Value + 1).OrderBy(r => r)
                    .Select(r => new HPageBreak { Location = new Range(this, r, 1, r, 1) }).ToList());
            }
        }

        public VPageBreaks VPageBreaks
        {
            // Counts only the stored column breaks, with no automatic ones.
            get { return new VPageBreaks { Count = sheet.GetFirstChild<S.ColumnBreaks>()?.Elements<S.Break>().Count() ?? 0 }; }
        }

        public PageSetup PageSetup
        {
            get { return new PageSetup { PaperSize = (XlPaperSize)(sheet.GetFirstChild<S.PageSetup>()?.PaperSize?.Value ?? 1) }; }
        }
    }

    public class Range
    {
        private readonly Worksheet sheet;
        private readonly int top, left, bottom, right;
        private readonly bool rows;

        internal Range(Worksheet sheet, int top, int left, int bottom, int right, bool rows = false)
        {
            this.sheet = sheet;
            this.top = top;
            this.left = left;
            this.bottom = bottom;
            this.right = right;
            this.rows = rows;
        }

        public Range Cells
        {
            get { return new Range(sheet, top, left, bottom, right); }
        }

        public Range Rows
        {
            get { return new Range(sheet, top, left, bottom, right, true); }
        }

        /// <summary>
        /// Its cells, or for Rows its rows.
        /// </summary>
        public int Count
        {
            get { return rows ? bottom - top + 1 : (bottom - top + 1) * (right - left + 1); }
        }

        public int Row
        {
            get { return top; }
        }

        public object this[object RowIndex, object ColumnIndex]
        {
            get
            {
                int row = top + Convert.ToInt32(RowIndex) - 1;
                int column = left + Convert.ToInt32(ColumnIndex) - 1;
                return new Range(sheet, row, column, row, column);
            }
        }

        /// <summary>
        /// One cell's value, or for more cells an array with lower bounds 1, null where empty.
        /// </summary>
        public object get_Value(object RangeValueDataType)
        {
            if (top == bottom && left == right)
            {
                return sheet.ValueAt(top, left);
            }
            Array array = Array.CreateInstance(typeof(object), new[] { bottom - top + 1, right - left + 1 }, new[] { 1, 1 });
            for (int row = top; row <= bottom; row++)
            {
                for (int column = left; column <= right; column++)
                {
                    array.SetValue(sheet.ValueAt(row, column), row - top + 1, column - left + 1);
                }
            }
            return array;
        }

        public object Select()
        {
            // Selects nothing here; Excel selects the range.
            return true;
        }
    }

    public class Shapes : OpenXmlCollection<Shape>
    {
        internal Shapes(Worksheet sheet, DrawingsPart drawings) : base(new List<Shape>())
        {
            if (drawings == null)
            {
                return;
            }
            foreach (OpenXmlElement anchor in drawings.WorksheetDrawing.Elements())
            {
                Xdr.FromMarker from = anchor.GetFirstChild<Xdr.FromMarker>();
                int row = from == null ? 1 : int.Parse(from.RowId.Text) + 1;
                foreach (OpenXmlElement e in anchor.Elements().Where(Drawing.IsShape))
                {
                    list.Add(new Shape(sheet, e, row, list));
                }
            }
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
        private readonly Worksheet sheet;
        private readonly OpenXmlElement element;
        private readonly int row;
        private List<Shape> owner;
        private readonly List<Shape> members = new List<Shape>();

        internal Shape(Worksheet sheet, OpenXmlElement element, int row, List<Shape> owner)
        {
            this.sheet = sheet;
            this.element = element;
            this.row = row;
            this.owner = owner;
            foreach (OpenXmlElement e in element.Elements().Where(Drawing.IsShape))
            {
                members.Add(new Shape(sheet, e, row, members));
            }
        }

        public MsoShapeType Type
        {
            get { return Drawing.TypeOf(element); }
        }

        public GroupShapes GroupItems
        {
            get { return new GroupShapes(members); }
        }

        /// <summary>
        /// The group's members take its place in the list that holds it.
        /// </summary>
        public void Ungroup()
        {
            int i = owner.IndexOf(this);
            owner.RemoveAt(i);
            owner.InsertRange(i, members);
            members.ForEach(m => m.owner = owner);
        }

        public TextFrame TextFrame
        {
            get
            {
                string text = Drawing.TextOf(element, "\n");
                if (text == null)
                {
                    throw new InvalidOperationException("The shape has no text frame.");
                }
                return new TextFrame(text);
            }
        }

        /// <summary>
        /// The cell its anchor starts in; a group's members keep the group's.
        /// </summary>
        public Range TopLeftCell
        {
            // The column is always 1 here; Excel gives the anchor's real column.
            get { return new Range(sheet, row, 1, row, 1); }
        }
    }

    public class TextFrame
    {
        private readonly string text;

        internal TextFrame(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// Length characters from Start (from 1); a missing argument means from the first, or to the end.
        /// </summary>
        public Characters Characters(object Start, object Length)
        {
            int start = Math.Min(Start is int ? (int)Start - 1 : 0, text.Length);
            int length = Length is int ? Math.Min((int)Length, text.Length - start) : text.Length - start;
            return new Characters { Text = text.Substring(start, length) };
        }
    }

    public class Characters
    {
        public string Text { get; internal set; }

        public int Count
        {
            get { return Text.Length; }
        }
    }

    public class HPageBreaks : OpenXmlCollection<HPageBreak>
    {
        internal HPageBreaks(List<HPageBreak> list) : base(list)
        {
        }

        public HPageBreak this[int Index]
        {
            get { return Item(Index); }
        }
    }

    public class HPageBreak
    {
        public Range Location { get; internal set; }
    }

    public class VPageBreaks
    {
        public int Count { get; internal set; }
    }

    public class PageSetup
    {
        public XlPaperSize PaperSize { get; internal set; }
    }
}
