/*
 * Reads and writes the XML configuration files kept at fixed ProgramData paths: the main Cmb
 * config, the system set config, a wireline gateway file, and the subscriber and group mapping
 * files. Each Update method loads a whole file into an XmlDocument, changes or adds one node
 * chosen by a tag string or by its arguments, and saves the whole document back. When a file is
 * missing, the method first calls the matching Create method to write a default document, then
 * calls itself again to apply the change. The Add methods go the other way: they read the XML,
 * creating defaults if a file is absent, and pass the values to a CmbExcel workbook editor. The
 * XPaths used by the Update and Add methods depend on the element layout the Create methods write,
 * so the two sides must be changed together.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace CmbConfigurationTool
{
    /// <summary>
    /// Holds no instance state. Every method opens its file from disk on each call, so one call
    /// sees what an earlier call saved and nothing is cached in between.
    /// </summary>
    internal class CmbXml
    {
        /// <summary>
        /// Tag strings for the root-level and licensing settings of the main config file.
        /// UpdateConfigEliment switches on most of them, CreateConfigXml uses the same strings as
        /// element names, and AddConfigXml builds its XPaths from them. Renaming one therefore
        /// changes the file format as well as the accepted tag.
        /// </summary>
        public const string XML_ENABLE = "Enabled";
        public const string XML_LOGLIMIT = "LogLimit";
        public const string XML_TPS = "BridgedTalkPaths";
        /// <summary>
        /// Names the container element for the licensing settings. It is a path segment, not a tag
        /// that UpdateConfigEliment accepts.
        /// </summary>
        public const string XML_LICENSE_PRAM = "LicensingParameters";
        public const string XML_ONLINE_MODE = "LicensingServerOnlineMode";
        public const string XML_FNO_USER = "LicensingFnoUsername";
        public const string XML_FNO_PASS = "LicensingFnoPassword";
        public const string XML_PROXY_REQUIRED = "LicensingProxyRequired";
        public const string XML_AUTH_TYPE = "LicensingProxyAuthorizationType";
        public const string XML_PROXY_URL = "LicensingProxyServerURL";
        public const string XML_PROXY_PORT = "LicensingProxyPort";
        public const string XML_PROXY_USER = "LicensingProxyUsername";
        public const string XML_PROXY_PW = "LicensingProxyPassword";
        public const string XML_KEY = "Key";

        /// <summary>
        /// Child element names inside each System element. The system-specific tags in
        /// UpdateConfigEliment, an XRT_ or VRC_ prefix followed by one of these names, first pick
        /// the System by its Type attribute and then one of these children.
        /// </summary>
        public const string XML_IP = "IpAddress";
        public const string XML_CONTROL = "TcpPort";
        public const string XML_AUDIO_RECEIVE = "AudioReceivePort";
        public const string XML_AUDIO_SEND = "AudioSendPort";
        public const string XML_USER = "Username";
        public const string XML_PW = "Password";
        public const string XML_UNDERRUN = "UnderRunProtection";

        /// <summary>
        /// XML_VRC names a TRUE/FALSE flag element written into both System entries: TRUE for VRC
        /// and FALSE for XRT. XML_SYSTEMS and XML_STSTEM name the container and its entries. The
        /// ClientId and four ClientKey elements are written empty under VRC and with fixed text
        /// under XRT.
        /// </summary>
        public const string XML_VRC = "CapMaxSystem";
        public const string XML_XRT = "ConnectPlusSystem";
        public const string XML_SYSTEMS = "Systems";
        public const string XML_STSTEM = "System";
        public const string XML_CLIENT_ID = "ClientId";
        public const string XML_CLIENT_KEY1 = "ClientKey1";
        public const string XML_CLIENT_KEY2 = "ClientKey2";
        public const string XML_CLIENT_KEY3 = "ClientKey3";
        public const string XML_CLIENT_KEY4 = "ClientKey4";

        /// <summary>
        /// Values of the value attribute on the proxy authorization type element. CreateConfigXml
        /// writes None, and AddConfigXml falls back to None when the attribute is absent.
        /// </summary>
        public const string XML_AUTH_TYPE_NONE = "None";
        public const string XML_AUTH_TYPE_BASIC = "Basic";
        public const string XML_AUTH_TYPE_DIGEST = "Digest";

        /// <summary>
        /// Child element names of each Map entry in both mapping files. UpdateSuMap and UpdateTgMap
        /// write them, and AddSuXml and AddTgXml read them back under the same names, so both sides
        /// must agree.
        /// </summary>
        public const string XML_MAX_ID = "CapMaxId";
        public const string XML_MAX_ALIAS = "CapMaxAlias";
        public const string XML_DIR = "Direction";
        public const string XML_BRG_ID = "BridgedId";
        public const string XML_BRG_ALIAS = "BridgedAlias";
        public const string XML_COMMENT = "Comment";

        /// <summary>
        /// Absolute file locations that every method reads and writes directly. Only
        /// CreateWirelineConfig checks for its directory and creates it before saving, so the other
        /// Create methods need their Config directory to exist already.
        /// </summary>
        private const string cmbConfigXml = @"C:\ProgramData\CMB\Config\cmbconfig.xml";
        private const string cmbSuMappingXml = @"C:\ProgramData\CMB\Config\subscriber_mapping_config.xml";
        private const string cmbGroupMappingXml = @"C:\ProgramData\CMB\Config\group_mapping_config.xml";
        private const string cmbSystemSetConfig = @"C:\ProgramData\CMB\Config\CmbSystemSetConfig_1.xml";
        private const string wirelineGatewayDefault = @"C:\ProgramData\Pritatro\Wireline Gateway\default.gwcfgx";

        /// <summary>
        /// Codes stored as the text of a Map's Direction element. UpdateSuMap writes HomeToRemote
        /// or RemoteToHome, UpdateTgMap writes Bidirectional, and AddSuXml turns the first two back
        /// into their labels.
        /// </summary>
        private const string HomeToRemote = "0";
        private const string RemoteToHome = "1";
        private const string Bidirectional = "2";
        private const string DoNotBridge = "3";

        /// <summary>
        /// Element names in the system set file and the wireline file. In both files the setting
        /// lives in a value attribute, or in ip and port attributes for trunking controllers,
        /// rather than in element text.
        /// </summary>
        private const string XML_SYSTEM_NAME = "system_name";
        private const string XML_CAPMAX_ID = "network_id";
        private const string XML_SERVER_ID = "mnis_server_id";
        private const string XML_VOICE_CALL_TYPE = "individual_voice_call_type";
        private const string XML_VRC_SITE_ID = "site_id";
        private const string XML_QUEUE_CALL = "call_queue_enable";
        private const string XML_TC_IP_PORT = "trunking_controller_ip_port_cfg";
        private const string XML_TC_BACKUPS = "backup_trunking_controllers";

        /// <summary>
        /// Updates a given config elements value in the cmb_config xml file. If the file does not exist one is created.
        /// </summary>
        /// <param name="tag">The Element being updated.</param>
        /// <param name="val">The requested element value.</param>
        /// <returns>True if updated or false if failed.</returns>
        public bool UpdateConfigEliment(string tag, string val)
        {
            // Left unassigned here. Every switch branch, including default, sets it, and the catch
            // and missing-file paths return directly, so it always holds a value at the final
            // return.
            bool result;

            if (File.Exists(cmbConfigXml))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    // The file is read into a string and parsed in full. A malformed file throws
                    // here and lands in the catch, which returns false and leaves the file as it
                    // was on disk.
                    doc.LoadXml(File.ReadAllText(cmbConfigXml));

                    XmlNode node;
                    XmlNodeList nodeList;

                    // The tag picks both the XPath and how the value is stored. Some settings keep
                    // it as element text and others in a value attribute, matching the layout
                    // CreateConfigXml writes.
                    switch (tag)
                    {
                        // These root-level settings hold their value as element text, so InnerText
                        // is replaced. If the element is missing, result becomes false, but the
                        // document is still saved further down.
                        case XML_ENABLE:
                            node = doc.SelectSingleNode("/Cmb/Enabled");
                            if (node != null) { node.InnerText = val; result = true; }
                            else { result = false; }
                            break;
                        case XML_LOGLIMIT:
                            node = doc.SelectSingleNode("/Cmb/LogLimit");
                            if (node != null) { node.InnerText = val; result = true; }
                            else { result = false; }
                            break;
                        case XML_TPS:
                            node = doc.SelectSingleNode("/Cmb/BridgedTalkPaths");
                            if (node != null) { node.InnerText = val; result = true; }
                            else { result = false; }
                            break;

                        // These three licensing flags keep their value in a value attribute. If
                        // the element exists but has no such attribute, the indexer yields null,
                        // the assignment throws, and the catch returns false.
                        case XML_ONLINE_MODE:
                            node = doc.SelectSingleNode("/Cmb/LicensingParameters/LicensingServerOnlineMode");
                            if (node != null) { node.Attributes["value"].Value = val; result = true; }
                            else { result = false; }
                            break;
                        case XML_PROXY_REQUIRED:
                            node = doc.SelectSingleNode("/Cmb/LicensingParameters/LicensingProxyRequired");
                            if (node != null) { node.Attributes["value"].Value = val; result = true; }
                            else { result = false; }
                            break;
                        case XML_AUTH_TYPE:
                            node = doc.SelectSingleNode("/Cmb/LicensingParameters/LicensingProxyAuthorizationType");
                            if (node != null) { node.Attributes["value"].Value = val; result = true; }
                            else { result = false; }
                            break;
                        // The proxy URL, port, user and password are stored as element text,
                        // unlike the three flags above.
                        case XML_PROXY_URL:
                            node = doc.SelectSingleNode("/Cmb/LicensingParameters/LicensingProxyServerURL");
                            if (node != null) { node.InnerText = val; result = true; }
                            else { result = false; }
                            break;
                        case XML_PROXY_PORT:
                            node = doc.SelectSingleNode("/Cmb/LicensingParameters/LicensingProxyPort");
                            if (node != null) { node.InnerText = val; result = true; }
                            else { result = false; }
                            break;
                        case XML_PROXY_USER:
                            node = doc.SelectSingleNode("/Cmb/LicensingParameters/LicensingProxyUsername");
                            if (node != null) { node.InnerText = val; result = true; }
                            else { result = false; }
                            break;
                        case XML_PROXY_PW:
                            node = doc.SelectSingleNode("/Cmb/LicensingParameters/LicensingProxyPassword");
                            if (node != null) { node.InnerText = val; result = true; }
                            else { result = false; }
                            break;

                        case "XRT_IpAddress":
                            nodeList = doc.SelectNodes("//Systems/System[@Type='XRT']");
                            if (nodeList != null)
                            {
                                XmlNode xrt = nodeList[0];
                                // A bare element name in SelectSingleNode searches only the direct
                                // children of the System. A System without an IpAddress child also
                                // ends in the catch.
                                xrt.SelectSingleNode(XML_IP).InnerText = val;
                                result = true;
                            }
                            else { result = false; }
                            break;
                        // Same steps as the XRT case but for the System whose Type is VRC, which
                        // CreateConfigXml writes first.
                        case "VRC_IpAddress":
                            nodeList = doc.SelectNodes("//Systems/System[@Type='VRC']");
                            if (nodeList != null) 
                            { 
                                XmlNode vrc = nodeList[0]; 
                                vrc.SelectSingleNode(XML_IP).InnerText = val;
                                result = true;
                            }
                            else { result = false; }
                            break;
                        // Control port tags replace the TcpPort text of the chosen System and
                        // leave AudioReceivePort alone.
                        case "XRT_TcpPort":
                            nodeList = doc.SelectNodes("//Systems/System[@Type='XRT']");
                            if (nodeList != null)
                            {
                                XmlNode xrt = nodeList[0];
                                xrt.SelectSingleNode(XML_CONTROL).InnerText = val;
                                result = true;
                            }
                            else { result = false; }
                            break;
                        case "VRC_TcpPort":
                            nodeList = doc.SelectNodes("//Systems/System[@Type='VRC']");
                            if (nodeList != null)
                            {
                                XmlNode vrc = nodeList[0];
                                vrc.SelectSingleNode(XML_CONTROL).InnerText = val;
                                result = true;
                            }
                            else { result = false; }
                            break;
                        // Audio tags write only AudioSendPort, the same element AddConfigXml reads
                        // as each system's audio port.
                        case "XRT_AudioSendPort":
                            nodeList = doc.SelectNodes("//Systems/System[@Type='XRT']");
                            if (nodeList != null)
                            {
                                XmlNode xrt = nodeList[0];
                                xrt.SelectSingleNode(XML_AUDIO_SEND).InnerText = val;
                                result = true;
                            }
                            else { result = false; }
                            break;
                        case "VRC_AudioSendPort":
                            nodeList = doc.SelectNodes("//Systems/System[@Type='VRC']");
                            if (nodeList != null)
                            {
                                XmlNode vrc = nodeList[0];
                                vrc.SelectSingleNode(XML_AUDIO_SEND).InnerText = val;
                                result = true;
                            }
                            else { result = false; }
                            break;
                        // Username and password can be set only on the XRT System. The VRC System
                        // keeps whatever CreateConfigXml wrote.
                        case "XRT_Username":
                            nodeList = doc.SelectNodes("//Systems/System[@Type='XRT']");
                            if (nodeList != null)
                            {
                                XmlNode xrt = nodeList[0];
                                xrt.SelectSingleNode(XML_USER).InnerText = val;
                                result = true;
                            }
                            else { result = false; }
                            break;
                        case "XRT_Password":
                            nodeList = doc.SelectNodes("//Systems/System[@Type='XRT']");
                            if (nodeList != null)
                            {
                                XmlNode xrt = nodeList[0];
                                xrt.SelectSingleNode(XML_PW).InnerText = val;
                                result = true;
                            }
                            else { result = false; }
                            break;
                        // An unknown tag returns false, yet the save below still runs and rewrites
                        // the file from the unchanged document.
                        default:
                            result = false;
                            break;
                    }
                    // The save runs after every case, whether or not a node was found. The whole
                    // file is regenerated from the parsed document, and a save failure throws into
                    // the catch.
                    doc.Save(cmbConfigXml);
                    
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
            {
                // If the file is missing, a default file is written and the method calls itself
                // once, so the update is applied to that new file. If creation fails, false is
                // returned without retrying.
                if (CreateConfigXml())
                {
                    return UpdateConfigEliment(tag, val);
                }
                else
                {
                    return false;
                }
            }
            return result;
        }

        /// <summary>
        /// Updates a given config system set element value in the cmb_system_set_config xml file.
        /// If the file does not exist one is created.
        /// </summary>
        /// <param name="tag">System Set element being updated.</param>
        /// <param name="val">The requested element value.</param>
        /// <returns>True if updated or false if failed.</returns>
        public bool UpdateSystemSetConfig(string tag, string val)
        {
            // Starts true. The system-set switch below has no default case, so a tag that matches
            // nothing there still returns true after the file is re-saved.
            bool result = true;

            // This tag needs no file change and reports success at once.
            if (tag.Equals("System_Config"))
            {
                // For System Set.
                return true;
            }
            else if (tag.Equals("CMSS_Server_ID") || tag.Equals("VRC_Site_ID"))
            {
                // For Wireline Gateway
                try
                {
                    // The two gateway tags are written to the wireline file, not the system set
                    // file. Unlike the other branches, a missing element is created under
                    // gw_user_config here rather than reported as a failure, so both cases end
                    // with result true.
                    if (File.Exists(wirelineGatewayDefault))
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(File.ReadAllText(wirelineGatewayDefault));

                        XmlNode node;

                        switch (tag)
                        {
                            case "CMSS_Server_ID":
                                node = doc.SelectSingleNode("/gw_user_config/mnis_server_id");

                                if (node != null) 
                                { 
                                    // The existing element keeps its value in the value attribute.
                                    // If that attribute is absent the indexer returns null and the
                                    // throw ends in the catch.
                                    node.Attributes["value"].Value = val; 
                                }
                                else
                                {
                                    // Creates mnis_server_id with a value attribute and appends it
                                    // as the last child of the root. If the root is not
                                    // gw_user_config, node is null, AppendChild throws and false
                                    // is returned.
                                    node = doc.SelectSingleNode("/gw_user_config");

                                    XmlElement elem = doc.CreateElement(XML_SERVER_ID);

                                    XmlAttribute attrib = doc.CreateAttribute("value");
                                    attrib.Value = val;
                                    elem.Attributes.Append(attrib);
                                    node.AppendChild(elem);
                                }
                                result = true;
                                break;

                            case "VRC_Site_ID":
                                // The site id sits three levels down, so a missing site_id leads
                                // to building the whole chain below.
                                node = doc.SelectSingleNode("/gw_user_config/le_parameters_emerald/le/site_id");

                                if (node != null)
                                {
                                    node.Attributes["value"].Value = val;
                                }
                                else
                                {
                                    node = doc.SelectSingleNode("/gw_user_config");

                                    // Builds le_parameters_emerald, le and site_id from the bottom
                                    // up, then appends the chain as a new child of the root.
                                    XmlElement elem = doc.CreateElement("le_parameters_emerald");
                                    XmlElement elem2 = doc.CreateElement("le");
                                    XmlElement elem3 = doc.CreateElement(XML_VRC_SITE_ID);

                                    XmlAttribute attrib = doc.CreateAttribute("value");
                                    attrib.Value = val;
                                    elem3.Attributes.Append(attrib);

                                    elem2.AppendChild(elem3);
                                    elem.AppendChild(elem2);
                                    node.AppendChild(elem);
                                }
                                result = true;
                                break;

                            default:
                                break;
                        }
                    
                        // Save runs for both tags. The default case leaves the document unchanged.
                        doc.Save(wirelineGatewayDefault);
                    }
                    else
                    {
                        // A missing wireline file is created with defaults, then this method runs
                        // again for the same tag. This happens inside the try, so a throw during
                        // creation is also reported as false.
                        if (CreateWirelineConfig())
                        {
                            return UpdateSystemSetConfig(tag, val);
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
            {

                // Every other tag goes to the system set file, where each value is an attribute of
                // an element under general_params.
                if (File.Exists(cmbSystemSetConfig))
                {
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(File.ReadAllText(cmbSystemSetConfig));

                        XmlNode node;

                        switch (tag)
                        {
                            // Name, network id, call type and queue flag each live in their
                            // element's value attribute. A missing element gives false, and a
                            // missing attribute throws into the catch.
                            case "System_Name":
                                node = doc.SelectSingleNode("/cmb_system_set_config/general_params/system_name");
                                if (node != null) { node.Attributes["value"].Value = val; result = true; }
                                else { result = false; }
                                break;

                            case "CapMax_Network ID":
                                node = doc.SelectSingleNode("/cmb_system_set_config/general_params/network_id");
                                if (node != null) { node.Attributes["value"].Value = val; result = true; }
                                else { result = false; }
                                break;

                            case "Individual_Voice_Call_Type":
                                node = doc.SelectSingleNode("/cmb_system_set_config/general_params/individual_voice_call_type");
                                if (node != null) { node.Attributes["value"].Value = val; result = true; }
                                else { result = false; }
                                break;

                            case "Call_Queue_Enable":
                                node = doc.SelectSingleNode("/cmb_system_set_config/general_params/call_queue_enable");
                                if (node != null) { node.Attributes["value"].Value = val; result = true; }
                                else { result = false; }
                                break;

                            // The main trunking controller stores ip and port as two attributes of
                            // one element. The IP tag and the UDP port tag each replace only their
                            // own attribute.
                            case "Trunking_Controller_IP":
                                node = doc.SelectSingleNode("/cmb_system_set_config/general_params/trunking_controller_ip_port_cfg");
                                if (node != null) { node.Attributes["ip"].Value = val; result = true; }
                                else { result = false; }
                                break;

                            case "Trunking_Controller_UDP_Port":
                                node = doc.SelectSingleNode("/cmb_system_set_config/general_params/trunking_controller_ip_port_cfg");
                                if (node != null) { node.Attributes["port"].Value = val; result = true; }
                                else { result = false; }
                                break;

                            case "Backup_Trunking_Controllers_IP (Optional)":
                                node = doc.SelectSingleNode("/cmb_system_set_config/general_params/backup_trunking_controllers");
                                if (node != null) 
                                {
                                    if (string.IsNullOrEmpty(val)) { result = true; }
                                    else
                                    {
                                        XmlElement newElem = doc.CreateElement(XML_TC_IP_PORT);
                                        XmlAttribute newAttrib = doc.CreateAttribute("ip");
                                        newAttrib.Value = val;
                                        newElem.Attributes.Append(newAttrib);
                                        node.AppendChild(newElem);
                                        result = true; 
                                    }
                                }
                                else { result = false; }
                                break;

                            // The port goes onto the first backup entry, so the IP tag must be
                            // applied before this one: with no entry yet, result is false. An
                            // empty value succeeds without reading node. Otherwise, a missing
                            // container makes node null, HasChildNodes throws and false is
                            // returned. XmlAttributeCollection.Append replaces an existing
                            // attribute of the same name, so repeating the call overwrites the
                            // port.
                            case "Backup_Trunking_Controllers_UDP_Port (Optional)":
                                node = doc.SelectSingleNode("/cmb_system_set_config/general_params/backup_trunking_controllers");
                                if (string.IsNullOrEmpty(val)) { result = true; }
                                else
                                {
                                    if (node.HasChildNodes)
                                    {
                                        node = doc.SelectSingleNode("/cmb_system_set_config/general_params/backup_trunking_controllers/trunking_controller_ip_port_cfg");
                                        XmlAttribute attrib = doc.CreateAttribute("port");
                                        attrib.Value = val;
                                        node.Attributes.Append(attrib);
                                        result = true;
                                    }
                                    else { result = false; }
                                }
                                break;
                        }
                        // The file is saved even when no case matched or result is false.
                        doc.Save(cmbSystemSetConfig);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                else
                {
                    // As with the other files, the default is written first and the update is
                    // retried on it.
                    if (CreateSysConfig())
                    {
                        return UpdateSystemSetConfig(tag, val);
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Clears all the Subscriber Map data in the xml.
        /// </summary>
        public void ClearSuMap()
        {
            try
            {
                // Leaves the file holding an empty root, both when it exists and when it has to be
                // created.
                if (File.Exists(cmbSuMappingXml))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(File.ReadAllText(cmbSuMappingXml));

                    XmlElement root = doc.DocumentElement;

                    if (root != null)
                    {
                        // RemoveAll drops every Map child and also any attributes on the root, but
                        // the root element itself stays, so later UpdateSuMap calls still find a
                        // DocumentElement.
                        root.RemoveAll(); 
                    }
                    else
                    {
                        // Fallback for a document with no root element: adds the same root name
                        // that CreateSuMapXml writes.
                        root = doc.CreateElement("CmbSubcriberMaps");
                        doc.AppendChild(root);
                    }
                    
                    doc.Save(cmbSuMappingXml);
                }
                else
                {
                    // A missing file is replaced by an empty one, which is the same end state as
                    // clearing.
                    CreateSuMapXml();
                }
            }
            catch (Exception)
            {
                // Failures are only shown in a message box. The method returns nothing, so callers
                // cannot tell whether the clear succeeded.
                MessageBox.Show("This file failed to be saved", "File Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Update a new entry in the S subscriber Map file.
        /// </summary>
        public bool UpdateSuMap(string Enabled, string CpSuId, string CpAlais, string Direction, string CmSuId, string CmAlias, string Comment)
        {
            // Appends one Map entry. Existing Maps are neither searched nor replaced, so the same
            // ids given twice produce two entries. The try covers the whole method, so any
            // failure, including a failed creation and retry, returns false.
            try
            {
                if (File.Exists(cmbSuMappingXml))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(File.ReadAllText(cmbSuMappingXml));

                    XmlElement root = doc.DocumentElement;

                    if (root != null)
                    {
                        XmlNode mapNode = doc.CreateElement("Map");

                        // Enabled is stored as an attribute on Map, exactly as passed, with no
                        // check of its value.
                        XmlAttribute enableAttribute = doc.CreateAttribute(XML_ENABLE);
                        enableAttribute.Value = Enabled; 
                        mapNode.Attributes.Append(enableAttribute);

                        // The XML_MAX_ID element receives the CmSuId argument and the alias after
                        // it receives CmAlias, while the bridged elements further down receive
                        // CpSuId and CpAlais. This first child is added with AppendChild because
                        // InsertAfter with a null reference node inserts at the start. After it,
                        // each InsertAfter against LastChild appends in order.
                        XmlElement cpSuIdElement = doc.CreateElement(XML_MAX_ID);
                        cpSuIdElement.InnerText = CmSuId;
                        mapNode.AppendChild(cpSuIdElement);

                        // Optional elements are left out when their value is null or empty.
                        // AddSuXml reads an absent alias or comment back as an empty string.
                        if (!string.IsNullOrEmpty(CmAlias))
                        {
                            XmlElement cpAliasElement = doc.CreateElement(XML_MAX_ALIAS);
                            cpAliasElement.InnerText = CmAlias;
                            mapNode.InsertAfter(cpAliasElement, mapNode.LastChild);
                        }

                        XmlElement directionElement = doc.CreateElement(XML_DIR);
                        // Only the two exact direction labels are translated: the home-to-remote
                        // label becomes 0 and the reverse label becomes 1. Any other text leaves
                        // the Direction element empty, and a null Direction throws into the catch.
                        if(Direction.Equals("CapMax to Remote"))
                        {
                            directionElement.InnerText = HomeToRemote;
                        }
                        else if(Direction.Equals("Remote to CapMax"))
                        {
                            directionElement.InnerText = RemoteToHome;
                        }
                        mapNode.InsertAfter(directionElement, mapNode.LastChild);

                        XmlElement cmSuIdElement = doc.CreateElement(XML_BRG_ID);
                        cmSuIdElement.InnerText = CpSuId;
                        mapNode.InsertAfter(cmSuIdElement, mapNode.LastChild);

                        if (!string.IsNullOrEmpty(CpAlais))
                        {
                            XmlElement cmAlais = doc.CreateElement(XML_BRG_ALIAS);
                            cmAlais.InnerText = CpAlais;
                            mapNode.InsertAfter(cmAlais, mapNode.LastChild);
                        }

                        if (!string.IsNullOrEmpty(Comment))
                        {
                            XmlElement comment = doc.CreateElement(XML_COMMENT);
                            comment.InnerText = Comment;
                            mapNode.InsertAfter(comment, mapNode.LastChild);
                        }

                        // The resulting child order is XML_MAX_ID, optional alias, Direction,
                        // BridgedId, optional alias, optional Comment. The new Map goes last under
                        // the root.
                        root.AppendChild(mapNode);
                        doc.Save(cmbSuMappingXml);
                        return true;
                    }
                    else { return false; }
                }
                else
                {
                    // A missing file is created empty and the same arguments are applied again.
                    if (CreateSuMapXml())
                    {
                        return UpdateSuMap(Enabled, CpSuId, CpAlais, Direction, CmSuId, CmAlias, Comment);
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Clears all the Group Map data in the xml.
        /// </summary>
        public void ClearGroupMap()
        {
            // Same steps as ClearSuMap, but for the group file, its CmbGroupMaps root and a
            // different error message.
            try
            {
                if (File.Exists(cmbGroupMappingXml))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(File.ReadAllText(cmbGroupMappingXml));

                    XmlElement root = doc.DocumentElement;

                    if (root != null)
                    {
                        root.RemoveAll();
                    }
                    else
                    {
                        root = doc.CreateElement("CmbGroupMaps");
                        doc.AppendChild(root);
                    }

                    doc.Save(cmbGroupMappingXml);
                }
                else
                {
                    CreateTgMapXml();
                }
            }
            catch (Exception)
            {
                MessageBox.Show("The Group Map failed to be saved", "File Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Update a new entry in the Tg subscriber Map file.
        /// </summary>
        public bool UpdateTgMap(string Enabled, string CpSuId, string CpAlais, string Direction, string CmSuId, string CmAlias, string Comment)
        {
            // Builds the same Map shape as UpdateSuMap. Here the try covers only the existing-file
            // path, and a failed creation returns false directly.
            if (File.Exists(cmbGroupMappingXml))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(File.ReadAllText(cmbGroupMappingXml));

                    XmlElement root = doc.DocumentElement;

                    if (root != null)
                    {
                        XmlNode mapNode = doc.CreateElement("Map");

                        XmlAttribute enableAttribute = doc.CreateAttribute(XML_ENABLE);
                        enableAttribute.Value = Enabled;
                        mapNode.Attributes.Append(enableAttribute);

                        XmlElement cpSuIdElement = doc.CreateElement(XML_MAX_ID);
                        cpSuIdElement.InnerText = CmSuId;
                        mapNode.AppendChild(cpSuIdElement);

                        if (!string.IsNullOrEmpty(CmAlias))
                        {
                            XmlElement cpAliasElement = doc.CreateElement(XML_MAX_ALIAS);
                            cpAliasElement.InnerText = CmAlias;
                            mapNode.InsertAfter(cpAliasElement, mapNode.LastChild);
                        }

                        // Group maps always store the Bidirectional code, 2, in Direction, and
                        // AddTgXml likewise reports every group entry as bidirectional.
                        XmlElement directionElement = doc.CreateElement(XML_DIR);
                            directionElement.InnerText = Bidirectional;
                        mapNode.InsertAfter(directionElement, mapNode.LastChild);

                        XmlElement cmSuIdElement = doc.CreateElement(XML_BRG_ID);
                        cmSuIdElement.InnerText = CpSuId;
                        mapNode.InsertAfter(cmSuIdElement, mapNode.LastChild);

                        if (!string.IsNullOrEmpty(CpAlais))
                        {
                            XmlElement cmAlais = doc.CreateElement(XML_BRG_ALIAS);
                            cmAlais.InnerText = CpAlais;
                            mapNode.InsertAfter(cmAlais, mapNode.LastChild);
                        }

                        if (!string.IsNullOrEmpty(Comment))
                        {
                            XmlElement comment = doc.CreateElement(XML_COMMENT);
                            comment.InnerText = Comment;
                            mapNode.InsertAfter(comment, mapNode.LastChild);
                        }

                        root.AppendChild(mapNode);
                        doc.Save(cmbGroupMappingXml);
                        return true;
                    }
                    else { return false; }
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
            {
                if (CreateTgMapXml())
                {
                    return UpdateTgMap(Enabled, CpSuId, CpAlais, Direction, CmSuId, CmAlias, Comment);
                }
                else
                {
                    return false;
                }

            }
        }

        /// <summary>
        /// Create Configuration xml file.
        /// </summary>
        private bool CreateConfigXml()
        {
            // Writes a complete default main config, overwriting any existing file. The element
            // layout here is what the XPaths in UpdateConfigEliment and AddConfigXml expect. Any
            // throw, such as a missing directory, returns false.
            try
            {
                XmlDocument doc = new XmlDocument();

                XmlNode cmb = doc.CreateElement("Cmb");
                doc.AppendChild(cmb);

                // CmbId is written as 0 and becomes the first child of the root.
                XmlElement cmbId = doc.CreateElement("CmbId");
                cmbId.InnerText = "0";

                cmb.AppendChild(cmbId);

                XmlElement enable = doc.CreateElement(XML_ENABLE);
                enable.InnerText = "FALSE";
                // InsertAfter against the current LastChild appends, so the root children end up
                // in the order CmbId, Enabled, LogLimit, BridgedTalkPaths, then the licensing and
                // Systems containers added below.
                cmb.InsertAfter(enable, cmb.LastChild);

                XmlElement loglimit = doc.CreateElement(XML_LOGLIMIT);
                loglimit.InnerText = "100";
                cmb.InsertAfter(loglimit, cmb.LastChild);

                XmlElement tps = doc.CreateElement(XML_TPS);
                tps.InnerText = "100";
                cmb.InsertAfter(tps, cmb.LastChild);

                // The licensing container mixes two storage styles. Online mode, proxy required
                // and auth type keep their value in a value attribute; the others use element
                // text, and the proxy URL, port, user and password start empty.
                XmlElement licPram = doc.CreateElement(XML_LICENSE_PRAM);

                XmlElement serverMode = doc.CreateElement(XML_ONLINE_MODE);
                XmlAttribute servOn = doc.CreateAttribute("value");
                servOn.Value = "FALSE";
                serverMode.Attributes.Append(servOn);
                licPram.AppendChild(serverMode);

                XmlElement fnoUser = doc.CreateElement(XML_FNO_USER);
                // The FNO username and password start with fixed text.
                fnoUser.InnerText = "FNO_USERNAME_PLACEHOLDER";
                licPram.InsertAfter(fnoUser, licPram.LastChild);

                XmlElement fnoPass = doc.CreateElement(XML_FNO_PASS);
                fnoPass.InnerText = "FNO_PASSWORD_PLACEHOLDER";
                licPram.InsertAfter(fnoPass, licPram.LastChild);

                XmlElement proxyReq = doc.CreateElement(XML_PROXY_REQUIRED);
                XmlAttribute prm = doc.CreateAttribute("value");
                prm.Value= "FALSE";
                proxyReq.Attributes.Append(prm);
                licPram.InsertAfter(proxyReq, licPram.LastChild);

                XmlElement authType = doc.CreateElement(XML_AUTH_TYPE);
                XmlAttribute authVal = doc.CreateAttribute("value");
                authVal.Value = XML_AUTH_TYPE_NONE;
                authType.Attributes.Append(authVal);
                licPram.InsertAfter(authType, licPram.LastChild);

                XmlElement proxyUrl = doc.CreateElement(XML_PROXY_URL);
                licPram.InsertAfter(proxyUrl, licPram.LastChild);

                XmlElement proxyPort = doc.CreateElement(XML_PROXY_PORT);
                licPram.InsertAfter(proxyPort, licPram.LastChild);

                XmlElement proxyUser = doc.CreateElement(XML_PROXY_USER);
                licPram.InsertAfter(proxyUser, licPram.LastChild);

                XmlElement proxyPass = doc.CreateElement(XML_PROXY_PW);
                licPram.InsertAfter(proxyPass, licPram.LastChild);

                cmb.InsertAfter(licPram, cmb.LastChild);

                // Systems holds two System entries told apart by their Type attribute: VRC with
                // Key 0 and the flag TRUE, and XRT with Key 1 and the flag FALSE. Their default
                // IPs and ports are the same values AddConfigXml uses as fallbacks for the
                // systems.
                XmlElement systems = doc.CreateElement(XML_SYSTEMS);
                XmlElement vrc = doc.CreateElement(XML_STSTEM);
                XmlAttribute vrcType = doc.CreateAttribute("Type");
                vrcType.Value = "VRC";
                vrc.Attributes.Append(vrcType);

                XmlElement vrcKey = doc.CreateElement(XML_KEY);
                vrcKey.InnerText = "0";
                vrc.AppendChild(vrcKey);

                XmlElement vrcSystem = doc.CreateElement(XML_VRC);
                vrcSystem.InnerText = "TRUE";
                vrc.InsertAfter(vrcSystem, vrc.LastChild);

                XmlElement vrcIp = doc.CreateElement(XML_IP);
                vrcIp.InnerText = "192.168.1.15";
                vrc.InsertAfter(vrcIp, vrc.LastChild);

                XmlElement vrcControl = doc.CreateElement(XML_CONTROL);
                vrcControl.InnerText = "56000";
                vrc.InsertAfter(vrcControl, vrc.LastChild);

                XmlElement vrcAudioRec = doc.CreateElement(XML_AUDIO_RECEIVE);
                vrcAudioRec.InnerText = "56001";
                vrc.InsertAfter(vrcAudioRec, vrc.LastChild);

                XmlElement vrcAudioSend = doc.CreateElement(XML_AUDIO_SEND);
                vrcAudioSend.InnerText = "56000";
                vrc.InsertAfter(vrcAudioSend, vrc.LastChild);

                XmlElement vrcUser = doc.CreateElement(XML_USER);
                vrcUser.InnerText = "admin";
                vrc.InsertAfter(vrcUser, vrc.LastChild);

                XmlElement vrcPW = doc.CreateElement(XML_PW);
                vrcPW.InnerText = "admin";
                vrc.InsertAfter(vrcPW, vrc.LastChild);

                XmlElement underRun = doc.CreateElement(XML_UNDERRUN);
                underRun.InnerText = "FALSE";
                vrc.InsertAfter(underRun, vrc.LastChild);

                // The client id and key elements are written empty for the VRC System.
                XmlElement clientid = doc.CreateElement(XML_CLIENT_ID);
                XmlElement clientKey1 = doc.CreateElement(XML_CLIENT_KEY1);
                XmlElement clientKey2 = doc.CreateElement(XML_CLIENT_KEY2);
                XmlElement clientKey3 = doc.CreateElement(XML_CLIENT_KEY3);
                XmlElement clientKey4 = doc.CreateElement(XML_CLIENT_KEY4);

                vrc.InsertAfter(clientid, vrc.LastChild);
                vrc.InsertAfter(clientKey1, vrc.LastChild);
                vrc.InsertAfter(clientKey2, vrc.LastChild);
                vrc.InsertAfter(clientKey3, vrc.LastChild);
                vrc.InsertAfter(clientKey4, vrc.LastChild);

                systems.AppendChild(vrc);

                XmlElement xrt = doc.CreateElement(XML_STSTEM);
                XmlAttribute xrtType = doc.CreateAttribute("Type");
                xrtType.Value = "XRT";
                xrt.Attributes.Append(xrtType);

                XmlElement xrtKey = doc.CreateElement(XML_KEY);
                xrtKey.InnerText = "1";
                xrt.AppendChild(xrtKey);

                XmlElement xrtSystem = doc.CreateElement(XML_VRC);
                xrtSystem.InnerText = "FALSE";
                xrt.InsertAfter(xrtSystem, xrt.LastChild);

                XmlElement xrtIp = doc.CreateElement(XML_IP);
                xrtIp.InnerText = "192.168.1.10";
                xrt.InsertAfter(xrtIp, xrt.LastChild);

                XmlElement xrtControl = doc.CreateElement(XML_CONTROL);
                xrtControl.InnerText = "10001";
                xrt.InsertAfter(xrtControl, xrt.LastChild);

                XmlElement xrtAudioRec = doc.CreateElement(XML_AUDIO_RECEIVE);
                xrtAudioRec.InnerText = "56002";
                xrt.InsertAfter(xrtAudioRec, xrt.LastChild);

                XmlElement xrtAudioSend = doc.CreateElement(XML_AUDIO_SEND);
                xrtAudioSend.InnerText = "7700";
                xrt.InsertAfter(xrtAudioSend, xrt.LastChild);

                XmlElement xrtUser = doc.CreateElement(XML_USER);
                xrtUser.InnerText = "admin";
                xrt.InsertAfter(xrtUser, xrt.LastChild);

                XmlElement xrtPW = doc.CreateElement(XML_PW);
                xrtPW.InnerText = "admin";
                xrt.InsertAfter(xrtPW, xrt.LastChild);

                XmlElement xrtunderRun = doc.CreateElement(XML_UNDERRUN);
                xrtunderRun.InnerText = "FALSE";
                xrt.InsertAfter(xrtunderRun, xrt.LastChild);

                // For the XRT System the client id and keys start with fixed text, unlike the
                // empty VRC ones.
                XmlElement xrtclientid = doc.CreateElement(XML_CLIENT_ID);
                xrtclientid.InnerText = "CLIENT_ID_PLACEHOLDER";
                XmlElement ckey1 = doc.CreateElement(XML_CLIENT_KEY1);
                ckey1.InnerText = "CLIENT_KEY1_PLACEHOLDER";
                XmlElement ckey2 = doc.CreateElement(XML_CLIENT_KEY2);
                ckey2.InnerText = "CLIENT_KEY2_PLACEHOLDER";
                XmlElement ckey3 = doc.CreateElement(XML_CLIENT_KEY3);
                ckey3.InnerText = "CLIENT_KEY3_PLACEHOLDER";
                XmlElement ckey4 = doc.CreateElement(XML_CLIENT_KEY4);
                ckey4.InnerText = "CLIENT_KEY4_PLACEHOLDER";

                xrt.InsertAfter(xrtclientid, xrt.LastChild);

                xrt.InsertAfter(ckey1, xrt.LastChild);
                xrt.InsertAfter(ckey2, xrt.LastChild);
                xrt.InsertAfter(ckey3, xrt.LastChild);
                xrt.InsertAfter(ckey4, xrt.LastChild);

                // XRT is inserted after VRC, so it is the second Systems child.
                systems.InsertAfter(xrt, systems.LastChild);

                cmb.InsertAfter(systems, cmb.LastChild);

                // The declaration is created with a null encoding and then set to UTF-8,
                // standalone yes. It is inserted before the root after the tree is built, so it is
                // the first node in the file. Save writes the file using the declaration's
                // encoding.
                XmlDeclaration xmlDeclaration = doc.CreateXmlDeclaration("1.0", null, null);
                xmlDeclaration.Encoding = "UTF-8";
                xmlDeclaration.Standalone = "yes";
                XmlElement root = doc.DocumentElement;
                doc.InsertBefore(xmlDeclaration, root);
                doc.Save(cmbConfigXml);
                return true;
            }
            catch (Exception)
            {
                // Any failure returns false. Some callers ignore this value and then fail when
                // they read the still-missing file.
                return false;
            }
        }

        /// <summary>
        /// Create SuMapping xml file.
        /// </summary>
        private bool CreateSuMapXml()
        {
            // Writes a mapping file containing only the declaration and an empty CmbSubcriberMaps
            // root, replacing any existing file.
            try
            {
                XmlDocument docSu = new XmlDocument();

                XmlNode suRoot = docSu.CreateElement("CmbSubcriberMaps");
                docSu.AppendChild(suRoot);

                XmlDeclaration xmlDeclaration = docSu.CreateXmlDeclaration("1.0", null, null);
                xmlDeclaration.Encoding = "UTF-8";
                xmlDeclaration.Standalone = "yes";
                XmlElement root = docSu.DocumentElement;
                docSu.InsertBefore(xmlDeclaration, root);
                docSu.Save(cmbSuMappingXml);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Create Telegroup Mapping xml file.
        /// </summary>
        private bool CreateTgMapXml()
        {
            // Same as CreateSuMapXml but with a CmbGroupMaps root at the group mapping path.
            try
            {
                XmlDocument docSu = new XmlDocument();

                XmlNode suRoot = docSu.CreateElement("CmbGroupMaps");
                docSu.AppendChild(suRoot);

                XmlDeclaration xmlDeclaration = docSu.CreateXmlDeclaration("1.0", null, null);
                xmlDeclaration.Encoding = "UTF-8";
                xmlDeclaration.Standalone = "yes";
                XmlElement root = docSu.DocumentElement;
                docSu.InsertBefore(xmlDeclaration, root);
                docSu.Save(cmbGroupMappingXml);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the subscriber map xml entries to the SU_Mapping workbook.
        /// </summary>
        public bool AddSuXml()
        {
            // Copies every Map entry of the subscriber file to the SU_Mapping workbook through
            // CmbExcel.UpdateMapXl, one call per entry, and stops at the first call that returns
            // false. There is no try here, so a read failure, or a child lacking the Enabled
            // attribute or a required XML_MAX_ID, BridgedId or Direction element, throws to the
            // caller.
            CmbExcel xlEditor = new CmbExcel(@"C:\ProgramData\CMB\Config\SU_Mapping.xlsx");

            XmlDocument suXml = new XmlDocument();

            if (!File.Exists(cmbSuMappingXml))
            {
                // The result of the create call is not checked. If creation fails, ReadAllText
                // below throws.
                CreateSuMapXml();
            }

            suXml.LoadXml(File.ReadAllText(cmbSuMappingXml));

            XmlElement root = suXml.DocumentElement;
            XmlNodeList nodelist = root.ChildNodes;

            foreach (XmlNode node in nodelist)
            {
                string enabled = string.Empty;
                // The indexer yields null when the attribute is missing, so the Value access
                // throws before the null test can apply.
                if (node.Attributes[XML_ENABLE].Value != null) { enabled = node.Attributes[XML_ENABLE].Value.ToString(); }

                string maxid = string.Empty;
                if (node.SelectSingleNode(XML_MAX_ID).InnerText != null) { maxid = node.SelectSingleNode(XML_MAX_ID).InnerText.ToString(); }

                string brgId = string.Empty;
                if (node.SelectSingleNode(XML_BRG_ID).InnerText != null) { brgId = node.SelectSingleNode(XML_BRG_ID).InnerText.ToString(); }

                string direction = string.Empty;
                // Reverses the codes UpdateSuMap writes: 0 becomes the home-to-remote label and 1
                // the reverse label. Any other code, such as 2, or an empty element gives an empty
                // direction.
                if (node.SelectSingleNode(XML_DIR).InnerText != null)
                {
                    if (node.SelectSingleNode(XML_DIR).InnerText == HomeToRemote) { direction = "CapMax to Remote"; }
                    else if (node.SelectSingleNode(XML_DIR).InnerText == RemoteToHome) { direction = "Remote to CapMax"; }
                }

                string maxalias = string.Empty;
                string brgAlias = string.Empty;
                string comment = string.Empty;
                // Optional elements are checked for presence before reading, so an absent alias or
                // comment becomes an empty string.
                if (node.SelectSingleNode(XML_MAX_ALIAS) != null) { maxalias = node.SelectSingleNode(XML_MAX_ALIAS).InnerText.ToString(); }
                if (node.SelectSingleNode(XML_BRG_ALIAS) != null) { brgAlias = node.SelectSingleNode(XML_BRG_ALIAS).InnerText.ToString(); }
                if (node.SelectSingleNode(XML_COMMENT) != null) { comment = node.SelectSingleNode(XML_COMMENT).InnerText.ToString(); }


                // Arguments follow the element order in the Map: XML_MAX_ID, its alias, direction,
                // then the bridged id, its alias and the comment.
                if (!xlEditor.UpdateMapXl(enabled, maxid, maxalias, direction, brgId, brgAlias, comment))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the group map xml entries to the TG_Mapping workbook.
        /// </summary>
        public bool AddTgXml()
        {
            // Copies every group Map entry to the TG_Mapping workbook, stopping at the first
            // UpdateMapXl failure. Exceptions propagate to the caller as in AddSuXml.
            CmbExcel xlEditor = new CmbExcel(@"C:\ProgramData\CMB\Config\TG_Mapping.xlsx");

            XmlDocument xmlSu = new XmlDocument();

            if (!File.Exists(cmbGroupMappingXml))
            {
                CreateTgMapXml();
            }

            xmlSu.LoadXml(File.ReadAllText(cmbGroupMappingXml));

            XmlElement root = xmlSu.DocumentElement;
            XmlNodeList nodelist = root.ChildNodes;

            foreach (XmlNode node in nodelist)
            {
                // Skips children that are not elements, whose Attributes is null, such as
                // comments, and also skips elements with no children.
                if (node.Attributes != null && node.ChildNodes.Count > 0)
                {
                    string enabled = string.Empty;
                    if (node.Attributes[XML_ENABLE].Value != null) { enabled = node.Attributes[XML_ENABLE].Value.ToString(); }

                    string maxid = string.Empty;
                    if (node.SelectSingleNode(XML_MAX_ID).InnerText != null) { maxid = node.SelectSingleNode(XML_MAX_ID).InnerText.ToString(); }

                    string brgId = string.Empty;
                    if (node.SelectSingleNode(XML_BRG_ID).InnerText != null) { brgId = node.SelectSingleNode(XML_BRG_ID).InnerText.ToString(); }

                    // Group entries always go to the workbook with the label Bidirectional,
                    // whatever their Direction element holds.
                    string direction = "Bidirectional";

                    string maxalias = string.Empty;
                    string brgAlias = string.Empty;
                    string comment = string.Empty;
                    if (node.SelectSingleNode(XML_MAX_ALIAS) != null) { maxalias = node.SelectSingleNode(XML_MAX_ALIAS).InnerText.ToString(); }
                    if (node.SelectSingleNode(XML_BRG_ALIAS) != null) { brgAlias = node.SelectSingleNode(XML_BRG_ALIAS).InnerText.ToString(); }
                    if (node.SelectSingleNode(XML_COMMENT) != null) { comment = node.SelectSingleNode(XML_COMMENT).InnerText.ToString(); }

                    if(!xlEditor.UpdateMapXl(enabled, maxid, maxalias, direction, brgId, brgAlias, comment))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Updates the ConfigurationTool.xml with the contects of cmb_config xml.
        /// </summary>
        /// <returns>True if succeeded.</returns>
        public bool AddConfigXml()
        {
            // Gathers settings from three files, the main config, the system set config and the
            // wireline file, and passes them in a single call to CmbExcel.UpdateConfigXl. Each
            // missing file is created with defaults first. Each value keeps a local fallback if
            // its element or attribute is absent. Nothing here is wrapped in a try, so read or
            // parse failures throw to the caller.
            CmbExcel xlEditor = new CmbExcel(@"C:\ProgramData\CMB\Config\CMB_Config.xlsx");

            if (!File.Exists(cmbConfigXml))
            {
                CreateConfigXml();
            }

            XmlDocument cmbXml = new XmlDocument();
            cmbXml.LoadXml(File.ReadAllText(cmbConfigXml));

            // Fallbacks used only when an element is absent. LogLimit 1000 and BridgedTalkPaths 50
            // differ from the 100 and 100 that CreateConfigXml writes, so a freshly created file
            // reports 100 and 100.
            string enabled = "FALSE";
            string loglimit = "1000";
            string btps = "50";
            string licOnline = "FALSE";
            string proxReq = "False";
            string auth = XML_AUTH_TYPE_NONE;
            string proxURL = string.Empty;
            string proxPort = string.Empty;
            string proxUser = string.Empty;
            string proxPW = string.Empty;

            /* SystemSet Global Params */
            string sysName = "CapMax";
            // System set fallbacks match the values CreateSysConfig writes. serverId is read from
            // the wireline file instead.
            string networkId = "1";
            string callType = "OACSU";
            string serverId = "1";

            string queueCall = "FALSE";

            string tcIp = "192.168.1.1";
            string tcPort = "50000";

            // The backups start empty because a created system set file has no backup entry.
            string backupIp = "";
            string backupPort = "";

            /* System Settup */
            string vrcIp = "192.168.1.15";
            // System fallbacks match the values CreateConfigXml writes for VRC and XRT. Only XRT
            // has a user and password here, since only XRT ones are read below.
            string vrcControl = "56000";
            string vrcAudio = "56000";

            string xrtIp = "192.168.1.10";
            string xrtControl = "10001";
            string xrtAudio = "7700";
            string xrtUser = "admin";
            string xrtPW = "admin";

            // Read from the wireline site_id further down, not from the system set file.
            string vrcSite = "1";

            XmlNode nodeRef;
            XmlNodeList nodelist;

            // Text-valued settings are read from InnerText when the element exists. InnerText of
            // an existing node is never null, so absence of the element is the only case that
            // keeps the fallback.
            nodeRef = cmbXml.SelectSingleNode("/Cmb/" + XML_ENABLE);
            if (nodeRef != null && nodeRef.InnerText != null) { enabled = nodeRef.InnerText.ToString(); }

            nodeRef = cmbXml.SelectSingleNode("/Cmb/" + XML_LOGLIMIT);
            if (nodeRef != null && nodeRef.InnerText != null) { loglimit = nodeRef.InnerText.ToString(); }

            nodeRef = cmbXml.SelectSingleNode("/Cmb/" + XML_TPS);
            if (nodeRef != null && nodeRef.InnerText != null) { btps = nodeRef.InnerText.ToString(); }

            // Attribute-valued settings guard against a missing element, an Attributes collection
            // that is null for non-elements, and a missing value attribute, in that order.
            nodeRef = cmbXml.SelectSingleNode("/Cmb/" + XML_LICENSE_PRAM + "/" + XML_ONLINE_MODE);
            if (nodeRef != null && nodeRef.Attributes != null)
            {
                if(nodeRef.Attributes["value"] != null)
                {
                    licOnline = nodeRef.Attributes["value"].Value.ToString();
                }
            }

            nodeRef = cmbXml.SelectSingleNode("/Cmb/" + XML_LICENSE_PRAM + "/" + XML_PROXY_REQUIRED);
            if (nodeRef != null && nodeRef.Attributes != null)
            {
                if (nodeRef.Attributes["value"] != null)
                {
                    proxReq = nodeRef.Attributes["value"].Value.ToString();
                }
            }

            nodeRef = cmbXml.SelectSingleNode("/Cmb/" + XML_LICENSE_PRAM + "/" + XML_AUTH_TYPE);
            if (nodeRef != null && nodeRef.Attributes != null)
            {
                if (nodeRef.Attributes["value"] != null)
                {
                    auth = nodeRef.Attributes["value"].Value.ToString();
                }
            }

            nodeRef = cmbXml.SelectSingleNode("/Cmb/" + XML_LICENSE_PRAM + "/" + XML_PROXY_URL);
            if (nodeRef != null && nodeRef.InnerText != null) { proxURL = nodeRef.InnerText.ToString(); }

            nodeRef = cmbXml.SelectSingleNode("/Cmb/" + XML_LICENSE_PRAM + "/" + XML_PROXY_PORT);
            if (nodeRef != null && nodeRef.InnerText != null) { proxPort = nodeRef.InnerText.ToString(); }

            nodeRef = cmbXml.SelectSingleNode("/Cmb/" + XML_LICENSE_PRAM + "/" + XML_PROXY_USER);
            if (nodeRef != null && nodeRef.InnerText != null) { proxUser = nodeRef.InnerText.ToString(); }

            nodeRef = cmbXml.SelectSingleNode("/Cmb/" + XML_LICENSE_PRAM + "/" + XML_PROXY_PW);
            if (nodeRef != null && nodeRef.InnerText != null) { proxPW = nodeRef.InnerText.ToString(); }

            // The Systems element must exist, or this dereference throws. Children are matched by
            // their Type attribute, upper-cased so vrc or Vrc also match. If several Systems share
            // a Type, the last one wins because each match overwrites the locals.
            nodelist = cmbXml.SelectSingleNode("/Cmb/" + XML_SYSTEMS).ChildNodes;

            foreach (XmlNode node in nodelist)
            {
                // Non-element children such as comments have null Attributes and are skipped. An
                // element without a Type attribute makes the indexer return null, and the Value
                // access throws.
                if (node.Attributes != null)
                {
                    if (node.Attributes["Type"].Value.ToUpperInvariant().Equals("VRC"))
                    {
                        nodeRef = node.SelectSingleNode(XML_IP);
                        if (nodeRef != null && nodeRef.InnerText != null) { vrcIp = nodeRef.InnerText.ToString(); }

                        nodeRef = node.SelectSingleNode(XML_CONTROL);
                        if (nodeRef != null && nodeRef.InnerText != null) { vrcControl = nodeRef.InnerText.ToString(); }

                        // The audio value comes from AudioSendPort. AudioReceivePort is not read
                        // for either system.
                        nodeRef = node.SelectSingleNode(XML_AUDIO_SEND);
                        if (nodeRef != null && nodeRef.InnerText != null) { vrcAudio = nodeRef.InnerText.ToString(); }
                    }

                    if (node.Attributes["Type"].Value.ToUpperInvariant().Equals("XRT"))
                    {
                        nodeRef = node.SelectSingleNode(XML_IP);
                        if (nodeRef != null && nodeRef.InnerText != null) { xrtIp = nodeRef.InnerText.ToString(); }

                        nodeRef = node.SelectSingleNode(XML_CONTROL);
                        if (nodeRef != null && nodeRef.InnerText != null) { xrtControl = nodeRef.InnerText.ToString(); }

                        nodeRef = node.SelectSingleNode(XML_AUDIO_SEND);
                        if (nodeRef != null && nodeRef.InnerText != null) { xrtAudio = nodeRef.InnerText.ToString(); }

                        nodeRef = node.SelectSingleNode(XML_USER);
                        if (nodeRef != null && nodeRef.InnerText != null) { xrtUser = nodeRef.InnerText.ToString(); }

                        nodeRef = node.SelectSingleNode(XML_PW);
                        if (nodeRef != null && nodeRef.InnerText != null) { xrtPW = nodeRef.InnerText.ToString(); }
                    }


                }
            }

            // As above, a missing system set file is created with defaults and its return value is
            // not checked.
            if (!File.Exists(cmbSystemSetConfig))
            {
                CreateSysConfig();
            }
            
            XmlDocument sysCon = new XmlDocument();
            sysCon.LoadXml(File.ReadAllText(cmbSystemSetConfig));

            nodeRef = sysCon.SelectSingleNode("/cmb_system_set_config/general_params/system_name");
            if (nodeRef != null && nodeRef.Attributes != null)
            {
                if (nodeRef.Attributes["value"] != null)
                {
                    sysName = nodeRef.Attributes["value"].Value.ToString();
                }
            }

            nodeRef = sysCon.SelectSingleNode("/cmb_system_set_config/general_params/network_id");
            if (nodeRef != null && nodeRef.Attributes != null)
            {
                if (nodeRef.Attributes["value"] != null)
                {
                    networkId = nodeRef.Attributes["value"].Value.ToString();
                }
            }

            nodeRef = sysCon.SelectSingleNode("/cmb_system_set_config/general_params/individual_voice_call_type");
            if (nodeRef != null && nodeRef.Attributes != null)
            {
                if (nodeRef.Attributes["value"] != null)
                {
                    callType = nodeRef.Attributes["value"].Value.ToString();
                }
            }

            nodeRef = sysCon.SelectSingleNode("/cmb_system_set_config/general_params/call_queue_enable");
            if (nodeRef != null && nodeRef.Attributes != null)
            {
                if (nodeRef.Attributes["value"] != null)
                {
                    queueCall = nodeRef.Attributes["value"].Value.ToString();
                }
            }

            // The main trunking controller gives both ip and port from one element, and each
            // attribute falls back on its own.
            nodeRef = sysCon.SelectSingleNode("/cmb_system_set_config/general_params/trunking_controller_ip_port_cfg");
            if (nodeRef != null && nodeRef.Attributes != null)
            {
                if (nodeRef.Attributes["ip"] != null)
                {
                    tcIp = nodeRef.Attributes["ip"].Value.ToString();
                }
                if (nodeRef.Attributes["port"] != null)
                {
                    tcPort = nodeRef.Attributes["port"].Value.ToString();
                }
            }

            nodeRef = sysCon.SelectSingleNode("/cmb_system_set_config/general_params/backup_trunking_controllers/trunking_controller_ip_port_cfg");
            if (nodeRef != null && nodeRef.Attributes != null)
            {
                if (nodeRef.Attributes["ip"] != null)
                {
                    backupIp = nodeRef.Attributes["ip"].Value.ToString();
                }
                if (nodeRef.Attributes["port"] != null)
                {
                    backupPort = nodeRef.Attributes["port"].Value.ToString();
                }
            }

            // The wireline file supplies the server id and the site id, and is created with
            // defaults if missing.
            if (!File.Exists(wirelineGatewayDefault))
            {
                CreateWirelineConfig();
            }

            XmlDocument wirelineC = new XmlDocument();
            wirelineC.LoadXml(File.ReadAllText(wirelineGatewayDefault));

            nodeRef = wirelineC.SelectSingleNode("/gw_user_config/mnis_server_id");
            if (nodeRef != null && nodeRef.Attributes != null)
            {
                if (nodeRef.Attributes["value"] != null)
                {
                    serverId = nodeRef.Attributes["value"].Value.ToString();
                }
            }

            nodeRef = wirelineC.SelectSingleNode("/gw_user_config/le_parameters_emerald/le/site_id");
            if (nodeRef != null && nodeRef.Attributes != null)
            {
                if (nodeRef.Attributes["value"] != null)
                {
                    vrcSite = nodeRef.Attributes["value"].Value.ToString();
                }
            }

            // All 28 values are strings passed by position, so their order must match the
            // UpdateConfigXl parameter list exactly. A swap would compile and silently put values
            // in the wrong cells.
            if (!xlEditor.UpdateConfigXl(enabled, loglimit, btps, licOnline, proxReq, auth, proxURL, proxPort, proxUser, proxPW, vrcIp, vrcControl, vrcAudio,
                xrtIp, xrtControl, xrtAudio, xrtUser, xrtPW, sysName, networkId, serverId, callType, vrcSite, queueCall, tcIp, tcPort, backupIp, backupPort))
            {
                return false;
            }
            else return true;
        }

        /// <summary>
        /// Create SystemConfig xml file.
        /// </summary>
        private bool CreateSysConfig()
        {
            // Writes a default system set file, replacing any existing one. Under general_params
            // it holds name, network id, call type, queue flag, one trunking controller with ip
            // and port attributes, and an empty backup container.
            try
            {
                XmlDocument sysDoc = new XmlDocument();

                XmlNode root = sysDoc.CreateElement("cmb_system_set_config");
                sysDoc.AppendChild(root);

                XmlNode gp = sysDoc.CreateElement("general_params");

                XmlNode systemName = sysDoc.CreateElement(XML_SYSTEM_NAME);
                XmlAttribute sysA = sysDoc.CreateAttribute("value");
                sysA.Value = "CapMax";
                systemName.Attributes.Append(sysA);
                gp.AppendChild(systemName);

                XmlNode net = sysDoc.CreateElement(XML_CAPMAX_ID);
                XmlAttribute netA = sysDoc.CreateAttribute("value");
                netA.Value = "1";
                net.Attributes.Append(netA);
                gp.InsertAfter(net, gp.LastChild);

                XmlNode call = sysDoc.CreateElement(XML_VOICE_CALL_TYPE);
                XmlAttribute callA = sysDoc.CreateAttribute("value");
                callA.Value = "OACSU";
                call.Attributes.Append(callA);
                gp.InsertAfter(call, gp.LastChild);

                XmlNode queue = sysDoc.CreateElement(XML_QUEUE_CALL);
                XmlAttribute queueA = sysDoc.CreateAttribute("value");
                queueA.Value = "FALSE";
                queue.Attributes.Append(queueA);
                gp.InsertAfter(queue, gp.LastChild);

                // The primary controller holds ip and port as attributes of one element, the
                // layout the IP and UDP port tags in UpdateSystemSetConfig edit.
                XmlNode tc = sysDoc.CreateElement(XML_TC_IP_PORT);
                XmlAttribute tcA = sysDoc.CreateAttribute("ip");
                tcA.Value = "192.168.1.1";
                tc.Attributes.Append(tcA);
                XmlAttribute tcP = sysDoc.CreateAttribute("port");
                tcP.Value = "50000";
                tc.Attributes.Append(tcP);
                gp.InsertAfter(tc, gp.LastChild);

                // The backup container starts empty. The backup IP tag appends entries into it,
                // and the backup port tag needs at least one entry to be present.
                XmlNode tc2 = sysDoc.CreateElement(XML_TC_BACKUPS);
                gp.InsertAfter(tc2, gp.LastChild);

                root.AppendChild(gp);

                XmlDeclaration xmlDeclaration = sysDoc.CreateXmlDeclaration("1.0", null, null);
                xmlDeclaration.Encoding = "UTF-8";
                xmlDeclaration.Standalone = "yes";
                XmlElement sysRoot = sysDoc.DocumentElement;
                sysDoc.InsertBefore(xmlDeclaration, sysRoot);
                sysDoc.Save(cmbSystemSetConfig);
                return true;
            }
            catch (Exception)
            {
                // Any failure returns false. UpdateSystemSetConfig then returns false, while
                // AddConfigXml goes on and fails at reading the file.
                return false;
            }

        }

        /// <summary>
        /// Create the wireline config file.
        /// </summary>
        public bool CreateWirelineConfig()
        {
            // Public, unlike the other Create methods. It first makes sure the target directory
            // exists through WindowCommander.CreateFolder, then writes a gateway file with default
            // server id and site id, replacing any existing file.
            try
            {
                if (!Directory.Exists(@"C:\ProgramData\Pritatro\Wireline Gateway"))
                {
                    WindowCommander.CreateFolder(@"C:\ProgramData\Pritatro\Wireline Gateway");
                }

                XmlDocument doc = new XmlDocument();

                XmlNode root = doc.CreateElement("gw_user_config");
                doc.AppendChild(root);

                // Server id starts at 1 in a value attribute, matching the fallback in
                // AddConfigXml.
                XmlNode net = doc.CreateElement(XML_SERVER_ID);
                XmlAttribute netA = doc.CreateAttribute("value");
                netA.Value = "1";
                net.Attributes.Append(netA);
                root.AppendChild(net);

                // The site id is nested as le_parameters_emerald, then le, then site_id with value
                // 1. This is the path UpdateSystemSetConfig and AddConfigXml address.
                XmlNode le = doc.CreateElement("le_parameters_emerald");
                XmlNode le2 = doc.CreateElement("le");
                XmlNode site =doc.CreateElement(XML_VRC_SITE_ID);
                XmlAttribute siteA = doc.CreateAttribute("value");
                siteA.Value = "1";
                site.Attributes.Append(siteA);
                le2.AppendChild(site);
                le.AppendChild(le2);
                root.AppendChild(le);

                XmlDeclaration xmlDeclaration = doc.CreateXmlDeclaration("1.0", null, null);
                xmlDeclaration.Encoding = "UTF-8";
                xmlDeclaration.Standalone = "yes";
                XmlElement docRoot = doc.DocumentElement;
                doc.InsertBefore(xmlDeclaration, docRoot);
                doc.Save(wirelineGatewayDefault);
                return true;
            }
            catch (Exception)
            {
                // Any failure, including one while creating the directory, returns false, and
                // UpdateSystemSetConfig then reports false for the gateway tags.
                return false;
            }

        }
    }
}
