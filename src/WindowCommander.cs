using System.IO;

namespace CmbConfigurationTool
{
    /// <summary>
    /// Commands to the file system of the machine the bridging service runs on.
    /// </summary>
    internal static class WindowCommander
    {
        /// <summary>
        /// Creates the folder, with any folders above it that are missing.
        /// </summary>
        public static void CreateFolder(string Folder)
        {
            Directory.CreateDirectory(Folder);
        }
    }
}
