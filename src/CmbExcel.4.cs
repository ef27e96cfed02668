using System;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;
using Excel = Microsoft.Office.Interop.Excel;

namespace CmbConfigurationTool
{
    partial class CmbExcel
    {
        /// <summary>
        /// Builds a blank mapping template: header row only, columns 1-7, with columns 2 and 5
        /// labelled by map type, then saves over the fixed path for that type.
        /// </summary>
        private void CreateMapXl(bool IsSuMap)
        {
            Excel.Application ExcelApp = new Excel.Application();

            if (ExcelApp == null)
            {
                MessageBox.Show("Excel is not properly installed!!");
                return;
            }

            Excel.Workbook excelWorkbook = null;
            Excel._Worksheet excelWorksheet = null;
            object misValue = Missing.Value;

            excelWorkbook = ExcelApp.Workbooks.Add(misValue);

            // Excel sheet and cell indexes are 1-based.
            excelWorksheet = (Excel.Worksheet)excelWorkbook.Worksheets.get_Item(1);
            excelWorksheet.Cells[1,1] = XL_ENABLED;
            excelWorksheet.Cells[1,3] = "Bridged Alias (Optional)";
            excelWorksheet.Cells[1, 4] = "Direction";
            excelWorksheet.Cells[1, 6] = "Capacity Max Alias (Optionial)";
            excelWorksheet.Cells[1, 7] = "Notes (Optional)";

            if (IsSuMap)
            {
                excelWorksheet.Cells[1,2] = "Bridged Subscriber ID";
                excelWorksheet.Cells[1,5] = "Capacity Max Subscriber ID";
                // Saved as .xlsx with exclusive access; SaveAs raises a COM exception if the path
                // is locked or the folder is missing, and then nothing below releases Excel.
                excelWorkbook.SaveAs(SU_MAP_XL, Excel.XlFileFormat.xlOpenXMLWorkbook, misValue,
                    misValue, misValue, misValue, Excel.XlSaveAsAccessMode.xlExclusive,
                    misValue, misValue, misValue, misValue, misValue);
                // Close with true saves again; the workbook already has a file name, so no prompt
                // appears.
                excelWorkbook.Close(true, misValue, misValue);
            }
            else
            {
                excelWorksheet.Cells[1,2] = "Bridged Talkgroup";
                excelWorksheet.Cells[1,5] = "Capacity Max Talkpath";
                excelWorkbook.SaveAs(TG_MAP_XL, Excel.XlFileFormat.xlOpenXMLWorkbook, misValue, 
                    misValue, misValue, misValue, Excel.XlSaveAsAccessMode.xlExclusive, 
                    misValue, misValue, misValue, misValue, misValue);
                excelWorkbook.Close(true, misValue, misValue);
            }

            //release com objects to fully kill excel process from running in the background  
            Marshal.ReleaseComObject(excelWorksheet);

            //close and release  
            Marshal.ReleaseComObject(excelWorkbook);

            excelWorkbook = null;

            //quit and release  
            ExcelApp.Quit();
            Marshal.ReleaseComObject(ExcelApp);

            ExcelApp = null;

            // Collect then wait so runtime wrappers still holding COM references are finalized;
            // without this the Excel process can keep running after Quit.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
