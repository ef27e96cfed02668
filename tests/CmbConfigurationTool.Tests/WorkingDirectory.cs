using System;
using System.IO;
using System.Xml;
using Xunit;

// The tool writes to fixed paths, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CmbConfigurationTool.Tests
{
    /// <summary>
    /// Runs each test in a fresh temporary working directory, where the tool's fixed
    /// C:\ProgramData paths are plain file names under Mono.
    /// </summary>
    public abstract class WorkingDirectory : IDisposable
    {
        internal const string ConfigXml = @"C:\ProgramData\CMB\Config\cmbconfig.xml";
        internal const string SystemSetXml = @"C:\ProgramData\CMB\Config\CmbSystemSetConfig_1.xml";
        internal const string SuMapXml = @"C:\ProgramData\CMB\Config\subscriber_mapping_config.xml";
        internal const string GroupMapXml = @"C:\ProgramData\CMB\Config\group_mapping_config.xml";
        internal const string WirelineXml = @"C:\ProgramData\Pritatro\Wireline Gateway\default.gwcfgx";

        private readonly string previous = Environment.CurrentDirectory;
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        protected WorkingDirectory()
        {
            Directory.CreateDirectory(folder);
            Environment.CurrentDirectory = folder;
            CMB_Config.masterConfigs = new MasterConfigs();
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = previous;
            Directory.Delete(folder, true);
        }

        internal static XmlDocument Load(string file)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            return doc;
        }

        /// <summary>
        /// Makes a configuration workbook for the link mode as New Config Workbook does, lets the
        /// test fill it in, and saves it under a new name, which it returns.
        /// </summary>
        internal static string SaveConfigWorkbook(string linkMode, Action<CmbExcel> fill)
        {
            CMB_Config.masterConfigs.LinkMode = linkMode;
            CmbExcel excel = new CmbExcel();
            excel.CreateAndOpenBlankWorkSheet();
            fill(excel);
            string file = Path.GetFullPath(Path.GetRandomFileName() + ".xlsx");
            excel.ExcelApp.ActiveWorkbook.SaveAs(file);
            return file;
        }

        /// <summary>
        /// Fills a row of the SU_Mappings sheet: enabled, CP-ID, CP-alias, direction, CM-ID,
        /// CM-alias, comments.
        /// </summary>
        internal static void SuRow(CmbExcel excel, int row, params string[] cells)
        {
            for (int column = 1; column <= cells.Length; column++)
            {
                excel.worksheet2.Cells[row, column] = cells[column - 1];
            }
        }
    }
}
