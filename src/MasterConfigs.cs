using System.Collections.Generic;

namespace CmbConfigurationTool
{
    /// <summary>
    /// The values read from a configuration workbook by CmbExcel.GetWorkBookData: the system
    /// configuration for the link mode the workbook is for, and the SU_Mappings rows, one list a
    /// column, where index i is sheet row i + 2.
    /// </summary>
    internal class MasterConfigs
    {
        public string LinkMode;
        public string System_Name;
        public string CapMax_NetworkID;
        public string CMSS_Server_ID;
        public string Individual_Voice_Call_Type;
        public string VRC_Site_ID;
        public string BridgedTalkPaths;
        public string VRC_IpAddress;
        public string VRC_TcpPort;
        public string XRT_IpAddress;
        public string XRT_TcpPort;
        public string XRT_Username;
        public string XRT_Password;
        public string XRT_AudioSendPort;
        public string VRC_AudioSendPort;

        public List<string> Processed_Su_Enabled = new List<string>();
        public List<string> Processed_Su_Cpid = new List<string>();
        public List<string> Processed_Su_Cpalias = new List<string>();
        public List<string> Processed_Su_Dir = new List<string>();
        public List<string> Processed_Su_Cmid = new List<string>();
        public List<string> Processed_Su_CmAlias = new List<string>();
        public List<string> Processed_Su_Comments = new List<string>();
        public List<string> Processed_Su_CpTgID = new List<string>();
        public List<string> Processed_Su_CpTgAlias = new List<string>();
        public List<string> Processed_Su_CapLinkMode = new List<string>();
        public List<string> Processed_Su_CapComments = new List<string>();
        public List<string> Processed_Su_CmTgId = new List<string>();
        public List<string> Processed_Su_CmTgAlias = new List<string>();
    }
}
