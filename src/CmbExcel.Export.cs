/*
 * Creates and fills the tool's Excel workbooks through Office COM interop. CreateMapXl writes a
 * seven-column header row for either the subscriber map or the talkgroup map. UpdateMapXl appends
 * one entry below the rows xlFile already holds, and creates the file first when it is missing.
 * UpdateConfigXl rebuilds a two-column Tag/Value sheet from scratch. Each method starts its own
 * Excel instance, then releases the application, workbook and sheet objects and forces a garbage
 * collection so no Excel process lingers. The two public methods share ReleaseExcel for this, and
 * they report failure by returning false instead of throwing.
 */
using System;
using System.IO;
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
        /// Builds an empty map workbook. Row 1 of the first sheet gets the headers: columns 1, 3,
        /// 4, 6 and 7 are shared by both maps, and columns 2 and 5 depend on IsSuMap, true for
        /// subscriber IDs and false for talkgroups. The workbook is saved to SU_MAP_XL or
        /// TG_MAP_XL, not to xlFile, and Excel is shut down before returning.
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

            // Missing.Value leaves the template argument unset, so Excel adds a workbook with its
            // default sheets.
            excelWorkbook = ExcelApp.Workbooks.Add(misValue);

            // Sheet and cell indexes in Excel interop start at 1, so this is the leftmost sheet
            // and Cells[1,1] is cell A1.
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
                // Missing.Value fills each optional SaveAs argument the call does not set, and the
                // format argument makes the file an .xlsx workbook.
                excelWorkbook.SaveAs(SU_MAP_XL, Excel.XlFileFormat.xlOpenXMLWorkbook, misValue,
                    misValue, misValue, misValue, Excel.XlSaveAsAccessMode.xlExclusive,
                    misValue, misValue, misValue, misValue, misValue);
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

            // Dropping the references lets the collection below finalize the runtime wrappers that
            // still point at Excel.
            excelWorkbook = null;

            //quit and release  
            ExcelApp.Quit();
            Marshal.ReleaseComObject(ExcelApp);

            ExcelApp = null;

            // Collect followed by WaitForPendingFinalizers makes the wrappers' finalizers run now,
            // so Excel can exit when this method returns rather than at some later collection.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Writes one map entry into the first row below the used range of the first sheet, in the
        /// columns CreateMapXl heads and SaveSuMappingConfig/SaveTgMappingConfig read back. A missing
        /// workbook is first made from the template. Returns false when anything throws.
        /// </summary>
        public bool UpdateMapXl(string Enabled, string CapMaxId, string CapMaxAlias, string Direction, string BridgedId, string BridgedAlias, string Comment)
        {
            Excel.Application excel = null;
            Excel.Workbook xlWorkbook = null;
            Excel._Worksheet xlWorksheet = null;
            Excel.Range xlRange = null;
            bool saved = false;

            try
            {
                // Only a path equal to SU_MAP_XL gets subscriber headers; any other xlFile gets
                // the talkgroup layout, which CreateMapXl writes to TG_MAP_XL.
                if (!File.Exists(xlFile))
                {
                    CreateMapXl(xlFile == SU_MAP_XL);
                }

                excel = new Excel.Application();
                // Open throws if xlFile still does not exist, and the catch turns that into a
                // false result.
                xlWorkbook = excel.Workbooks.Open(xlFile);
                xlWorksheet = xlWorkbook.Sheets[1];
                xlRange = xlWorksheet.UsedRange;

                // The used range starts at the header row, as the Save methods also assume.
                int row = xlRange.Rows.Count + 1;
                // With only the header row present, UsedRange has 1 row and the entry goes to row
                // 2; with three entries under the header it goes to row 5. Columns follow the
                // header layout rather than the parameter order, so BridgedId lands in column 2
                // and CapMaxId in column 5.
                xlWorksheet.Cells[row, 1] = Enabled;
                xlWorksheet.Cells[row, 2] = BridgedId;
                xlWorksheet.Cells[row, 3] = BridgedAlias;
                xlWorksheet.Cells[row, 4] = Direction;
                xlWorksheet.Cells[row, 5] = CapMaxId;
                xlWorksheet.Cells[row, 6] = CapMaxAlias;
                xlWorksheet.Cells[row, 7] = Comment;

                // Close(true) saves into xlFile. saved is then passed to ReleaseExcel as its
                // closed flag, so the workbook is not closed a second time.
                xlWorkbook.Close(true);
                saved = true;
            }
            catch (Exception)
            {
                // A failure while creating, opening or writing lands here. ReleaseExcel then
                // closes the workbook without saving, so a half-written row is discarded.
                saved = false;
            }

            // Runs after both the success and the failure path, because the catch does not
            // rethrow.
            ReleaseExcel(excel, xlWorkbook, xlWorksheet, xlRange, saved);
            return saved;
        }

        /// <summary>
        /// Writes the configuration that CmbXml.AddConfigXml gathers into a new workbook saved over
        /// xlFile: a "CMB_Config" sheet of Tag and Value rows, tagged with the names that
        /// CmbValidation.ValidateConfig and the CmbXml updates use. Returns false when anything throws.
        /// </summary>
        public bool UpdateConfigXl(string Enabled, string LogLimit, string BridgedTalkPaths, string LicensingServerOnlineMode,
            string LicensingProxyRequired, string LicensingProxyAuthorizationType, string LicensingProxyServerURL,
            string LicensingProxyPort, string LicensingProxyUsername, string LicensingProxyPassword,
            string VRC_IpAddress, string VRC_TcpPort, string VRC_AudioSendPort,
            string XRT_IpAddress, string XRT_TcpPort, string XRT_AudioSendPort, string XRT_Username, string XRT_Password,
            string System_Name, string CapMax_NetworkID, string CMSS_Server_ID, string Individual_Voice_Call_Type,
            string VRC_Site_ID, string Call_Queue_Enable, string Trunking_Controller_IP, string Trunking_Controller_UDP_Port,
            string Backup_Trunking_Controllers_IP, string Backup_Trunking_Controllers_UDP_Port)
        {
            // The System_Config row only opens the system-set parameters, so it has no value.
            string[,] rows =
            {
                { "Enabled", Enabled },
                { "LogLimit", LogLimit },
                { "BridgedTalkPaths", BridgedTalkPaths },
                { "LicensingServerOnlineMode", LicensingServerOnlineMode },
                { "LicensingProxyRequired", LicensingProxyRequired },
                { "LicensingProxyAuthorizationType", LicensingProxyAuthorizationType },
                { "LicensingProxyServerURL", LicensingProxyServerURL },
                { "LicensingProxyPort", LicensingProxyPort },
                { "LicensingProxyUsername", LicensingProxyUsername },
                { "LicensingProxyPassword", LicensingProxyPassword },
                { "VRC_IpAddress", VRC_IpAddress },
                { "VRC_TcpPort", VRC_TcpPort },
                { "VRC_AudioSendPort", VRC_AudioSendPort },
                { "XRT_IpAddress", XRT_IpAddress },
                { "XRT_TcpPort", XRT_TcpPort },
                { "XRT_AudioSendPort", XRT_AudioSendPort },
                { "XRT_Username", XRT_Username },
                { "XRT_Password", XRT_Password },
                { "System_Config", string.Empty },
                { "System_Name", System_Name },
                { "CapMax_Network ID", CapMax_NetworkID },
                { "CMSS_Server_ID", CMSS_Server_ID },
                { "Individual_Voice_Call_Type", Individual_Voice_Call_Type },
                { "VRC_Site_ID", VRC_Site_ID },
                { "Call_Queue_Enable", Call_Queue_Enable },
                { "Trunking_Controller_IP", Trunking_Controller_IP },
                { "Trunking_Controller_UDP_Port", Trunking_Controller_UDP_Port },
                { "Backup_Trunking_Controllers_IP (Optional)", Backup_Trunking_Controllers_IP },
                { "Backup_Trunking_Controllers_UDP_Port (Optional)", Backup_Trunking_Controllers_UDP_Port },
            };

            // Each tag is written verbatim, including the space in CapMax_Network ID and the
            // (Optional) suffixes, so editing a string in the array changes the text stored in
            // column 1.
            Excel.Application excel = null;
            Excel.Workbook xlWorkbook = null;
            Excel._Worksheet xlWorksheet = null;
            bool saved = false;

            try
            {
                excel = new Excel.Application();
                // A new workbook is built each time instead of opening xlFile, so the saved file
                // holds only these rows.
                xlWorkbook = excel.Workbooks.Add();
                xlWorksheet = xlWorkbook.Sheets[1];
                xlWorksheet.Name = "CMB_Config";

                xlWorksheet.Cells[1, 1] = "Tag";
                xlWorksheet.Cells[1, 2] = "Value";
                // Array row i goes to sheet row i + 2, below the Tag/Value header. Enabled at
                // index 0 lands in row 2, and the 29th entry,
                // Backup_Trunking_Controllers_UDP_Port, lands in row 30.
                for (int i = 0; i < rows.GetLength(0); i++)
                {
                    xlWorksheet.Cells[i + 2, 1] = rows[i, 0];
                    xlWorksheet.Cells[i + 2, 2] = rows[i, 1];
                }

                // Excel asks before SaveAs replaces a file, so the old workbook goes first.
                if (File.Exists(xlFile))
                {
                    File.Delete(xlFile);
                }
                // The file is written as an .xlsx workbook at xlFile, and saved becomes true only
                // after this call returns.
                xlWorkbook.SaveAs(xlFile, Excel.XlFileFormat.xlOpenXMLWorkbook);
                saved = true;
            }
            catch (Exception)
            {
                saved = false;
            }

            // SaveAs has written the file, so the workbook is closed without saving it again.
            ReleaseExcel(excel, xlWorkbook, xlWorksheet, null, false);
            return saved;
        }

        /// <summary>
        /// Releases Excel as the Save methods do: range and sheet, then the workbook, closed without
        /// saving unless it was saved and closed already, then Excel itself.
        /// </summary>
        private static void ReleaseExcel(Excel.Application excel, Excel.Workbook workbook, Excel._Worksheet worksheet, Excel.Range range, bool closed)
        {
            // Objects are released from the innermost outward: range and sheet, then workbook,
            // then the application. Each null check lets this run after a failure partway through;
            // if Workbooks.Open throws, only excel is set, so only Quit and its release happen.
            if (range != null)
            {
                Marshal.ReleaseComObject(range);
            }
            if (worksheet != null)
            {
                Marshal.ReleaseComObject(worksheet);
            }
            if (workbook != null)
            {
                // closed is true only when the caller already closed the workbook by saving it;
                // otherwise the workbook is closed and its changes are discarded.
                if (!closed)
                {
                    workbook.Close(false);
                }
                Marshal.ReleaseComObject(workbook);
            }
            if (excel != null)
            {
                // Quit comes before the release so Excel is told to exit while the wrapper still
                // refers to it.
                excel.Quit();
                Marshal.ReleaseComObject(excel);
            }

            // Forcing collection and finalization here, as CreateMapXl does, makes the released
            // wrappers go at once so the Excel process can end.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
