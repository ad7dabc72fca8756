/*
 * Adds a static helper to the main form that rounds a double to the nearest whole number.
 */
using System;
using System.Collections.Concurrent;
using System.Security.AccessControl;
using System.Security.Policy;
using System.Security.Principal;
using System.Windows.Forms;
using BottomScanCalibrator;
using Cognex.DataMan.SDK;
using Cognex.DataMan.SDK.Discovery;
using Cognex.DataMan.SDK.Utils;
using Cognex.VisionPro;
using Cognex.VisionPro.ImageFile;
using Cognex.VisionPro.Exceptions;
using DevComponents.DotNetBar;
using Newtonsoft.Json;
using static BottomScanCalibrator.BSConstants;
using Cognex.VisionPro3D;
using Cognex.VisionPro.CalibFix;

namespace BottomScanSetupTool
{
    public partial class MainForm : Form
    {
        internal static double RoundValue(double value)
        {
            // Math.Round with no mode rounds midpoints to the even neighbour, so 2.5 gives 2, 3.5
            // gives 4 and -2.5 gives -2; NaN and infinities come back unchanged.
            return Math.Round(value);
        }
    }
}
