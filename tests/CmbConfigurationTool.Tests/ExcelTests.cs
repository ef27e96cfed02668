/*
 * Tests the round trips between the XML files and the map workbooks, the configuration export, and
 * the reading of new and opened configuration workbooks. The workbooks the code writes are opened
 * directly with ClosedXML to check their cells. Each test writes through its own CmbXml, and some
 * tests set the static CMB_Config.masterConfigs before reading a workbook.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Xunit;

namespace CmbConfigurationTool.Tests
{
    public class ExcelTests : WorkingDirectory
    {
        /// <summary>
        /// The fixed path where AddConfigXml writes, the same one that the Export Config message
        /// names.
        /// </summary>
        private const string ConfigXl = @"C:\ProgramData\CMB\Config\CMB_Config.xlsx";

        /// <summary>
        /// xUnit builds a new test class instance for each test, so each test gets its own CmbXml.
        /// </summary>
        private readonly CmbXml xml = new CmbXml();

        [Fact]
        public void SuMapExportThenImportGivesBackTheSameXml()
        {
            xml.UpdateSuMap("TRUE", "100", "Car 1", "CapMax to Remote", "200", "Unit 200", "night shift");
            xml.UpdateSuMap("FALSE", "101", "", "Remote to CapMax", "201", "", "");
            // The XML text is kept so that it can be compared after the export and re-import.
            string exported = File.ReadAllText(SuMapXml);

            Assert.True(xml.AddSuXml());
            using (XLWorkbook workbook = new XLWorkbook(CmbExcel.SU_MAP_XL))
            {
                IXLWorksheet sheet = workbook.Worksheet(1);
                Assert.Equal("Bridged Subscriber ID", sheet.Cell(1, 2).GetString());
                Assert.Equal("100", sheet.Cell(2, 2).GetString());
                // The workbook holds the direction as text, though the XML stores it as a code.
                Assert.Equal("CapMax to Remote", sheet.Cell(2, 4).GetString());
                Assert.Equal("200", sheet.Cell(2, 5).GetString());
                Assert.Equal("201", sheet.Cell(3, 5).GetString());
            }

            // Clearing first means the import rebuilds the map from the workbook alone. The equal
            // text then shows that nothing was lost or added.
            xml.ClearSuMap();
            Assert.True(new CmbExcel(CmbExcel.SU_MAP_XL).SaveSuMappingConfig());
            Assert.Equal(exported, File.ReadAllText(SuMapXml));
        }

        [Fact]
        public void MapExportFailsOnAnUnreadableWorkbook()
        {
            xml.UpdateSuMap("TRUE", "100", "", "CapMax to Remote", "200", "", "");
            // The map workbook is replaced with plain text, so AddSuXml must return false rather
            // than throw.
            File.WriteAllText(CmbExcel.SU_MAP_XL, "not a workbook");

            Assert.False(xml.AddSuXml());
        }

        [Fact]
        public void TgMapImportIsRefusedWhileARowIsInvalid()
        {
            xml.UpdateTgMap("TRUE", "300", "Fire", "Bidirectional", "400", "Fire Ops", "");
            string exported = File.ReadAllText(GroupMapXml);
            Assert.True(xml.AddTgXml());

            CmbExcel excel = new CmbExcel(CmbExcel.TG_MAP_XL);
            // The exported workbook passes validation, and importing it after the map was cleared
            // gives back the same XML.
            Assert.True(excel.ConfirmTgMappingConfig());
            xml.ClearGroupMap();
            Assert.True(excel.SaveTgMappingConfig());
            Assert.Equal(exported, File.ReadAllText(GroupMapXml));

            using (XLWorkbook workbook = new XLWorkbook(CmbExcel.TG_MAP_XL))
            {
                Assert.Equal("Bridged Talkgroup", workbook.Worksheet(1).Cell(1, 2).GetString());
                // The row's direction is changed from Bidirectional to "CapMax to Remote", and
                // ConfirmTgMappingConfig then refuses the workbook.
                workbook.Worksheet(1).Cell(2, 4).SetValue("CapMax to Remote");
                workbook.Save();
            }
            Assert.False(excel.ConfirmTgMappingConfig());
            // A missing file fails without opening Excel.
            Assert.False(new CmbExcel("missing.xlsx").ConfirmTgMappingConfig());
            File.WriteAllText(CmbExcel.TG_MAP_XL, "not a workbook");
            // A file that cannot be opened as a workbook fails through the open-failure path.
            Assert.False(excel.ConfirmTgMappingConfig());
        }

        [Fact]
        public void ConfigExportHoldsTheXmlValuesUnderTheirValidationTags()
        {
            xml.UpdateConfigEliment("VRC_IpAddress", "10.142.0.9");
            xml.UpdateSystemSetConfig("CMSS_Server_ID", "7");
            xml.UpdateSystemSetConfig("Backup_Trunking_Controllers_IP (Optional)", "10.0.0.2");
            // Optional tags are set as well, to show that they are exported under their full
            // names.
            xml.UpdateSystemSetConfig("Backup_Trunking_Controllers_UDP_Port (Optional)", "50001");

            Assert.True(xml.AddConfigXml());

            Dictionary<string, string> values = new Dictionary<string, string>();
            using (XLWorkbook workbook = new XLWorkbook(ConfigXl))
            {
                IXLWorksheet sheet = workbook.Worksheet(1);
                Assert.Equal("CMB_Config", sheet.Name);
                Assert.Equal("Value", sheet.Cell(1, 2).GetString());
                // Row 1 is the header. Each later row gives a tag in column 1 and its value in
                // column 2.
                foreach (IXLRow row in sheet.RowsUsed().Skip(1))
                {
                    values.Add(row.Cell(1).GetString(), row.Cell(2).GetString());
                }
            }
            // The export holds 29 tags in all.
            Assert.Equal(29, values.Count);
            Assert.Equal("10.142.0.9", values["VRC_IpAddress"]);
            Assert.Equal("7", values["CMSS_Server_ID"]);
            // A tag not set in this test still appears, with the value already in the XML.
            Assert.Equal("192.168.1.1", values["Trunking_Controller_IP"]);
            Assert.Equal("10.0.0.2", values["Backup_Trunking_Controllers_IP (Optional)"]);
            Assert.Equal("50001", values["Backup_Trunking_Controllers_UDP_Port (Optional)"]);
            // System_Config is exported with an empty value.
            Assert.Equal("", values["System_Config"]);

            CmbValidation validation = new CmbValidation();
            // Every exported value passes ValidateConfig, and a failing assertion names its tag.
            Assert.All(values, value => Assert.True(validation.ValidateConfig(value.Key, value.Value), value.Key));
        }

        [Fact]
        public void ANewModeIIIWorkbookReadsBackItsDefaults()
        {
            // The link mode is set before the workbook is created, and the defaults read back are
            // those of Mode III.
            CMB_Config.masterConfigs.LinkMode = "Mode III";
            CmbExcel excel = new CmbExcel();
            excel.CreateAndOpenBlankWorkSheet();
            excel.GetWorkBookData();

            MasterConfigs configs = CMB_Config.masterConfigs;
            Assert.Equal("I_Like_Ponies", configs.System_Name);
            Assert.Equal("OACSU", configs.Individual_Voice_Call_Type);
            Assert.Equal("30", configs.BridgedTalkPaths);
            Assert.Equal("10.140.0.4", configs.XRT_IpAddress);
            Assert.Equal("5000", configs.XRT_TcpPort);
            Assert.Equal("password", configs.XRT_Password);
            Assert.Equal("54000", configs.VRC_AudioSendPort);
            // A Mode III read leaves the Mode II VRC_IpAddress unset.
            Assert.Null(configs.VRC_IpAddress);
            // A new workbook has no SU rows.
            Assert.Empty(configs.Processed_Su_Cpid);
        }

        [Fact]
        public void AnOpenedWorkbookGivesItsValuesAndSuRows()
        {
            string file = SaveConfigWorkbook("Mode II", excel =>
            {
                // A blank BridgedTalkPaths reads as the default of 30.
                excel.worksheet1.Cells[9, 2] = "";
                SuRow(excel, 2, "TRUE", "100", "Car 1", "CapMax to Remote", "200", "", "");
                SuRow(excel, 3, "FALSE", "101", "", "Remote to CapMax", "201", "Unit 201", "spare");
            });
            // A fresh MasterConfigs starts with empty SU lists, since GetWorkBookData adds to
            // them.
            CMB_Config.masterConfigs = new MasterConfigs { LinkMode = "Mode II" };
            using (XLWorkbook saved = new XLWorkbook(file))
            {
                // The title is merged across row 1 alone, so the tag labels keep their own cells.
                Assert.False(saved.Worksheet("CMB_Config").Cell(2, 1).IsMerged());
            }

            CmbExcel opened = new CmbExcel();
            opened.OpenSelectedExcelFile(file);
            opened.GetWorkBookData();

            MasterConfigs configs = CMB_Config.masterConfigs;
            // NameOfExcelDocument is the file name without its folder.
            Assert.Equal(Path.GetFileName(file), opened.NameOfExcelDocument);
            Assert.Equal("30", configs.BridgedTalkPaths);
            Assert.Equal("10.142.0.2", configs.VRC_IpAddress);
            Assert.Equal("1", configs.VRC_TcpPort);
            Assert.Equal(new[] { "TRUE", "FALSE" }, configs.Processed_Su_Enabled);
            Assert.Equal(new[] { "100", "101" }, configs.Processed_Su_Cpid);
            Assert.Equal(new[] { "CapMax to Remote", "Remote to CapMax" }, configs.Processed_Su_Dir);
            // An empty optional cell reads as "", not null.
            Assert.Equal(new[] { "", "Unit 201" }, configs.Processed_Su_CmAlias);
            Assert.Equal(new[] { "", "spare" }, configs.Processed_Su_Comments);
            // Reading a configuration workbook fills no talkgroup lists.
            Assert.Empty(configs.Processed_Su_CpTgID);
        }
    }
}
