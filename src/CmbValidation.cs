/*
 * Checks configuration values and mapping rows, each given as strings, and reports whether each
 * value is acceptable. ValidateConfig picks a branch by the exact component name. Each branch
 * either parses the value and checks a range, or compares it with a fixed set of words. Any name
 * it does not recognise returns false. The only state kept between calls is the stored licensing
 * proxy authorization type: accepting a LicensingProxyAuthorizationType value sets it, and while
 * it is "None" the proxy username, URL and port are not checked, so that type has to be validated
 * before those tags for them to be checked. ValidateSuMapping and ValidateTgMapping each check one
 * row with the same field rules, and differ in the ID fields and the direction values they allow.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace CmbConfigurationTool
{
    internal class CmbValidation
    {

        /// <summary>
        /// Direction labels compared by exact, case-sensitive equality in the mapping validators.
        /// Subscriber rows accept HOME_TO_REMOTE or REMOTE_TO_HOME, and talkgroup rows accept
        /// BIDIRECTIONAL. Neither validator accepts DO_NOT_BRIDGE.
        /// </summary>
        public const string HOME_TO_REMOTE = "CapMax to Remote";
        public const string REMOTE_TO_HOME = "Remote to CapMax";
        public const string BIDIRECTIONAL = "Bidirectional";
        public const string DO_NOT_BRIDGE = "Do Not Bridge";

        /// <summary>
        /// Starts as "None", so on a new instance the proxy username, URL and port pass unchecked
        /// until a different authorization type is accepted. The value persists across calls on the
        /// same instance.
        /// </summary>
        private string licensingProxyAuthorizationType = "None";
        public bool isXrc = false;

        /// <summary>
        /// Returns true when tagValue is acceptable for cmbComponent. Component names must match
        /// exactly, including case, spaces and any "(Optional)" suffix; a null or blank name
        /// returns false.
        /// </summary>
        public bool ValidateConfig(string cmbComponent, string tagValue)
        {

            // Shared by every numeric branch. int.TryParse fails on text that is not an integer,
            // on an empty string and on values beyond the int range, and each of these cases
            // returns false.
            int outResult = 0;



            if (String.IsNullOrWhiteSpace(cmbComponent))
            {
                return false;
            }

            else if (cmbComponent == "System_Config")
            {
                // System_Config is accepted whatever its value.
                return true;
            }
            else if (cmbComponent == "LogLimit")
            {
                // Inclusive range 1 to 1024: "0" fails and "1024" passes.
                if (int.TryParse(tagValue, out outResult))
                {
                    if ((outResult > 0) && (outResult <= 1024))
                    {
                      return true;
                    }
                    return false;
                }
                return false;
            }
            else if (cmbComponent == "BridgedTalkPaths")
            {
                if (int.TryParse(tagValue, out outResult))
                {
                    if ((outResult > 0) && (outResult <= 100))
                    {
                      return true;
                    }
                    return false;
                }
                return false;
            }
            else if (cmbComponent == "XRT_TcpPort")
            {
                // The lower bound is 4000, so "3999" fails and "4000" passes.
                if (int.TryParse(tagValue, out outResult))
                {
                    if ((outResult >= 4000) && (outResult <= 65535))
                    {
                      return true;
                    }
                    return false;
                }
                return false;
            }
            else if (cmbComponent == "VRC_TcpPort")
            {
                if (int.TryParse(tagValue, out outResult))
                {
                    if ((outResult >= 1)&&(outResult<=65535))
                    {
                      return true;
                    }
                    return false;
                }
                return false;
            }
            else if (cmbComponent == "XRT_AudioSendPort")
            {
                if (int.TryParse(tagValue, out outResult))
                {
                    // The upper bound is 65436, lower than in the other port checks, so "65500"
                    // fails here but would pass as VRC_AudioSendPort.
                    if ((outResult > 0) && (outResult <= 65436))
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
            else if ((cmbComponent == "VRC_AudioSendPort")||(cmbComponent=="Trunking_Controller_UDP_Port"))
            {
                if (int.TryParse(tagValue, out outResult))
                {
                    if ((outResult > 0) && (outResult <= 65535))
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
            else if (cmbComponent == "Backup_Trunking_Controllers_UDP_Port (Optional)")
            {
                // Only null or empty counts as omitted. A value made only of spaces goes on to
                // int.TryParse, which fails, so it is rejected.
                if (string.IsNullOrEmpty(tagValue))
                {
                    //Pass in optional parameters
                    return true;
                }
                if (int.TryParse(tagValue, out outResult))
                {
                    if ((outResult > 0) && (outResult <= 65535))
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
            if ((cmbComponent == "Enabled")||(cmbComponent== "LicensingServerOnlineMode")|| (cmbComponent == "LicensingProxyRequired"))
            {
                // Case is ignored, so "TRUE" and "False" pass while "1" or "yes" fail.
                if ((tagValue.Equals("true", StringComparison.OrdinalIgnoreCase))||(tagValue.Equals("false", StringComparison.OrdinalIgnoreCase)))
                {
                    return true;
                }
                return false;
            }
            if((cmbComponent == "XRT_IpAddress") || (cmbComponent == "VRC_IpAddress") || (cmbComponent == "Trunking_Controller_IP"))
            {
                string[] splitValues = tagValue.Split('.');
                if (splitValues.Length != 4)
                {
                    return false;
                }
                return splitValues.All(r => byte.TryParse(r, out _));
            }
            if(cmbComponent == "Backup_Trunking_Controllers_IP (Optional)")
            {
                if (string.IsNullOrEmpty(tagValue))
                {
                    //Pass in optional parameters
                    return true;
                }
                string[] splitValues = tagValue.Split('.');
                if (splitValues.Length != 4)
                {
                    return false;
                }
                return splitValues.All(r => byte.TryParse(r, out _));
            }
            if(cmbComponent == "XRT_Username")
            {
                // Every character must be a letter or digit by char.IsLetterOrDigit, which accepts
                // Unicode letters. An empty string passes, because All is true for no characters.
                if (tagValue.All(c => Char.IsLetterOrDigit(c)))
                {
                    return true;
                }
                return false;
            }
            if(cmbComponent == "LicensingProxyUsername")
            {
                // The username is checked only once a non-"None" authorization type has been
                // accepted earlier on this instance.
                if(licensingProxyAuthorizationType == "None")
                {
                    return true;
                }
                else if (tagValue.All(c => Char.IsLetterOrDigit(c)))
                {
                    return true;
                }
                return false;
            }
            if((cmbComponent == "LicensingProxyPassword") || (cmbComponent == "XRT_Password"))
            {
                // Passwords are accepted with any content.
                return true;
            }
            if(cmbComponent == "LicensingProxyAuthorizationType")
            {
                // Accepts the three type names in any case. An accepted value replaces the stored
                // type, and a rejected one leaves the previous type in place. Values other than
                // None are stored in the case given, for example "basic".
                if ((tagValue.Equals("None", StringComparison.OrdinalIgnoreCase)) || (tagValue.Equals("Basic", StringComparison.OrdinalIgnoreCase)) || (tagValue.Equals("Digest", StringComparison.OrdinalIgnoreCase)))
                {
                    // "None" in any letter case is stored as "None", which the later checks compare
                    // it to, so that "none" does not cause the username, URL and port to be checked.
                    licensingProxyAuthorizationType = tagValue.Equals("None", StringComparison.OrdinalIgnoreCase) ? "None" : tagValue;/// Making sure the import of data works
                    return true;
                }
                return false;
            }
            if(cmbComponent == "LicensingProxyServerURL")
            {
                if(licensingProxyAuthorizationType.Equals("None"))
                {
                    return true;
                }
                else if(Uri.TryCreate(tagValue,UriKind.Absolute, out Uri uriResult)&&(uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps))
                {
                    return true;
                }
                return false;
            }
            if(cmbComponent == "LicensingProxyPort")
            {
                if(licensingProxyAuthorizationType.Equals("None"))
                {
                    return true;
                }
                // Once a type other than None is stored, the port must lie in 1 to 65535.
                if (int.TryParse(tagValue, out outResult))
                {
                    if ((outResult > 0) && (outResult <= 65535))
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
            if(cmbComponent == "System_Name")
            {
                if (Regex.IsMatch(tagValue, @"^[\d \w \s]+$"))
                {
                    return true;
                }
                return true; // Modifying validation to always say true for all strings because it was too specific and did not allow for symbols and names that did not have only alphanumeric characters.
                             //Everything that is blank currently passes the test. Or will pass the test
            }
            if(cmbComponent == "CapMax_Network ID")
            {
                // Zero is allowed here, unlike the port checks, giving an inclusive range of 0 to
                // 511.
                if (int.TryParse(tagValue, out outResult))
                {
                    if ((outResult >= 0) && (outResult <= 511))
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
            if(cmbComponent=="CMSS_Server_ID")
            {
                // Inclusive range 0 to 2000.
                if (int.TryParse(tagValue, out outResult))
                {
                    if ((outResult >= 0) && (outResult <= 2000))

                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
            if(cmbComponent == "Individual_Voice_Call_Type")
            {
                // Only these two call type words are accepted, in any case.
                if ((tagValue.Equals("FOACSU", StringComparison.OrdinalIgnoreCase)) || (tagValue.Equals("OACSU", StringComparison.OrdinalIgnoreCase)))
                {
                    return true;
                }
                return false;
            }
            if(cmbComponent=="VRC_Site_ID")
            {
                // Inclusive range 0 to 1023.
                if (int.TryParse(tagValue, out outResult))
                {
                    if ((outResult >= 0) && (outResult <= 1023))
                    { 
                    return true;
                    }
                    return false;
                }
                return false;
            }
            if(cmbComponent=="Call_Queue_Enable")
            {
                // Same case-insensitive true/false rule as the Enabled branch.
                if((tagValue.Equals("TRUE",StringComparison.OrdinalIgnoreCase))|| (tagValue.Equals("FALSE", StringComparison.OrdinalIgnoreCase)))
                {
                    return true;
                }
                return false;
            }
            // Any component name not matched above, including one with different case or spacing,
            // is rejected.
            return false;
        }


        
        /// <summary>
        /// Checks fields in a fixed order and returns false at the first one that fails. It returns
        /// true only when every field passes, which ends with the comment length check.
        /// </summary>
        public bool ValidateSuMapping(string Enabled, string CpId, string CpAlias, string Dir, string CmId, string CmAlias, string Comments)
        {
          /// <summary>
          /// Enabled - string(value):  true - enabled -boolean is the value line-up being imported - all strings, values, and other data fields are imported
          /// (value):  False - not enabled - but all strings, values, and other data fields are imported
          /// </summary>


            if (!Enabled.Equals("TRUE", StringComparison.OrdinalIgnoreCase) && !Enabled.Equals("FALSE", StringComparison.OrdinalIgnoreCase))// если истина то включено
            {

                return false;

            }

            
            int result;
            // CpId must be an integer in the inclusive range 1 to 16776351.
            if (!int.TryParse(CpId, out result))//не парсится
            {

                return false;
            }

            /// <summary>
            ///  CapMax range value
            /// </summary>
            /// 
            if (result <= 0 || result > 16776351)
            {
                return false;
            }
            /// <summary>
            ///  (16776415).--- > is_using for Comet range value..........
            /// </summary>
            /// 
            int result2;
            // CmId has a higher upper bound than CpId, so 16776400 passes as CmId but would fail
            // as CpId.
            if (!int.TryParse(CmId, out result2))
            {

                return false;
            } 
                
            if (result2 <= 0 || result2 > 16776415)
            {
                return false;
            }

      

            // Ordinal, case-sensitive comparison, so a lower-case variant fails, and BIDIRECTIONAL
            // is rejected for subscriber rows.
            if (!Dir.Equals(HOME_TO_REMOTE) && !Dir.Equals(REMOTE_TO_HOME))
            {

                return false;

            }
            
            // An alias passes if it is blank or whitespace, or if it consists entirely of word
            // characters, digits and whitespace. "Unit 5" passes, while "Unit-5" fails on the
            // hyphen.
            if (!Regex.IsMatch(CpAlias, @"^[\d \w \s]+$") && !String.IsNullOrWhiteSpace(CpAlias))
            {
                return false;
            }
            
            if (!Regex.IsMatch(CmAlias, @"^[\d \w \s]+$") && !String.IsNullOrWhiteSpace(CmAlias))
            {
  
                return false;
            }

            /// <summary>
            ///  Counting the number of simbols for Comment - not more than 250 symbols.
            /// </summary>
            /// 
            if (Comments.Length <= 250)
                {
                  // Comments of up to 250 characters pass, and 251 or more fail. Because this is
                  // the last check, passing it makes the whole row valid.
                  return true;
                }

                return false;



        }


        /// <summary>
        /// Applies the same order and rules as ValidateSuMapping, with talkgroup numbers checked
        /// against the same two ranges. The only direction accepted is BIDIRECTIONAL.
        /// </summary>
        public bool ValidateTgMapping(string Enabled, string CpTg, string CpAlias, string Dir, string CmTg, string CmAlias, string Comments)
        {

            if (!Enabled.Equals("TRUE", StringComparison.OrdinalIgnoreCase) && !Enabled.Equals("FALSE", StringComparison.OrdinalIgnoreCase))
            {

                return false;

            }


            
            int result;
            if (!int.TryParse(CpTg, out result))
            {

                return false;
            }
            
            // CpTg must be an integer in the inclusive range 1 to 16776351.
            if (result <= 0 || result > 16776351)
            {

                return false;
            }


                int result2;
                if (!int.TryParse(CmTg, out result2))
                {

                    return false;
                }
                
                // CmTg allows up to 16776415, which is higher than the CpTg bound.
                if (result2 <= 0 || result2 > 16776415)
                {

                    return false;
                }

                // Exact match required, so "bidirectional" in lower case, or either one-way label,
                // fails.
                if (!Dir.Equals(BIDIRECTIONAL))
                {

                    return false;

                }
           
            
            // Blank aliases pass; otherwise only word characters, digits and whitespace are
            // allowed.
            if (!Regex.IsMatch(CpAlias, @"^[\d \w \s]+$") && !String.IsNullOrWhiteSpace(CpAlias))
            {

                return false;
            }

 
            if (!Regex.IsMatch(CmAlias, @"^[\d \w \s]+$") && !String.IsNullOrWhiteSpace(CmAlias))
            {
                return false;
            }


            /// <summary>
            /// Counting the number of simbols for Comment - not more than 250 symbols.
            /// </summary>
            /// 
            if (Comments.Length <= 250)
                {
                    // A comment of at most 250 characters completes a valid row; a longer one
                    // rejects it.
                    return true;
                }
             
                return false;
    

        }

    }


}
