/*
 * Builds the main window: a link-mode list and one button per job, each of which returns a message
 * to show, or null when the user cancelled. The workbook created or opened last is kept in
 * cmbExcel, and Apply Workbook reads it. The static masterConfigs is shared. The list keeps its
 * LinkMode up to date, and Apply refills the rest from the workbook. Apply checks every
 * configuration value and every SU row before it writes anything, so a bad workbook leaves the XML
 * files untouched. Writing stops at the first save that fails. The export and import jobs move the
 * SU and TG maps between the XML files and their fixed workbooks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace CmbConfigurationTool
{
    /// <summary>
    /// The main window: the link mode that workbooks are made and applied for, and a button a job,
    /// each showing its outcome.
    /// </summary>
    partial class CMB_Config : Form
    {
        /// <summary>
        /// The values of the workbook being applied, as CmbExcel.GetWorkBookData reads them.
        /// </summary>
        public static MasterConfigs masterConfigs = new MasterConfigs();

        /// <summary>
        /// The workbook created or opened last, which Apply Workbook reads.
        /// </summary>
        private CmbExcel cmbExcel;

        public CMB_Config()
        {
            Text = "CMB Configuration Tool";
            AutoSize = true;
            // With AutoSize and GrowAndShrink, the window takes the size of the panel, so adding a
            // button needs no size change here.
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            // TopDown stacks the list and the buttons in one column, in the order they are added.
            FlowLayoutPanel panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10) };

            ComboBox linkMode = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220 };
            linkMode.Items.AddRange(new object[] { "Mode II", "Mode III" });
            // The handler is attached before SelectedIndex is set, so setting index 0 raises it
            // and LinkMode starts as "Mode II". In the other order, LinkMode would keep its
            // earlier value until the user picked a mode.
            linkMode.SelectedIndexChanged += (sender, e) => masterConfigs.LinkMode = (string)linkMode.SelectedItem;
            linkMode.SelectedIndex = 0;
            panel.Controls.Add(linkMode);

            AddJob(panel, "New Config Workbook", NewWorkbook);
            AddJob(panel, "Open Config Workbook...", OpenWorkbook);
            // The lambda reads cmbExcel when clicked, not when built, so it sees the workbook
            // opened later. Before any workbook exists it passes null, and Apply answers with its
            // own message.
            AddJob(panel, "Apply Workbook", () => Apply(cmbExcel));
            AddJob(panel, "Export Config", () => new CmbXml().AddConfigXml()
                ? @"Configuration exported to C:\ProgramData\CMB\Config\CMB_Config.xlsx."
                : "The configuration export failed.");
            // Each click binds a new CmbXml's AddSuXml, so ExportMap deletes the old workbook
            // before the export runs.
            AddJob(panel, "Export SU Map", () => ExportMap(CmbExcel.SU_MAP_XL, new CmbXml().AddSuXml));
            AddJob(panel, "Export TG Map", () => ExportMap(CmbExcel.TG_MAP_XL, new CmbXml().AddTgXml));
            AddJob(panel, "Import SU Map", () => new CmbExcel(CmbExcel.SU_MAP_XL).SaveSuMappingConfig()
                ? "SU map imported from " + CmbExcel.SU_MAP_XL + "."
                : "The SU map import failed.");
            // TG import is validated before anything is saved; see ImportTgMap.
            AddJob(panel, "Import TG Map", ImportTgMap);

            Controls.Add(panel);
        }

        /// <summary>
        /// Adds a button that runs the job and shows what it returns; a job that returns null was
        /// cancelled.
        /// </summary>
        private static void AddJob(Control panel, string name, Func<string> job)
        {
            Button button = new Button { Text = name, Width = 220 };
            button.Click += (sender, e) =>
            {
                string outcome;
                try
                {
                    outcome = job();
                }
                catch (Exception ex)
                {
                    // Any exception from a job becomes a message titled with the job's name, so
                    // none leaves the click handler.
                    outcome = name + " failed: " + ex.Message;
                }
                // A null outcome, as from a cancelled file dialog, shows nothing.
                if (outcome != null)
                {
                    MessageBox.Show(outcome, name);
                }
            };
            panel.Controls.Add(button);
        }

        private string NewWorkbook()
        {
            CmbExcel excel = new CmbExcel();
            excel.CreateAndOpenBlankWorkSheet();
            // cmbExcel is replaced only after the workbook was created. If creation throws, the
            // earlier workbook stays the one that Apply uses.
            cmbExcel = excel;
            return "A new " + masterConfigs.LinkMode + " configuration workbook is open.";
        }

        private string OpenWorkbook()
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Excel workbooks (*.xlsx)|*.xlsx" })
            {
                // Cancelling returns null, so AddJob shows no message.
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return null;
                }
                CmbExcel excel = new CmbExcel();
                excel.OpenSelectedExcelFile(dialog.FileName);
                // As in NewWorkbook, the new workbook replaces the old one only once it has
                // opened.
                cmbExcel = excel;
                return excel.NameOfExcelDocument + " is open.";
            }
        }

        /// <summary>
        /// Exports a map into a new workbook, so that the workbook holds just what the XML does.
        /// </summary>
        private static string ExportMap(string workbook, Func<bool> export)
        {
            if (File.Exists(workbook))
            {
                // Deleting first makes the export write a fresh workbook rather than add to an old
                // one.
                File.Delete(workbook);
            }
            return export() ? "Map exported to " + workbook + "." : "The map export failed.";
        }

        private static string ImportTgMap()
        {
            CmbExcel excel = new CmbExcel(CmbExcel.TG_MAP_XL);
            // False when the file is missing, cannot be opened, or has a row that
            // ValidateTgMapping rejects. SaveTgMappingConfig runs only after every row has passed.
            if (!excel.ConfirmTgMappingConfig())
            {
                return CmbExcel.TG_MAP_XL + " is missing or has an invalid row: nothing was imported.";
            }
            return excel.SaveTgMappingConfig()
                ? "TG map imported from " + CmbExcel.TG_MAP_XL + "."
                : "The TG map import failed.";
        }

        /// <summary>
        /// Reads the workbook, validates its configuration values and SU mappings, and only when
        /// all of them pass writes them to the XML files. Returns the outcome to show.
        /// </summary>
        internal static string Apply(CmbExcel excel)
        {
            if (excel == null)
            {
                return "Create or open a configuration workbook first.";
            }

            // GetWorkBookData adds to the SU lists, so each Apply starts with empty ones.
            masterConfigs = new MasterConfigs { LinkMode = masterConfigs.LinkMode };
            excel.GetWorkBookData();
            // m refers to the object that GetWorkBookData just filled, not to the one replaced
            // above.
            MasterConfigs m = masterConfigs;

            // System-set values are written with UpdateSystemSetConfig, the others with UpdateConfigEliment.
            List<(string Tag, string Value, bool SystemSet)> values = new List<(string, string, bool)>
            {
                ("System_Name", m.System_Name, true),
                ("CapMax_Network ID", m.CapMax_NetworkID, true),
                ("CMSS_Server_ID", m.CMSS_Server_ID, true),
                ("Individual_Voice_Call_Type", m.Individual_Voice_Call_Type, true),
                ("VRC_Site_ID", m.VRC_Site_ID, true),
                ("BridgedTalkPaths", m.BridgedTalkPaths, false),
            };
            // Only the chosen mode's link values are checked and written. A LinkMode that is
            // neither mode adds no link values, so only the six shared ones are saved.
            if (m.LinkMode == "Mode II")
            {
                values.Add(("VRC_IpAddress", m.VRC_IpAddress, false));
                values.Add(("VRC_TcpPort", m.VRC_TcpPort, false));
            }
            else if (m.LinkMode == "Mode III")
            {
                values.Add(("XRT_IpAddress", m.XRT_IpAddress, false));
                values.Add(("XRT_TcpPort", m.XRT_TcpPort, false));
                values.Add(("XRT_Username", m.XRT_Username, false));
                values.Add(("XRT_Password", m.XRT_Password, false));
                values.Add(("XRT_AudioSendPort", m.XRT_AudioSendPort, false));
                values.Add(("VRC_AudioSendPort", m.VRC_AudioSendPort, false));
            }

            CmbValidation validation = new CmbValidation();
            foreach (var value in values)
            {
                // The first rejected value ends Apply. For example, an XRT_TcpPort of 70000
                // returns a message that begins with "XRT_TcpPort" before any file is written.
                if (!validation.ValidateConfig(value.Tag, value.Value))
                {
                    return value.Tag + " has an invalid value, \"" + value.Value + "\": nothing was saved.";
                }
            }
            // The row count is taken from the Cpid list, and the other SU lists are indexed by the
            // same i. Index 0 is sheet row 2, because row 1 holds the headers.
            int rows = m.Processed_Su_Cpid.Count;
            for (int i = 0; i < rows; i++)
            {
                if (!validation.ValidateSuMapping(m.Processed_Su_Enabled[i], m.Processed_Su_Cpid[i], m.Processed_Su_Cpalias[i],
                    m.Processed_Su_Dir[i], m.Processed_Su_Cmid[i], m.Processed_Su_CmAlias[i], m.Processed_Su_Comments[i]))
                {
                    return "The SU mapping in row " + (i + 2) + " is invalid: nothing was saved.";
                }
            }

            CmbXml xml = new CmbXml();
            foreach (var value in values)
            {
                // The SystemSet flag picks the writer: UpdateSystemSetConfig for system-set tags,
                // UpdateConfigEliment for the others.
                if (!(value.SystemSet ? xml.UpdateSystemSetConfig(value.Tag, value.Value) : xml.UpdateConfigEliment(value.Tag, value.Value)))
                {
                    return value.Tag + " could not be saved.";
                }
            }
            // A sheet without SU rows leaves the SU map as it is.
            if (rows > 0)
            {
                // The SU map is cleared before the rows are added, so applying the same workbook
                // twice leaves one copy of each row.
                xml.ClearSuMap();
                for (int i = 0; i < rows; i++)
                {
                    if (!xml.UpdateSuMap(m.Processed_Su_Enabled[i], m.Processed_Su_Cpid[i], m.Processed_Su_Cpalias[i],
                        m.Processed_Su_Dir[i], m.Processed_Su_Cmid[i], m.Processed_Su_CmAlias[i], m.Processed_Su_Comments[i]))
                    {
                        return "The SU mapping in row " + (i + 2) + " could not be saved.";
                    }
                }
            }
            // Reached only when every value and every SU row was written.
            return "Configuration saved.";
        }
    }
}
