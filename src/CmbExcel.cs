using Microsoft.Office.Interop.Excel;
using System;
using System.IO;
using System.Runtime.InteropServices;
using Excel = Microsoft.Office.Interop.Excel;


namespace CmbConfigurationTool
{
    /// <summary>
    /// Holds the Excel COM objects for one session; the sheet fields are reassigned as the methods
    /// move between the "CMB_Config" and "SU_Mappings" sheets.
    /// </summary>
    partial class CmbExcel
    {
        public Excel._Application ExcelApp;
        public Excel.Workbook Workbook;
        public Excel._Worksheet Worksheet;
        public Excel._Worksheet configWorksheet;
        public Excel._Worksheet worksheet1;
        public Excel._Worksheet worksheet2;
        public Excel.Range xlRange;
        public Excel.Range xlRange2;
        public Excel.Range TagRange1;
        public Excel.Range TagRange2;
        public Excel.Range XLRowRange;
        public string time;
        public string NameOfExcelDocument;


        public int LOG_DELAY = 1000;

        public const string XL_ENABLED = "Enabled";
        /// <summary>
        /// The map workbooks, at the paths CmbXml exports the subscriber and group maps to.
        /// </summary>
        public const string SU_MAP_XL = @"C:\ProgramData\CMB\Config\SU_Mapping.xlsx";
        public const string TG_MAP_XL = @"C:\ProgramData\CMB\Config\TG_Mapping.xlsx";

        /// <summary>
        /// The workbook that the map and configuration methods read and write.
        /// </summary>
        private string xlFile;

        public CmbExcel()
        {
        }

        public CmbExcel(string XlFile)
        {
            xlFile = XlFile;
        }

