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
                Microsoft.Office.Interop.Excel.Application xlOut = new Microsoft.Office.Interop.Excel.Application();
                Workbook xlWorkBook;
                try
                {
                    xlWorkBook = xlOut.Workbooks.Open(xlFile);
                }
                catch (Exception)
                {
                    // A workbook that can't be opened counts as a failure, once Excel is quit and
                    // released so that no hidden Excel process is left running.
                    ReleaseExcel(xlOut, null, null, null, false);
                    return false;
                }
                // Sheets is 1-based, so this is the first sheet.
                _Worksheet xlWorkSheet = xlWorkBook.Sheets[1];
                Range chartRange = xlWorkSheet.UsedRange;
                int rowCount = chartRange.Rows.Count;

                
                // Any exception while rows are mapped is caught and returns false after the same
                // cleanup.
                try
                {

                    
                    CmbXml settingsXml = new CmbXml();

                    //Delete current group map
                    settingsXml.ClearGroupMap();

                      // Cells on chartRange are relative to the used range, so i starts at 2 to
                      // skip the range's first row.
                      for (int i = 2; i <= rowCount; i++)
                      {
                          // Columns 1, 2, 4 and 5 are required; a row missing any of them is
                          // skipped, not rejected.
                          if (chartRange.Cells[i, 1].Value2 != null &&
                              chartRange.Cells[i, 2].Value2 != null &&
                              chartRange.Cells[i, 4].Value2 != null &&
                              chartRange.Cells[i, 5].Value2 != null)
                          {

                              // Optional columns 3, 6 and 7 stay empty strings when their cells
                              // are blank.
                              string grpName = string.Empty;
                              string subName = string.Empty;
                              string topicList = string.Empty;

                              string formatType = chartRange.Cells[i, 1].Value2.ToString();
                              string xlsDtoCode = chartRange.Cells[i, 2].Value2.ToString();

                              if (chartRange.Cells[i, 3].Value2 != null)
                              {
                                  grpName = chartRange.Cells[i, 3].Value2.ToString();
                              }

                              string xlsRciCode = chartRange.Cells[i, 4].Value2.ToString() ;
                              string dtoDesc = chartRange.Cells[i, 5].Value2.ToString();

                              if (chartRange.Cells[i, 6].Value2 != null)
                              {
                                  subName = chartRange.Cells[i, 6].Value2.ToString();
                              }

                              if (chartRange.Cells[i, 7].Value2 != null)
                              {
                                 topicList = chartRange.Cells[i,7].Value2.ToString();
                              }



                              // A false result stops the import at this row, after the group map
                              // was already cleared.
                              bool coverTopic = settingsXml.UpdateTgMap(formatType, xlsDtoCode, grpName, xlsRciCode, dtoDesc, subName, topicList);

                             if (coverTopic == false)
                             {
                                  // Range and sheet are released before the workbook closes, and
                                  // the workbook before Excel quits.
                                  Marshal.ReleaseComObject(chartRange);
                                  Marshal.ReleaseComObject(xlWorkSheet);
                                  // rule of thumb for releasing com objects:
                                  //  never use two dots, all COM objects must be referenced and released individually
                                  //  ex: [somthing].[something].[something] is bad

                                  //close and release
                                  xlWorkBook.Close();
                                  Marshal.ReleaseComObject(xlWorkBook);

                                  //quit and release
                                  xlOut.Quit();
                                  Marshal.ReleaseComObject(xlOut);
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
                    Marshal.ReleaseComObject(chartRange);
                    Marshal.ReleaseComObject(xlWorkSheet);

                    //close and release
                    xlWorkBook.Close();
                    Marshal.ReleaseComObject(xlWorkBook);

                    //quit and release
                    xlOut.Quit();
                    Marshal.ReleaseComObject(xlOut);
                    GC.Collect();
                    GC.WaitForPendingFinalizers();

                    return true;

                }
                catch (Exception)
                {
                    //rule of thumb for releasing com objects:
                    //  never use two dots, all COM objects must be referenced and released individually
                    //  ex: [somthing].[something].[something] is bad
                    Marshal.ReleaseComObject(chartRange);
                    Marshal.ReleaseComObject(xlWorkSheet);

                    //close and release
                    xlWorkBook.Close();
                    Marshal.ReleaseComObject(xlWorkBook);

                    //quit and release
                    xlOut.Quit();
                    Marshal.ReleaseComObject(xlOut);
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
