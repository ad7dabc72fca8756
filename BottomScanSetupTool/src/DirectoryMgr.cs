using System;
using System.IO;

namespace BottomScanSetupTool
{
    internal static class DirectoryMgr
    {
        /// <summary>
        /// Reports go under Documents\Cognex\BottomScanSetupTool\Reports, beside the error logs.
        /// </summary>
        internal static string ReportRootDir => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Cognex", "BottomScanSetupTool", "Reports");
    }
}
