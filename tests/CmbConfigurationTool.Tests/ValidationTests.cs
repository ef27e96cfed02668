/*
 * Checks CmbValidation's accept and reject answers for single configuration values and for
 * subscriber and talkgroup mapping rows, mostly probing each rule just inside and just outside its
 * limit. ValidateConfig takes a key and a text value. ValidateSuMapping and ValidateTgMapping take
 * a row's seven cells in sheet order: enabled, CP-ID, CP-alias, direction, CM-ID, CM-alias and
 * comments. xUnit builds a new test-class instance for each test, so the validation field starts
 * fresh in every test. The proxy test relies on a call made earlier in the same test.
 */
using Xunit;

namespace CmbConfigurationTool.Tests
{
    public class ValidationTests
    {
        /// <summary>
        /// One validator serves a whole test, so the proxy checks made later in a test see the
        /// authorization type set earlier through this same object.
        /// </summary>
        private readonly CmbValidation validation = new CmbValidation();

        [Fact]
        public void ConfigRangesHoldAtTheirBounds()
        {
            // The log limit tops out at 1024: 1024 passes and 1025 fails.
            Assert.True(validation.ValidateConfig("LogLimit", "1024"));
            Assert.False(validation.ValidateConfig("LogLimit", "1025"));
            // Zero bridged talk paths and a number written as a word both fail.
            Assert.False(validation.ValidateConfig("BridgedTalkPaths", "0"));
            Assert.False(validation.ValidateConfig("BridgedTalkPaths", "thirty"));
            // XRT ports start at 4000, and 65536 fails for VRC because it is one past the largest
            // 16-bit port.
            Assert.True(validation.ValidateConfig("XRT_TcpPort", "4000"));
            Assert.False(validation.ValidateConfig("XRT_TcpPort", "3999"));
            Assert.False(validation.ValidateConfig("VRC_TcpPort", "65536"));
            // The highest network ID accepted is 511. The key contains a space and must be matched
            // exactly as written.
            Assert.True(validation.ValidateConfig("CapMax_Network ID", "511"));
            Assert.False(validation.ValidateConfig("CapMax_Network ID", "512"));
            // A server ID of 2001 and a site ID of 1024 each fail, so each key has an upper bound
            // below those values.
            Assert.False(validation.ValidateConfig("CMSS_Server_ID", "2001"));
            Assert.False(validation.ValidateConfig("VRC_Site_ID", "1024"));
            // An optional key accepts an empty value, but a value that is given must still be a
            // valid port, and 70000 is above 65535.
            Assert.True(validation.ValidateConfig("Backup_Trunking_Controllers_UDP_Port (Optional)", ""));
            Assert.False(validation.ValidateConfig("Backup_Trunking_Controllers_UDP_Port (Optional)", "70000"));
        }

        [Fact]
        public void ConfigChoicesAndAddresses()
        {
            // The boolean keys accept True and false, but they reject 1.
            Assert.True(validation.ValidateConfig("Enabled", "True"));
            Assert.False(validation.ValidateConfig("LicensingProxyRequired", "1"));
            Assert.True(validation.ValidateConfig("Call_Queue_Enable", "false"));
            // The call type is checked case by case: the lowercase form passes and the uppercase
            // form fails.
            Assert.True(validation.ValidateConfig("Individual_Voice_Call_Type", "foacsu"));
            Assert.False(validation.ValidateConfig("Individual_Voice_Call_Type", "ACSU"));
            // An address needs four parts, each from 0 to 255. Three parts or a part of 256 fails,
            // while an empty optional address passes.
            Assert.True(validation.ValidateConfig("VRC_IpAddress", "10.142.0.2"));
            Assert.False(validation.ValidateConfig("XRT_IpAddress", "10.140.0"));
            Assert.False(validation.ValidateConfig("Trunking_Controller_IP", "10.1.1.256"));
            Assert.True(validation.ValidateConfig("Backup_Trunking_Controllers_IP (Optional)", ""));
            // A username that contains a space is rejected.
            Assert.False(validation.ValidateConfig("XRT_Username", "ad min"));
            // A null value passes for System_Config.
            Assert.True(validation.ValidateConfig("System_Config", null));
            // Unknown keys fail, including the network ID key without its space and a key made of
            // one blank.
            Assert.False(validation.ValidateConfig("CapMax_NetworkID", "1"));
            Assert.False(validation.ValidateConfig(" ", "1"));
        }

