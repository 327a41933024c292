// Stand-in for the Excel interop assembly (Microsoft.Office.Interop.Excel): Excel is a host program
// that can't be had here and its interop package is not served. It holds only the members that
// RenvaBex's Convert calls and keeps what is written in memory; nothing is shown or written to disk.
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlHAlign { xlHAlignCenter = -4108, xlHAlignLeft = -4131 }

    public enum XlVAlign { xlVAlignCenter = -4108 }

    public enum XlTextParsingType { xlDelimited = 1, xlFixedWidth = 2 }

    public enum XlTextQualifier { xlTextQualifierDoubleQuote = 1, xlTextQualifierNone = -4142, xlTextQualifierSingleQuote = 2 }

    public class Application
    {
        public Application() { Workbooks = new Workbooks(); }

        public Workbooks Workbooks { get; private set; }
        public bool Visible { get; set; }

        public void Quit() { }
    }

    public class Workbooks
    {
        // Workbooks saved in this session, by the path they were saved under.
        internal readonly Dictionary<string, Workbook> saved = new Dictionary<string, Workbook>();

        public Workbook Add(object Template) { return new Workbook(this); }

        public Workbook Open(string Filename, bool ReadOnly = false, bool AddToMru = false)
        {
            Workbook book;
            if (!saved.TryGetValue(Filename, out book))
            {
                throw new FileNotFoundException("No workbook was saved as " + Filename, Filename);
            }
            return book;
        }
    }

    public class Workbook
    {
        private readonly Workbooks owner;

        internal Workbook(Workbooks owner)
        {
            this.owner = owner;
            Sheets = new Sheets();
        }

        public Sheets Sheets { get; private set; }

        public void SaveAs(string Filename) { owner.saved[Filename] = this; }

        public void Close() { }
    }

    public class Sheets
    {
        private readonly Dictionary<string, Worksheet> sheets = new Dictionary<string, Worksheet> { { "Sheet1", new Worksheet() } };

        public Worksheet this[string name] { get { return sheets[name]; } }
    }

    public class Worksheet
    {
        // One Range per address, so a value written to an address can be read back from it.
        private readonly Dictionary<string, Range> ranges = new Dictionary<string, Range>();

        public RangeIndexer Range { get { return new RangeIndexer(this); } }
        public RangeIndexer Columns { get { return new RangeIndexer(this); } }
        public RangeIndexer Rows { get { return new RangeIndexer(this); } }

        internal Range At(string address)
        {
            Range range;
            if (!ranges.TryGetValue(address, out range))
            {
                range = new Range();
                ranges[address] = range;
            }
            return range;
        }
    }

    public class RangeIndexer
    {
        private readonly Worksheet sheet;

        internal RangeIndexer(Worksheet sheet) { this.sheet = sheet; }

        public Range this[string address] { get { return sheet.At(address); } }
    }

    public class Range
    {
        public Range()
        {
            Font = new Font();
            ColumnWidth = 8.43;
            RowHeight = 15.0;
        }

        public object Value { get; set; }
        public object HorizontalAlignment { get; set; }
        public object VerticalAlignment { get; set; }
        public object NumberFormat { get; set; }
        public double ColumnWidth { get; set; }
        public double RowHeight { get; set; }
        public Font Font { get; private set; }

        public object AutoFit() { return true; }

        public object TextToColumns(object Destination, XlTextParsingType DataType, XlTextQualifier TextQualifier) { return true; }
    }

    public class Font
    {
        public object Name { get; set; }
        public object Size { get; set; }
    }
}
