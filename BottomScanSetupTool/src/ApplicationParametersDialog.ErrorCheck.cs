/*
 * Reports whether any text box within a control's tree currently shows an error-provider message.
 */
using BottomScanCalibrator;
using System.Linq;
using System.Windows.Forms;
using BottomScanCalibrator.Parameters;

namespace BottomScanSetupTool
{
    public partial class ApplicationParametersDialog : Form
    {
        /// <summary>
        /// Only TextBox errors count, but every control's children are searched recursively,
        /// stopping at the first error.
        /// </summary>
        bool HasError(Control c) => (c is TextBox && errorProvider.GetError(c) != "") || c.Controls.Cast<Control>().ToList().Any(HasError);
    }
}
