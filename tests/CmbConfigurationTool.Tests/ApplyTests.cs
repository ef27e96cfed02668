/*
 * Runs CMB_Config.Apply on workbooks that SaveConfigWorkbook builds, and then reads the XML files
 * it writes. It checks that a valid workbook is saved, including repeated saves. It also checks
 * that a null workbook, a bad value or a bad SU row is reported by name and writes no file.
 */
using System.IO;
using System.Xml;
using Xunit;

namespace CmbConfigurationTool.Tests
{
    public class ApplyTests : WorkingDirectory
    {
        /// <summary>
        /// Opens the file the way Open Config Workbook does.
        /// </summary>
        private static CmbExcel Open(string file)
        {
            CmbExcel excel = new CmbExcel();
            excel.OpenSelectedExcelFile(file);
            return excel;
        }

        [Fact]
        public void AnAppliedWorkbookIsWrittenToTheXmlFiles()
        {
            CmbExcel excel = Open(SaveConfigWorkbook("Mode II", workbook =>
            {
                // Row 4, column 2 holds System_Name, as the system_name assertion below shows.
                workbook.worksheet1.Cells[4, 2] = "North Site";
                SuRow(workbook, 2, "TRUE", "100", "Car 1", "CapMax to Remote", "200", "Unit 200", "");
            }));

            Assert.Equal("Configuration saved.", CMB_Config.Apply(excel));
            // Applying again replaces the SU map rather than adding the rows twice.
            Assert.Equal("Configuration saved.", CMB_Config.Apply(excel));

            Assert.Equal("North Site", Load(SystemSetXml).SelectSingleNode("//system_name/@value").Value);
            Assert.Equal("10.142.0.2", Load(ConfigXml).SelectSingleNode("//System[@Type='VRC']/IpAddress").InnerText);
            Assert.Equal("0", Load(WirelineXml).SelectSingleNode("/gw_user_config/mnis_server_id/@value").Value);
            XmlNodeList maps = Load(SuMapXml).SelectNodes("/CmbSubcriberMaps/Map");
            Assert.Equal(1, maps.Count);
            Assert.Equal("100", maps[0].SelectSingleNode("BridgedId").InnerText);
            // The direction is stored as a code in the XML: "CapMax to Remote" becomes "0".
            Assert.Equal("0", maps[0].SelectSingleNode("Direction").InnerText);
        }

        [Fact]
        public void AnInvalidValueOrRowIsNamedAndNothingIsWritten()
        {
            Assert.Equal("Create or open a configuration workbook first.", CMB_Config.Apply(null));

            // Row 11, column 2 holds the Mode III XRT_TcpPort, and 70000 is above the largest TCP
            // port, 65535.
            CmbExcel badPort = Open(SaveConfigWorkbook("Mode III", workbook => workbook.worksheet1.Cells[11, 2] = "70000"));
            Assert.StartsWith("XRT_TcpPort", CMB_Config.Apply(badPort));

            CmbExcel badRow = Open(SaveConfigWorkbook("Mode II", workbook =>
                SuRow(workbook, 2, "TRUE", "100", "", "Bidirectional", "200", "", "")));
            // Index 0 of the SU lists is reported as sheet row 2.
            Assert.Contains("row 2", CMB_Config.Apply(badRow));

            // Nothing was written by any of the three refused applies.
            Assert.False(File.Exists(ConfigXml) || File.Exists(SystemSetXml) || File.Exists(WirelineXml) || File.Exists(SuMapXml));
        }
    }
}
