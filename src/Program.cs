using System;
using System.Windows.Forms;

namespace CmbConfigurationTool
{
    static class Program
    {
        /// <summary>
        /// Opens the main window, from which every job of the tool starts.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new CMB_Config());
        }
    }
}
