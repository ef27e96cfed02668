/*
 * Copies a mapping table from the first worksheet of the workbook at xlFile into the SU map held
 * by CmbXml, using Excel COM interop. The map is cleared first, and then each data row whose
 * required cells are filled is passed to UpdateSuMap. The method returns true only when every such
 * row is accepted. A missing file, a workbook that won't open, a thrown exception or a rejected
 * row each give false, and every path that starts Excel quits and releases it before returning.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Excel = Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;


namespace CmbConfigurationTool
{
    partial class CmbExcel
    {
       
        /// <summary>
        /// xlFile must be set beforehand; when that file does not exist the method returns false
        /// before Excel is started.
        /// </summary>
        public bool SaveSuMappingConfig()
        {
            if (File.Exists(xlFile))
            {
                Microsoft.Office.Interop.Excel.Application excel = new Microsoft.Office.Interop.Excel.Application();
                Workbook xlWorkbook;
                try
                {
                    xlWorkbook = excel.Workbooks.Open(xlFile, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                }
                catch (Exception)
                {
                    // A workbook that can't be opened counts as a failure, once Excel is quit and
                    // released so that no hidden Excel process is left running.
                    ReleaseExcel(excel, null, null, null, false);
                    return false;
                }

                // Sheets is indexed from 1, so this is the first worksheet; its UsedRange bounds
                // the rows read, and Cells below are relative to that range.
                _Worksheet xlWorksheet = xlWorkbook.Sheets[1];
                Excel.Range xlRange = xlWorksheet.UsedRange;

                // With a used range of A1:G10, rowCount is 10 and the loop reads rows 2 through
                // 10, so row 1 is never read.
                int rowCount = xlRange.Rows.Count;

                try
                {
                    CmbXml cmbXml = new CmbXml();

                    //==Delete everything present in xml=========//
                    cmbXml.ClearSuMap();

                    // Rows are handled in sheet order and the first rejected row ends the import;
                    // because the map was cleared first, entries added for earlier rows are not
                    // undone here.
                    for (int i = 2; i <= rowCount; i++)
                    {
                        // Columns 1, 2, 4 and 5 must all hold a value or the row is skipped
                        // without notice; columns 3, 6 and 7 may be blank and then become empty
                        // strings.
                        if (xlRange.Cells[i, 1].Value2 != null &&
                            xlRange.Cells[i, 2].Value2 != null &&
                            xlRange.Cells[i, 4].Value2 != null &&
                            xlRange.Cells[i, 5].Value2 != null)
                        {

                            string bridgedAlias = string.Empty;
                            string direction = string.Empty;
                            string capMaxId = string.Empty;
                            if (xlRange.Cells[i, 3].Value2 != null)
                            {
                                bridgedAlias = xlRange.Cells[i, 3].Value2.ToString();
                            }

                            if (xlRange.Cells[i, 4].Value2 != null)
                            {
                                direction = xlRange.Cells[i, 4].Value2.ToString();
                            }

                            if (xlRange.Cells[i, 5].Value2 != null)
                            {
                                capMaxId = xlRange.Cells[i, 5].Value2.ToString();
                            }


                            // Value2 returns numbers as double, so a cell holding 12 becomes "12";
                            // the text follows the stored value, not the cell's display format.
                            string enabled = xlRange.Cells[i, 1].Value2.ToString();
                            string bridgedId = xlRange.Cells[i, 2].Value2.ToString();
                            string capMaxAlias = string.Empty;
                            string comment = string.Empty;
                            //capMaxAlias blank skipping
                            if (xlRange.Cells[i, 6].Value2 != null)
                            {
                                capMaxAlias = xlRange.Cells[i, 6].Value2.ToString();
                            }
                           
                            //comment blank skipping
                            if (xlRange.Cells[i, 7].Value2 != null)
                            {
                                comment = xlRange.Cells[i, 7].Value2.ToString();
                            }

                            // A false result stops the import: the same release steps as the
                            // success path run, and the method returns false.
                            if (!cmbXml.UpdateSuMap(enabled, bridgedId, bridgedAlias, direction, capMaxId, capMaxAlias, comment))
                            {
                                Marshal.ReleaseComObject(xlRange);
                                Marshal.ReleaseComObject(xlWorksheet);

                                //close and release
                                xlWorkbook.Close(Type.Missing, Type.Missing, Type.Missing);
                                Marshal.ReleaseComObject(xlWorkbook);

                                //quit and release
                                excel.Quit();
                                Marshal.ReleaseComObject(excel);

                                //cleanup
                                GC.Collect();
                                GC.WaitForPendingFinalizers();

                                return false;
                            }
                        }
                    }



                    // Objects are released from range up to application, the reverse of the order
                    // they were obtained, and the workbook is closed before Excel is asked to
                    // quit.
                    Marshal.ReleaseComObject(xlRange);
                    Marshal.ReleaseComObject(xlWorksheet);

                    //close and release
                    xlWorkbook.Close(Type.Missing, Type.Missing, Type.Missing);
                    Marshal.ReleaseComObject(xlWorkbook);

                    //quit and release
                    excel.Quit();
                    // The forced collection and wait for finalizers that follow clear any interop
                    // wrappers still unreferenced, so the Excel process can end.
                    Marshal.ReleaseComObject(excel);

                    //cleanup
                    GC.Collect();
                    GC.WaitForPendingFinalizers();

                    return true;
                }
                catch (Exception)
                {
                    Marshal.ReleaseComObject(xlRange);
                    Marshal.ReleaseComObject(xlWorksheet);

                    //close and release
                    xlWorkbook.Close(Type.Missing, Type.Missing, Type.Missing);
                    Marshal.ReleaseComObject(xlWorkbook);

                    //quit and release
                    excel.Quit();
                    Marshal.ReleaseComObject(excel);

                    //cleanup
                    GC.Collect();
                    GC.WaitForPendingFinalizers();

                    return false;
                }
            }
            else
            {
                return false;

            }
        }

     
    }
}
