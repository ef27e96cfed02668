// A stand-in for Excel's COM automation, which can't run here: the application and its
// workbooks, kept in memory by ClosedXML and read from and saved to real .xlsx files. It shows no
// window. Objects handed out are the references that `new` returned (Mono's COM objects), never
// `this`, so that Marshal.ReleaseComObject accepts them.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public abstract class _Application : ComObject
    {
        public Workbooks Workbooks { get; } = new Workbooks();

        public Workbook ActiveWorkbook => Workbooks.Active;

        public Sheets Worksheets => ActiveWorkbook.Worksheets;

        public Worksheet ActiveSheet => ActiveWorkbook.Sheets.Active;

        public bool Visible { get; set; }

        public bool UserControl { get; set; }

        // Nothing is saved unless a workbook was: quitting leaves the files as they are.
        public void Quit()
        {
        }
    }

    public class Application : _Application
    {
        static Application()
        {
            ExtensibleClassFactory.RegisterObjectCreationCallback(outer => Marshal.GetIUnknownForObject(new object()));
        }
    }

    public class Workbooks
    {
        private readonly List<Workbook> items = new List<Workbook>();

        // The last workbook added or opened is the active one.
        internal Workbook Active => items.Last();

        // A new workbook has one sheet, Sheet1, which is active.
        public Workbook Add(object Template = null)
        {
            XLWorkbook book = new XLWorkbook();
            book.AddWorksheet("Sheet1");
            return Keep(new Workbook(book, null));
        }

        public Workbook Open(string Filename, params object[] ignored)
        {
            return Keep(new Workbook(new XLWorkbook(Filename), Filename));
        }

        private Workbook Keep(Workbook workbook)
        {
            items.Add(workbook);
            return workbook;
        }
    }

    public class Workbook : ComObject
    {
        static Workbook()
        {
            ExtensibleClassFactory.RegisterObjectCreationCallback(outer => Marshal.GetIUnknownForObject(new object()));
        }

        private readonly XLWorkbook book;
        private string file;

        internal Workbook(XLWorkbook book, string file)
        {
            this.book = book;
            this.file = file;
            Sheets = new Sheets(book);
        }

        public Sheets Sheets { get; }

        public Sheets Worksheets => Sheets;

        public string Name => Path.GetFileName(file);

        public void SaveAs(string Filename, params object[] ignored)
        {
            file = Filename;
            book.SaveAs(file);
        }

        // Close(true) saves to the workbook's file; any other close discards the changes.
        public void Close(object SaveChanges = null, params object[] ignored)
        {
            if (true.Equals(SaveChanges))
            {
                book.SaveAs(file);
            }
        }
    }

    public class Sheets
    {
        private readonly XLWorkbook book;
        private readonly List<Worksheet> items = new List<Worksheet>();
        private int active;

        internal Sheets(XLWorkbook book)
        {
            this.book = book;
            foreach (IXLWorksheet sheet in book.Worksheets)
            {
                items.Add(new Worksheet(sheet, this));
            }
        }

        internal Worksheet Active => items[active];

        // Sheets are numbered from 1.
        [IndexerName("_Default")]
        public Worksheet this[int Index] => items[Index - 1];

        public Worksheet get_Item(int Index)
        {
            return items[Index - 1];
        }

        // Adds a sheet named SheetN and makes it the active one. As in Excel, it goes after the
        // sheet After, and else before the active sheet.
        public Worksheet Add(object After = null)
        {
            int index = After != null ? items.FindIndex(sheet => ReferenceEquals(sheet, After)) + 1 : active;
            items.Insert(index, new Worksheet(book.AddWorksheet("Sheet" + (items.Count + 1), index + 1), this));
            active = index;
            return items[active];
        }

        internal void Activate(IXLWorksheet sheet)
        {
            active = sheet.Position - 1;
        }
    }
}
