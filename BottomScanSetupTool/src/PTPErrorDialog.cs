/*
 * Builds the PTP error dialog from a list of device documents: the list is kept for the reboot
 * handler, which reboots each document's camera, and the device names are added to the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BottomScanSetupTool
{
    public partial class PTPErrorDialog : System.Windows.Forms.Form
    {
        private readonly List<DeviceDocument> deviceDocuments;

        public PTPErrorDialog(List<DeviceDocument> deviceDocuments)
        {
            // Must run before the message is extended, because it creates messageTextBox and gives
            // it the base text that the device names are appended to.
            InitializeComponent();

            this.deviceDocuments = deviceDocuments;
            // The cameras the message speaks of are listed below it.
            if (deviceDocuments != null)
                messageTextBox.Text += Environment.NewLine + string.Join(", ", deviceDocuments.Select(d => d.DeviceName));
        }
    }
}