        /// <summary>
        /// Creates and opens an excel Object with 2 worksheets and formats the worksheets to match the CMB Configruation tool
        /// </summary>
        public void CreateAndOpenBlankWorkSheet()
        {///<summary> Creates and opens an excel Object with 2 worksheets and formats the worksheets to match the CMB Configuration tool</summary>


            ExcelApp = new Excel.Application();

            ExcelApp.Workbooks.Add();


            // A new workbook starts with one active sheet, which becomes "CMB_Config".
            // GetWorkBookData reads sheets by position (1 and 2), not by name, so the tab order of
            // a saved file decides which sheet is read as configuration.
            Worksheet = ExcelApp.ActiveSheet;  /// set the initial 'worksheet' var to the active sheet.
            if (Worksheet.Name != "CMB_Config")
            {
                NameOfExcelDocument = "CMB_Config";
            }

            Worksheet.Name = "CMB_Config";

            Worksheet.Columns[1].ColumnWidth = 35; // set up formating for CMB config worksheet and tag/value table after generating new worksheet
            Worksheet.Columns[2].ColumnWidth = 71;


            // This local hides the TagRange1 field, which this method leaves unset. The merge
            // below spans the title row over the Tag and Value columns.
            Excel.Range TagRange1 = Worksheet.Range["A1", "B1"];///// generates header table for values
            XLRowRange = Worksheet.Range["A1", "A41"];
            XLRowRange.EntireRow.RowHeight = 15;
            XLRowRange.EntireRow.Font.Size = 9;

            XLRowRange = Worksheet.Range["B1", "B41"];
            XLRowRange.EntireRow.RowHeight = 15;
            XLRowRange.EntireRow.Font.Size = 9;

            TagRange1.Merge(Type.Missing);
            TagRange1.Value2 = "CMB System Configuration";
            TagRange1.Font.Bold = true;
            TagRange1.IndentLevel = 3;
            TagRange1.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;


            XLRowRange.EntireRow.RowHeight = 15;
            XLRowRange.EntireRow.Font.Size = 9;
            XLRowRange = Worksheet.Range["A2", "A8"];
            XLRowRange.EntireRow.RowHeight = 15;
            XLRowRange.EntireRow.Font.Size = 9;
            ///// inserts tag headers
            Worksheet.Cells[2, 1] = "Tag"; 
            Worksheet.Cells[2, 1].Font.Bold = true;
            Worksheet.Cells[3, 1] = "CapMax_Link_Mode"; 
            Worksheet.Cells[4, 1] = "System_Name"; 
            Worksheet.Cells[5, 1] = "CapMax_NetworkID";
            Worksheet.Cells[6, 1] = "CMSS_Server_ID"; 
            Worksheet.Cells[7, 1] = "Individual_Voice_Call_Type"; 
            Worksheet.Cells[8, 1] = "VRC_Site_ID"; 
            Worksheet.Cells[9, 1] = "BridgedTalkPaths (Default=30)";
            XLRowRange = Worksheet.Range["A9", "A32"];
            XLRowRange.EntireRow.RowHeight = 15; 
            XLRowRange.EntireRow.Font.Size = 9;
            // Rows 10-15 depend on the link mode. Any mode other than "Mode II" or "Mode III"
            // leaves them blank. The row numbers must match the cells GetWorkBookData reads back
            // for the same mode.
            switch (CMB_Config.masterConfigs.LinkMode)
            {

                case "Mode II": 
                    Worksheet.Cells[10, 1] = "VRC_IpAddress (default=10.142.0.2)";
                    Worksheet.Cells[11, 1] = "VRC_TcpPort (default=1)"; 
                    break;
                case "Mode III":
                    Worksheet.Cells[10, 1] = "XRT_IpAddress (default=10.140.0.4)"; 
                    Worksheet.Cells[11, 1] = "XRT_TcpPort (default=5000)"; 
                    Worksheet.Cells[12, 1] = "XRT_Username (needed for joinServer)"; 
                    Worksheet.Cells[13, 1] = "XRT_Password (needed for joinServer)"; 
                    Worksheet.Cells[14, 1] = "XRT_AudioSendPort (default=54000)"; 
                    Worksheet.Cells[15, 1] = "VRC_AudioSendPort (default=54000)";
                    break;
            }
            Worksheet.Cells[16, 1] = "Call_Queue_Enable (default=false)";
            ////// inserts values in value position


            Worksheet.Cells[3, 2] =  "NOT EDITABLE, CAPMAX_SRC_LINKS!";
            Worksheet.Cells[4, 2] = "I_Like_Ponies";
            Worksheet.Cells[5, 2] = "0";
            Worksheet.Cells[6, 2] =  "0";
            Worksheet.Cells[7, 2] = "OACSU";
            Worksheet.Cells[8, 2] =  "1";
            // The default of 30 matches the value GetWorkBookData substitutes when this cell is
            // blank.
            Worksheet.Cells[9, 2] = "30";  /// used to denotes the default values when generating excel sheet
            switch (CMB_Config.masterConfigs.LinkMode)
            {
                case "Mode II":
                    Worksheet.Cells[10, 2] =  "10.142.0.2"; 
                    Worksheet.Cells[11, 2] =  "1"; 
                    break;
                case "Mode III":                    
                    Worksheet.Cells[10, 2] =  "10.140.0.4"; 
                    Worksheet.Cells[11, 2] =  "5000"; 
                    Worksheet.Cells[12, 2] =  "admin"; 
                    Worksheet.Cells[13, 2] =  "password"; 
                    Worksheet.Cells[14, 2] =  "54000"; 
                    Worksheet.Cells[15, 2] =  "54000";
                    break;
            }
            Worksheet.Cells[16, 2] =  "false";
            // No sheet has been added yet, so the active sheet is still "CMB_Config". It must be
            // captured here, because Worksheets.Add makes each new sheet the active one.
            configWorksheet = ExcelApp.ActiveSheet; /// worksheet that contains the header and table with header values AKA CMB Confguration table
            worksheet1 = configWorksheet;

            // Excel adds a sheet before the active one unless told where, so each sheet goes after
            // the one added before it, keeping "CMB_Config" and "SU_Mappings" at the positions
            // GetWorkBookData reads.
            ExcelApp.Worksheets.Add(After: configWorksheet);
            // Worksheets.Add has just made the new sheet active, so reading ActiveSheet
            // immediately picks up the sheet to name "SU_Mappings".
            worksheet2 = ExcelApp.ActiveSheet;
            Worksheet = worksheet2;
            worksheet2.Name = "SU_Mappings";


            worksheet2.Columns[1].ColumnWidth = 11; // This denotes the column widths for the second worksheet called "SU_Mappings"
            worksheet2.Columns[2].ColumnWidth = 13;
            worksheet2.Columns[3].ColumnWidth = 17;
            worksheet2.Columns[4].ColumnWidth = 9;
            worksheet2.Columns[5].ColumnWidth = 15;
            worksheet2.Columns[6].ColumnWidth = 25;
            worksheet2.Columns[7].ColumnWidth = 100;

            // This local hides the TagRange2 field. The else branch below points it at other
            // ranges, which affects the column width and the release at the end.
            Excel.Range TagRange2 = worksheet2.Range["A1", "G1"]; ///formating for the second worksheet called "SU_Mappings"

            TagRange2.Font.Bold = true;
            TagRange2.IndentLevel = 5;
            TagRange2.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
            XLRowRange = worksheet2.Range["A1", "G1000"];
            XLRowRange.EntireRow.RowHeight = 15;
            XLRowRange.EntireRow.Font.Size = 9;

            // Mode II uses columns A-G only. Other modes also write headers into columns H-M,
            // matching the columns 8-13 that GetWorkBookData reads in Mode III.
            if (CMB_Config.masterConfigs.LinkMode == "Mode II")
            {
               

                worksheet2.Cells[1, 1] = "Enabled";
                worksheet2.Cells[1, 2] = "CapMax CP-ID";
                worksheet2.Cells[1, 3] = "CapMax CP-Alias";
                worksheet2.Cells[1, 4] = "Direction";
                worksheet2.Cells[1, 5] = "Comet CM-ID";
                worksheet2.Cells[1, 6] = "Comet CM-Alias";
                worksheet2.Cells[1, 7] = "Comments";
            }
            else
            {

                
                TagRange2 = worksheet2.Range["H1", "I1"];

                TagRange2.Merge(Type.Missing);
                TagRange2.Value = "NOT USEABLE IN MODE III";
                TagRange2.Font.Bold = true;
                TagRange2.IndentLevel = 5;
                TagRange2 = worksheet2.Range["J1", "K1"];

                TagRange2.Merge(Type.Missing);
                TagRange2.Value = "USE IN MODE III";
                TagRange2.Font.Bold = true;
                TagRange2.IndentLevel = 5;
                worksheet2.Cells[1, 1] = "Enabled";
                worksheet2.Cells[1, 2] = "CapMax CP-ID";
                worksheet2.Cells[1, 3] = "CapMax CP-Alias";
                worksheet2.Cells[1, 4] = "Direction";
                worksheet2.Cells[1, 5] = "Comet CM-ID";
                worksheet2.Cells[1, 6] = "Comet CM-Alias";
                worksheet2.Cells[1, 7] = "Comments";
                worksheet2.Cells[1, 8] = "CAP CpTG-ID";
                worksheet2.Cells[1, 9] = "CAP CpTG-Alias";
                worksheet2.Cells[1, 10] = "CAP LINK MODE";
                worksheet2.Cells[1, 11] = "COMMENTS";
                worksheet2.Cells[1, 12] = "Dispatch CmTG-ID";
                worksheet2.Cells[1, 13] = "Dispatch CmTG-Alias";
                // TagRange2 now refers to J1:K1, so the width of 11 applies to columns J and K
                // only.
                TagRange2.EntireColumn.ColumnWidth = 11;

            }

            XLRowRange = worksheet2.Range["A1", "G1"];
            XLRowRange.EntireRow.RowHeight = 15;
            XLRowRange.EntireRow.Font.Size = 9;
            ExcelApp.Worksheets.Add(After: ExcelApp.ActiveSheet);
            ExcelApp.Worksheets.Add(After: ExcelApp.ActiveSheet);
            // Re-activates the configuration sheet so it is the one shown when Excel becomes
            // visible, after the extra sheets were added.
            configWorksheet.Activate();

            ExcelApp.Visible = true;
            ExcelApp.UserControl = true;

            // Releases only the range TagRange2 refers to at this point. The application, workbook
            // and other ranges stay referenced by the fields.
            Marshal.ReleaseComObject(TagRange2); /// Releasing Memory


        }


