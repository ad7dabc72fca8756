using BottomScanCalibrator;
using System.Windows.Forms;
using static BottomScanCalibrator.PLCMemoryMap;
using BottomScanCalibrator.Parameters;
using BottomScanCalibrator.Utilities;

namespace BottomScanSetupTool
{
    public partial class ApplicationParametersDialog : Form
    {
        /// <summary>
        /// ErrorProvider.GetError returns an empty string when no error is set, never null.
        /// </summary>
        bool HasError(Control c) => errorProvider.GetError(c) != "";
    }
}
