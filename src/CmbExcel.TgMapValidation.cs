/*
 * Checks, without changing anything, that the TG map workbook at xlFile can be imported. It opens
 * the workbook in Excel and reads the used range of the first sheet from row 2 down. Each row
 * whose columns 1, 2, 4 and 5 are all filled goes to ValidateTgMapping. It returns true only when
 * the file exists, opens, and every such row passes. Once Excel has started, each way out quits
 * Excel and releases the COM objects that were taken, so that no Excel process stays behind.
 */
using System;
using Excel = Microsoft.Office.Interop.Excel;
using System.IO;
using System.Runtime.InteropServices;

namespace CmbConfigurationTool
{
    partial class CmbExcel
    {        
        public bool ConfirmTgMappingConfig()
        {
            CmbValidation validation = new CmbValidation();

            // A missing file returns false without starting Excel.
            if (File.Exists(xlFile))
            {
                Excel.Application excel = new Excel.Application();

                Excel.Workbook wb;
                try
                {
                    wb = excel.Workbooks.Open(xlFile);
                }
                catch (Exception)
                {
                    // A workbook that can't be opened counts as a failure, once Excel is quit and
                    // released so that no hidden Excel process is left running.
                    ReleaseExcel(excel, null, null, null, false);
                    return false;
                }

                // Excel numbers sheets from 1, so this is the first sheet.
                Excel._Worksheet xlWorksheet = wb.Sheets[1];

                Excel.Range range = xlWorksheet.UsedRange;

                // Cells[k, c] below count from the used range's top-left cell. For a sheet whose
                // header starts in A1, these are the sheet's own rows and columns.
                int rows = range.Rows.Count;

                
                try
                {
                    // k starts at 2 to pass over the header row. A sheet with only a header runs
                    // no iterations and returns true.
                    for (int k = 2; k <= rows; k++)
                    {
                        // A row that lacks any of columns 1, 2, 4 or 5 is passed over, not
                        // rejected.
                        if (range.Cells[k, 1].Value2 != null && range.Cells[k, 2].Value2 != null &&
                            range.Cells[k, 4].Value2 != null && range.Cells[k, 5].Value2 != null)
                        {
                            string capMaxAlias = string.Empty;
                            // Optional columns 3, 6 and 7 default to empty strings, so
                            // ValidateTgMapping must accept an empty bridged alias, CapMax alias and
                            // comment.
                            string bridgedAlias = string.Empty;
                            string comment = string.Empty;

                            // Value2 returns numbers as double, so a numeric cell holding 300
                            // gives the string "300".
                            string enabled = range.Cells[k, 1].Value2.ToString();
                            string bridgedId = range.Cells[k, 2].Value2.ToString();

                            if (range.Cells[k, 3].Value2 != null)
                            {
                                bridgedAlias = range.Cells[k, 3].Value2.ToString();
                            }

                            string direction = range.Cells[k, 4].Value2.ToString();
                            string capMaxId = range.Cells[k, 5].Value2.ToString();

                            if (range.Cells[k, 6].Value2 != null)
                            {
                                capMaxAlias = range.Cells[k, 6].Value2.ToString();
                            }

                            if (range.Cells[k, 7].Value2 != null)
                            {
                                comment = range.Cells[k, 7].Value2.ToString();
                            }

                            if (!validation.ValidateTgMapping(
                                                                    enabled, bridgedId, bridgedAlias,
                                                                    direction, capMaxId, capMaxAlias, comment
                                                                ))
                            {
                                // On the first invalid row, the objects are released from the
                                // innermost out. Close is called with no argument, so nothing is
                                // saved.
                                Marshal.ReleaseComObject(range);

                                Marshal.ReleaseComObject(xlWorksheet);

                                //close and release
                                wb.Close();
                                Marshal.ReleaseComObject(wb);

                                //quit and release
                                excel.Quit();
                                Marshal.ReleaseComObject(excel);

                                // Collecting and waiting for finalizers frees the COM wrappers
                                // that were never released by name, such as those from each Cells
                                // access.
                                GC.Collect();
                                GC.WaitForPendingFinalizers();

                                return false;
                            }
                        }
                    }

                    // Every filled row passed, so the same cleanup runs before returning true.
                    Marshal.ReleaseComObject(range);

                    Marshal.ReleaseComObject(xlWorksheet);

                    //close and release
                    wb.Close();
                    Marshal.ReleaseComObject(wb);

                    //quit and release
                    excel.Quit();
                    Marshal.ReleaseComObject(excel);

                    GC.Collect();
                    GC.WaitForPendingFinalizers();

                    return true;
                }

                catch (Exception)
                {
                    // An error while reading a row counts as failure, after the same cleanup.
                    Marshal.ReleaseComObject(range);

                    Marshal.ReleaseComObject(xlWorksheet);

                    //close and release
                    wb.Close();
                    Marshal.ReleaseComObject(wb);

                    //quit and release
                    excel.Quit();
                    Marshal.ReleaseComObject(excel);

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