        /// <summary>
        /// Opens a selected Excel File path and begins to attach to active workbook and set up the variables for processing 
        /// data from excel file
        /// </summary>
        /// <param name="xlFileName"></param>
        public void OpenSelectedExcelFile(string xlFileName)
        {////<summary> opens the appropriate excel file and attacheds itself to the active workbook and sets the variable that are used for exporting and importing settings </summary> 
            // Each call starts a separate Excel instance; an instance from an earlier call stays
            // referenced only if ExcelApp was kept elsewhere.
            ExcelApp = new Excel.Application();
            ExcelApp.Workbooks.Open(xlFileName);

            ExcelApp.Visible = true;
            // The file name of the opened workbook, as Excel reports it.
            NameOfExcelDocument = ExcelApp.ActiveWorkbook.Name;
        }

        /// <summary>
        /// Gets the Workbook data for the 2 worksheets and places data in the appropriate spot for use for the table(s) of data
        /// </summary>
        public void GetWorkBookData()
        {/// <summary > gets the workbook data for the 2 worksheets </summary>
            

            // This works on whatever workbook is active, so a workbook must have been created or
            // opened first through ExcelApp.
            Workbook = ExcelApp.ActiveWorkbook;

            configWorksheet = (Excel._Worksheet)Workbook.Worksheets.get_Item(1);/// gets syste markers from "CMB_Config" worksheet
            // Range.Text returns the cell's displayed text, so numbers come back as formatted in
            // the sheet, and a column too narrow for its number can show "####".
            CMB_Config.masterConfigs.System_Name = configWorksheet.Cells[4, 2].Text;
            CMB_Config.masterConfigs.CapMax_NetworkID = configWorksheet.Cells[5, 2].Text;
            CMB_Config.masterConfigs.CMSS_Server_ID = configWorksheet.Cells[6, 2].Text;
            CMB_Config.masterConfigs.Individual_Voice_Call_Type = configWorksheet.Cells[7, 2].Text;
            CMB_Config.masterConfigs.VRC_Site_ID = configWorksheet.Cells[8, 2].Text;
            // A blank cell is also written back into the workbook as 30, so the sheet changes as a
            // side effect of reading.
            if (string.IsNullOrWhiteSpace(configWorksheet.Cells[9, 2].Text))  /// in case the bridge talkpaths is not set to default value of 30 it is set as a blank entry - this fixes this issue
            {

                configWorksheet.Cells[9, 2].Value = 30;
                CMB_Config.masterConfigs.BridgedTalkPaths = configWorksheet.Cells[9, 2].Text;
            }
            else
            {
                CMB_Config.masterConfigs.BridgedTalkPaths = configWorksheet.Cells[9, 2].Text;
            }

            // In any mode other than Mode II or Mode III, rows 10-15 are not read, and the
            // previous values in masterConfigs are kept.
            if (CMB_Config.masterConfigs.LinkMode == "Mode II")   /// setting the variables that will be used for processing the CMB system config and su_mappings
            {
                CMB_Config.masterConfigs.VRC_IpAddress = configWorksheet.Cells[10, 2].Text;
                CMB_Config.masterConfigs.VRC_TcpPort = configWorksheet.Cells[11, 2].Text;
            }
            else if (CMB_Config.masterConfigs.LinkMode == "Mode III")
            {
                CMB_Config.masterConfigs.XRT_IpAddress = configWorksheet.Cells[10, 2].Text;
                CMB_Config.masterConfigs.XRT_TcpPort = configWorksheet.Cells[11, 2].Text;
                CMB_Config.masterConfigs.XRT_Username = configWorksheet.Cells[12, 2].Text;
                CMB_Config.masterConfigs.XRT_Password = configWorksheet.Cells[13, 2].Text;
                CMB_Config.masterConfigs.XRT_AudioSendPort = configWorksheet.Cells[14, 2].Text;
                CMB_Config.masterConfigs.VRC_AudioSendPort = configWorksheet.Cells[15, 2].Text;
            } 

            configWorksheet = (Excel._Worksheet)Workbook.Worksheets.get_Item(2);   /// gets SU_Mappin data from "SU_Mappings" worksheet and inserts it in the proper categories
            // Row 1 holds the headers, so data starts at row 2.
            int iRow = 2;

            // Reading stops at the first row whose CP-ID (column B) is blank, so rows after a gap
            // are ignored. The lists are appended to and never cleared here, so a second call adds
            // duplicate entries. Index i in each list refers to the same sheet row.
            while(!string.IsNullOrWhiteSpace(configWorksheet.Cells[iRow, 2].Text.ToString()))  /// Filling in the table of the Mappings
            {
                CMB_Config.masterConfigs.Processed_Su_Enabled.Add(configWorksheet.Cells[iRow, 1].Text);
                CMB_Config.masterConfigs.Processed_Su_Cpid.Add(configWorksheet.Cells[iRow, 2].Text);
                CMB_Config.masterConfigs.Processed_Su_Cpalias.Add(configWorksheet.Cells[iRow, 3].Text);
                CMB_Config.masterConfigs.Processed_Su_Dir.Add(configWorksheet.Cells[iRow, 4].Text);
                CMB_Config.masterConfigs.Processed_Su_Cmid.Add(configWorksheet.Cells[iRow, 5].Text);
                CMB_Config.masterConfigs.Processed_Su_CmAlias.Add(configWorksheet.Cells[iRow, 6].Text);
                CMB_Config.masterConfigs.Processed_Su_Comments.Add(configWorksheet.Cells[iRow, 7].Text);
                // The talkgroup lists grow only in Mode III. In other modes their counts differ
                // from the SU lists.
                if(CMB_Config.masterConfigs.LinkMode=="Mode III")
                {
                    CMB_Config.masterConfigs.Processed_Su_CpTgID.Add(configWorksheet.Cells[iRow, 8].Text);
                    CMB_Config.masterConfigs.Processed_Su_CpTgAlias.Add(configWorksheet.Cells[iRow, 9].Text);
                    CMB_Config.masterConfigs.Processed_Su_CapLinkMode.Add(configWorksheet.Cells[iRow, 10].Text);
                    CMB_Config.masterConfigs.Processed_Su_CapComments.Add(configWorksheet.Cells[iRow, 11].Text);
                    CMB_Config.masterConfigs.Processed_Su_CmTgId.Add(configWorksheet.Cells[iRow, 12].Text);
                    CMB_Config.masterConfigs.Processed_Su_CmTgAlias.Add(configWorksheet.Cells[iRow, 13].Text);
                }
                iRow++;
               
            }

        }

    }
}