        [Fact]
        public void ProxyChecksApplyOnlyOnceAnAuthorizationTypeIsSet()
        {
            // No authorization type has been set yet, so the URL and port values are not checked
            // and junk passes.
            Assert.True(validation.ValidateConfig("LicensingProxyServerURL", "not a url"));
            Assert.True(validation.ValidateConfig("LicensingProxyPort", "0"));

            Assert.False(validation.ValidateConfig("LicensingProxyAuthorizationType", "Kerberos"));
            // Setting Basic turns on the proxy checks for the calls below.
            Assert.True(validation.ValidateConfig("LicensingProxyAuthorizationType", "Basic"));

            // Once the checks are on, a malformed URL or an ftp URL fails while http passes, port
            // 0 fails while 8080 passes, and a username containing '!' fails.
            Assert.False(validation.ValidateConfig("LicensingProxyServerURL", "not a url"));
            Assert.False(validation.ValidateConfig("LicensingProxyServerURL", "ftp://proxy"));
            Assert.True(validation.ValidateConfig("LicensingProxyServerURL", "http://proxy"));
            Assert.False(validation.ValidateConfig("LicensingProxyPort", "0"));
            Assert.True(validation.ValidateConfig("LicensingProxyPort", "8080"));
            Assert.False(validation.ValidateConfig("LicensingProxyUsername", "user!"));
        }

        [Fact]
        public void SuMappingsAreOneWayWithinTheIdRanges()
        {
            // These are the upper ID bounds, 16776351 for CP-ID and 16776415 for CM-ID. Both TRUE
            // and false are accepted as the enabled flag.
            Assert.True(validation.ValidateSuMapping("TRUE", "16776351", "Car 1", CmbValidation.HOME_TO_REMOTE, "16776415", "", "note"));
            Assert.True(validation.ValidateSuMapping("false", "1", "", CmbValidation.REMOTE_TO_HOME, "1", "", ""));
            // A subscriber row must be one-way: BIDIRECTIONAL fails, and so does this lowercase
            // direction text.
            Assert.False(validation.ValidateSuMapping("TRUE", "1", "", CmbValidation.BIDIRECTIONAL, "1", "", ""));
            Assert.False(validation.ValidateSuMapping("TRUE", "1", "", "capmax to remote", "1", "", ""));
            // The enabled cell rejects yes.
            Assert.False(validation.ValidateSuMapping("yes", "1", "", CmbValidation.HOME_TO_REMOTE, "1", "", ""));
            // One past the CP-ID bound fails, and a CM-ID of 0 fails.
            Assert.False(validation.ValidateSuMapping("TRUE", "16776352", "", CmbValidation.HOME_TO_REMOTE, "1", "", ""));
            Assert.False(validation.ValidateSuMapping("TRUE", "1", "", CmbValidation.HOME_TO_REMOTE, "0", "", ""));
            // An alias may not contain '#', and a comment of 251 characters is too long.
            Assert.False(validation.ValidateSuMapping("TRUE", "1", "Car#1", CmbValidation.HOME_TO_REMOTE, "1", "", ""));
            Assert.False(validation.ValidateSuMapping("TRUE", "1", "", CmbValidation.HOME_TO_REMOTE, "1", "", new string('x', 251)));
        }

        [Fact]
        public void TgMappingsAreBidirectionalWithinTheIdRanges()
        {
            // Talkgroup rows take the opposite direction rule: BIDIRECTIONAL passes and
            // HOME_TO_REMOTE fails. 16776416 is one past the CM-ID bound, and '/' is not allowed
            // in an alias.
            Assert.True(validation.ValidateTgMapping("TRUE", "16776351", "Fire", CmbValidation.BIDIRECTIONAL, "16776415", "Fire Ops", ""));
            Assert.False(validation.ValidateTgMapping("TRUE", "1", "", CmbValidation.HOME_TO_REMOTE, "1", "", ""));
            Assert.False(validation.ValidateTgMapping("TRUE", "1", "", CmbValidation.BIDIRECTIONAL, "16776416", "", ""));
            Assert.False(validation.ValidateTgMapping("TRUE", "1", "", CmbValidation.BIDIRECTIONAL, "1", "Ops/2", ""));
        }
    }
}
