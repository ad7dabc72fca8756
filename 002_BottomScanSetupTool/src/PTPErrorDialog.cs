using System.Collections.Generic;

namespace BottomScanSetupTool
{
    public partial class PTPErrorDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// Read by the Reboot handler; when null, clicking Reboot only returns and the dialog stays
        /// open.
        /// </summary>
        private readonly List<DeviceDocument> deviceDocuments;

        public PTPErrorDialog(List<DeviceDocument> deviceDocuments)
        {
            InitializeComponent();

            this.deviceDocuments = deviceDocuments;
        }
    }
}
