/*
 * Exercises CmbXml's writers starting from an empty temporary directory with fresh master configs,
 * so the first write in each test has to produce its target XML file. Each test then reloads the
 * file and reads the values back by XPath. That checks where every key lands and what the writer
 * puts into a new file by itself. Keys go to different files depending on which method receives
 * them, and each method returns false for a key it does not handle or cannot place yet.
 */
using System.IO;
using System.Xml;
using Xunit;

namespace CmbConfigurationTool.Tests
{
    public class XmlTests : WorkingDirectory
    {
        private readonly CmbXml xml = new CmbXml();

        [Fact]
        public void ConfigElementsAreWrittenIntoANewConfigFile()
        {
            // Plain keys become element text in the config file. The authorization type becomes a
            // value attribute under LicensingParameters, and XRT settings go under the System
            // element whose Type is XRT.
            Assert.True(xml.UpdateConfigEliment("BridgedTalkPaths", "30"));
            Assert.True(xml.UpdateConfigEliment("LicensingProxyAuthorizationType", "Basic"));
            Assert.True(xml.UpdateConfigEliment("XRT_IpAddress", "10.140.0.4"));
            // The server ID is not a config element, so this writer refuses it.
            // UpdateSystemSetConfig accepts it further down.
            Assert.False(xml.UpdateConfigEliment("CMSS_Server_ID", "7"));

            XmlDocument doc = Load(ConfigXml);
            Assert.Equal("30", doc.SelectSingleNode("/Cmb/BridgedTalkPaths").InnerText);
            Assert.Equal("Basic", doc.SelectSingleNode("/Cmb/LicensingParameters/LicensingProxyAuthorizationType/@value").Value);
            Assert.Equal("10.140.0.4", doc.SelectSingleNode("//System[@Type='XRT']/IpAddress").InnerText);
            // The VRC address was never set, so this value comes from what the writer fills into a
            // newly made config file.
            Assert.Equal("192.168.1.15", doc.SelectSingleNode("//System[@Type='VRC']/IpAddress").InnerText);
        }

        [Fact]
        public void SystemSetValuesAreWrittenIntoANewSystemSetFile()
        {
            // System-set keys become value or port attributes of elements under general_params.
            Assert.True(xml.UpdateSystemSetConfig("System_Name", "North Site"));
            Assert.True(xml.UpdateSystemSetConfig("CapMax_Network ID", "12"));
            Assert.True(xml.UpdateSystemSetConfig("Trunking_Controller_UDP_Port", "50010"));

            // A backup port needs a backup entry, which a backup IP adds.
            Assert.False(xml.UpdateSystemSetConfig("Backup_Trunking_Controllers_UDP_Port (Optional)", "50001"));
            // The IP call adds the backup entry, and the port call that follows fills the port
            // attribute of that same entry.
            Assert.True(xml.UpdateSystemSetConfig("Backup_Trunking_Controllers_IP (Optional)", "10.0.0.2"));
            Assert.True(xml.UpdateSystemSetConfig("Backup_Trunking_Controllers_UDP_Port (Optional)", "50001"));

            XmlDocument doc = Load(SystemSetXml);
            string parameters = "/cmb_system_set_config/general_params/";
            Assert.Equal("North Site", doc.SelectSingleNode(parameters + "system_name/@value").Value);
            Assert.Equal("12", doc.SelectSingleNode(parameters + "network_id/@value").Value);
            Assert.Equal("50010", doc.SelectSingleNode(parameters + "trunking_controller_ip_port_cfg/@port").Value);
            XmlNode backup = doc.SelectSingleNode(parameters + "backup_trunking_controllers/trunking_controller_ip_port_cfg");
            Assert.Equal("10.0.0.2", backup.Attributes["ip"].Value);
            Assert.Equal("50001", backup.Attributes["port"].Value);
        }

        [Fact]
        public void ServerAndSiteIdsGoToTheWirelineGatewayFile()
        {
            // These two keys go to the wireline gateway file, and the check below shows that no
            // system-set file is made for them.
            Assert.True(xml.UpdateSystemSetConfig("CMSS_Server_ID", "7"));
            Assert.True(xml.UpdateSystemSetConfig("VRC_Site_ID", "12"));

            XmlDocument doc = Load(WirelineXml);
            Assert.Equal("7", doc.SelectSingleNode("/gw_user_config/mnis_server_id/@value").Value);
            Assert.Equal("12", doc.SelectSingleNode("/gw_user_config/le_parameters_emerald/le/site_id/@value").Value);
            Assert.False(File.Exists(SystemSetXml));
        }

        [Fact]
        public void MapsStoreDirectionCodes()
        {
            // The arguments follow the sheet row order. The fifth argument is stored as CapMaxId
            // and the second as BridgedId.
            Assert.True(xml.UpdateSuMap("TRUE", "100", "Car 1", "CapMax to Remote", "200", "", "note"));
            Assert.True(xml.UpdateSuMap("FALSE", "101", "", "Remote to CapMax", "201", "", ""));
            Assert.True(xml.UpdateTgMap("TRUE", "300", "", "Remote to CapMax", "400", "", ""));

            XmlNodeList su = Load(SuMapXml).SelectNodes("/CmbSubcriberMaps/Map");
            Assert.Equal("200", su[0].SelectSingleNode("CapMaxId").InnerText);
            Assert.Equal("100", su[0].SelectSingleNode("BridgedId").InnerText);
            Assert.Equal("Car 1", su[0].SelectSingleNode("BridgedAlias").InnerText);
            // Direction is stored as a number. The SU map writes 0 and 1 for the two texts, while
            // the group map writes 2 for the text that the SU map stores as 1.
            Assert.Equal("0", su[0].SelectSingleNode("Direction").InnerText);
            Assert.Equal("1", su[1].SelectSingleNode("Direction").InnerText);
            // An empty comment produces no Comment element.
            Assert.Null(su[1].SelectSingleNode("Comment"));
            Assert.Equal("2", Load(GroupMapXml).SelectSingleNode("/CmbGroupMaps/Map/Direction").InnerText);

            // After clearing, the file still loads but holds no Map entries.
            xml.ClearSuMap();
            Assert.Empty(Load(SuMapXml).SelectNodes("/CmbSubcriberMaps/Map"));
        }
    }
}
