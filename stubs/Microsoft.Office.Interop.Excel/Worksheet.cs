// A stand-in for Excel's COM automation, which can't run here: worksheets and their ranges of
// cells, kept by ClosedXML. Cell values are as Excel gives them, and merged cells are merged;
// other formatting (fonts, widths, heights, indent, alignment) is accepted and has no effect.
using System.Runtime.InteropServices;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFileFormat { xlOpenXMLWorkbook = 51 }

    public enum XlSaveAsAccessMode { xlExclusive = 3 }

    public enum XlVAlign { xlVAlignCenter = -4108 }

    public abstract class _Worksheet : ComObject
    {
        private readonly IXLWorksheet sheet;
        private readonly Sheets sheets;

        internal _Worksheet(IXLWorksheet sheet, Sheets sheets)
        {
            this.sheet = sheet;
            this.sheets = sheets;
        }

        public string Name
        {
            get { return sheet.Name; }
            set { sheet.Name = value; }
        }

        public Range Cells => new Range(sheet.Range(1, 1, XLHelper.MaxRowNumber, XLHelper.MaxColumnNumber));

        public Range Columns => Cells;

        // Range[cell1, cell2]: the cells between two addresses.
        public Range Range => Cells;

        // From the first to the last used row and column; A1 alone on an empty sheet.
        public Range UsedRange => new Range(sheet.RangeUsed() ?? sheet.Range("A1"));

        public void Activate()
        {
            sheets.Activate(sheet);
        }
    }

    public class Worksheet : _Worksheet
    {
        static Worksheet()
        {
            ExtensibleClassFactory.RegisterObjectCreationCallback(outer => Marshal.GetIUnknownForObject(new object()));
        }

        internal Worksheet(IXLWorksheet sheet, Sheets sheets) : base(sheet, sheets)
        {
        }
    }

    public class Range : ComObject
    {
        static Range()
        {
            ExtensibleClassFactory.RegisterObjectCreationCallback(outer => Marshal.GetIUnknownForObject(new object()));
        }

        private readonly IXLRange range;
        // A Rows collection, whose Count is the number of rows rather than of cells.
        private readonly bool rows;

        internal Range(IXLRange range, bool rows = false)
        {
            this.range = range;
            this.rows = rows;
        }

        // Cells[row, column], counted from the range's top-left cell; setting one sets its value.
        public dynamic this[int RowIndex, int ColumnIndex]
        {
            get { return new Range(range.Cell(RowIndex, ColumnIndex).AsRange()); }
            set { SetValue(range.Cell(RowIndex, ColumnIndex).AsRange(), value); }
        }

        // Columns[n]: the range's n-th column.
        public dynamic this[int ColumnIndex] => new Range(range.Column(ColumnIndex).AsRange());

        public Range this[string Cell1, string Cell2] => new Range(range.Range(Cell1, Cell2));

        public Range Cells => new Range(range);

        public Range Rows => new Range(range, true);

        public int Count => rows ? range.RowCount() : range.RowCount() * range.ColumnCount();

        public Range EntireRow => new Range(range.Worksheet.Range(
            range.RangeAddress.FirstAddress.RowNumber, 1, range.RangeAddress.LastAddress.RowNumber, XLHelper.MaxColumnNumber));

        public Range EntireColumn => new Range(range.Worksheet.Range(
            1, range.RangeAddress.FirstAddress.ColumnNumber, XLHelper.MaxRowNumber, range.RangeAddress.LastAddress.ColumnNumber));

        // The top-left cell's value: null when empty, numbers as double, TRUE/FALSE as bool. Setting
        // a value sets every cell; strings stay text, and "" empties the cells.
        public dynamic Value2
        {
            get
            {
                IXLCell cell = range.FirstCell();
                if (cell.IsEmpty())
                {
                    return null;
                }
                return cell.DataType == XLDataType.DateTime ? cell.GetDateTime().ToOADate() : cell.Value;
            }
            set { SetValue(range, value); }
        }

        public dynamic Value
        {
            set { Value2 = value; }
        }

        // What the top-left cell shows: "" when empty, TRUE or FALSE for a boolean.
        public string Text
        {
            get
            {
                IXLCell cell = range.FirstCell();
                if (cell.DataType == XLDataType.Boolean && !cell.IsEmpty())
                {
                    return cell.GetBoolean() ? "TRUE" : "FALSE";
                }
                return cell.GetFormattedString();
            }
        }

        public Font Font { get; } = new Font();

        // A method of this class called on another Range would not reach that range's cells, as
        // the reference that `new` returned is not the object itself: ranges are set through here.
        private static void SetValue(IXLRange cells, object value)
        {
            if (value == null || "".Equals(value))
            {
                cells.Clear(XLClearOptions.Contents);
            }
            else
            {
                cells.SetValue(value);
            }
        }

        public dynamic ColumnWidth { get; set; }

        public dynamic RowHeight { get; set; }

        public dynamic IndentLevel { get; set; }

        public dynamic VerticalAlignment { get; set; }

        public void Merge(object Across = null)
        {
            range.Merge();
        }
    }

    public class Font
    {
        public dynamic Bold { get; set; }

        public dynamic Size { get; set; }
    }
}
