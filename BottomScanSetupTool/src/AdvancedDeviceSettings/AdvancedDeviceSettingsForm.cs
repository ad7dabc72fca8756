using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BottomScanSetupTool.AdvancedDeviceSettings
{
    /// <summary>
    /// One tab with an AdvancedDeviceSettingsControl per reader.
    /// </summary>
    public class AdvancedDeviceSettingsForm : Form
    {
        public AdvancedDeviceSettingsForm(IEnumerable<DeviceDocument> documents)
        {
            var tabs = new TabControl { Dock = DockStyle.Fill };
            foreach (DeviceDocument document in documents)
            {
                var page = new TabPage(document.DeviceName);
                page.Controls.Add(new AdvancedDeviceSettingsControl(document) { Dock = DockStyle.Fill });
                tabs.TabPages.Add(page);
            }
            Controls.Add(tabs);
            Text = "Advanced Device Settings";
            Icon = Properties.Resources.Icon;
            ClientSize = new Size(400, 380);
            StartPosition = FormStartPosition.CenterParent;
        }

        // Mono validates every box when the window closes, which keeps the window open on an
        // unset one. Each box is sent as it is left, so only the box being edited is left here:
        // it is sent, or keeps the window open if its value is not valid.
        public override bool ValidateChildren()
        {
            Control box = this;
            while (box is ContainerControl container && container.ActiveControl != null) box = container.ActiveControl;
            if (!(box is TextBox edited && edited.Modified)) return true;
            Controls[0].Focus();
            return !box.Focused;
        }
    }
}
