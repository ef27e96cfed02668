using Microsoft.Office.Interop.Excel;
using System;
using System.Runtime.InteropServices;

namespace CmbConfigurationTool
{
    partial class CmbExcel
    {

        public bool SaveTgMappingConfig()
        {
            // A missing file returns false without starting Excel.
            if (System.IO.File.Exists(xlFile))
            {
                Microsoft.Office.Interop.Excel.Application excel = new Microsoft.Office.Interop.Excel.Application();
                Workbook xlWorkBook;
                try
                {
                    xlWorkBook = excel.Workbooks.Open(xlFile);
                }
                catch (Exception)
                {
                    // A workbook that can't be opened counts as a failure, once Excel is quit and
                    // released so that no hidden Excel process is left running.
                    ReleaseExcel(excel, null, null, null, false);
                    return false;
                }
                // Sheets is 1-based, so this is the first sheet.
                _Worksheet xlWorkSheet = xlWorkBook.Sheets[1];
                Range xlRange = xlWorkSheet.UsedRange;
                int rowCount = xlRange.Rows.Count;

                
                // Any exception while rows are mapped is caught and returns false after the same
                // cleanup.
                try
                {

                    
                    CmbXml settingsXml = new CmbXml();

                    //Delete current group map
                    settingsXml.ClearGroupMap();

                      // Cells on xlRange are relative to the used range, so i starts at 2 to
                      // skip the range's first row.
                      for (int i = 2; i <= rowCount; i++)
                      {
                          // Columns 1, 2, 4 and 5 are required; a row missing any of them is
                          // skipped, not rejected.
                          if (xlRange.Cells[i, 1].Value2 != null &&
                              xlRange.Cells[i, 2].Value2 != null &&
                              xlRange.Cells[i, 4].Value2 != null &&
                              xlRange.Cells[i, 5].Value2 != null)
                          {

                              // Optional columns 3, 6 and 7 stay empty strings when their cells
                              // are blank.
                              string bridgedAlias = string.Empty;
                              string capMaxAlias = string.Empty;
                              string comment = string.Empty;

                              string enabled = xlRange.Cells[i, 1].Value2.ToString();
                              string bridgedId = xlRange.Cells[i, 2].Value2.ToString();

                              if (xlRange.Cells[i, 3].Value2 != null)
                              {
                                  bridgedAlias = xlRange.Cells[i, 3].Value2.ToString();
                              }

                              string direction = xlRange.Cells[i, 4].Value2.ToString() ;
                              string capMaxId = xlRange.Cells[i, 5].Value2.ToString();

                              if (xlRange.Cells[i, 6].Value2 != null)
                              {
                                  capMaxAlias = xlRange.Cells[i, 6].Value2.ToString();
                              }

                              if (xlRange.Cells[i, 7].Value2 != null)
                              {
                                 comment = xlRange.Cells[i,7].Value2.ToString();
                              }



                              // A false result stops the import at this row, after the group map
                              // was already cleared.
                             if (!settingsXml.UpdateTgMap(enabled, bridgedId, bridgedAlias, direction, capMaxId, capMaxAlias, comment))
                             {
                                  // Range and sheet are released before the workbook closes, and
                                  // the workbook before Excel quits.
                                  Marshal.ReleaseComObject(xlRange);
                                  Marshal.ReleaseComObject(xlWorkSheet);
                                  // rule of thumb for releasing com objects:
                                  //  never use two dots, all COM objects must be referenced and released individually
                                  //  ex: [somthing].[something].[something] is bad

                                  //close and release
                                  xlWorkBook.Close();
                                  Marshal.ReleaseComObject(xlWorkBook);

                                  //quit and release
                                  excel.Quit();
                                  Marshal.ReleaseComObject(excel);
                                  // Collecting and waiting for finalizers frees the per-cell COM
                                  // wrappers from Cells[i, j], so the Excel process can exit.
                                  GC.Collect();
                                  GC.WaitForPendingFinalizers();

                                  return false;
                              }
                          }
                      }

                    //rule of thumb for releasing com objects:
                    //  never use two dots, all COM objects must be referenced and released individually
                    //  ex: [somthing].[something].[something] is bad
                    Marshal.ReleaseComObject(xlRange);
                    Marshal.ReleaseComObject(xlWorkSheet);

                    //close and release
                    xlWorkBook.Close();
                    Marshal.ReleaseComObject(xlWorkBook);

                    //quit and release
                    excel.Quit();
                    Marshal.ReleaseComObject(excel);
                    GC.Collect();
                    GC.WaitForPendingFinalizers();

                    return true;

                }
                catch (Exception)
                {
                    //rule of thumb for releasing com objects:
                    //  never use two dots, all COM objects must be referenced and released individually
                    //  ex: [somthing].[something].[something] is bad
                    Marshal.ReleaseComObject(xlRange);
                    Marshal.ReleaseComObject(xlWorkSheet);

                    //close and release
                    xlWorkBook.Close();
                    Marshal.ReleaseComObject(xlWorkBook);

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
