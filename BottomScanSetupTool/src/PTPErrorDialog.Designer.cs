using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BottomScanSetupTool.Properties;

namespace BottomScanSetupTool
{
    public partial class PTPErrorDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private TextBox messageTextBox;
        private Button rebootButton;
        private Button closeButton;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Icon = Resources.Icon;
            messageTextBox = new TextBox();
            rebootButton = new Button();
            closeButton = new Button();
            SuspendLayout();

            messageTextBox.BackColor = SystemColors.Control;
            messageTextBox.BorderStyle = BorderStyle.None;
            messageTextBox.Enabled = false;
            messageTextBox.Font = new Font("Microsoft Sans Serif", 10.2F, FontStyle.Regular, GraphicsUnit.Point, 0);
            messageTextBox.Location = new Point(23, 12);
            messageTextBox.Multiline = true;
            messageTextBox.Name = "TextBoxMessage";
            messageTextBox.ScrollBars = ScrollBars.Vertical;
            messageTextBox.Size = new Size(728, 67);
            messageTextBox.TabIndex = 0;
            messageTextBox.Text = "A PTP Error occurred for the Cameras shown below.\r\nClick here to Reboot the Camera(s). Please wait a few seconds for the Cameras\r\nto reboot, then re-run this test.";

            rebootButton.Location = new Point(78, 85);
            rebootButton.Name = "ButtonReboot";
            rebootButton.Size = new Size(143, 39);
            rebootButton.TabIndex = 1;
            rebootButton.Text = "Reboot";
            rebootButton.UseVisualStyleBackColor = true;
            rebootButton.Click += RebootButton_Click;

            closeButton.Location = new Point(434, 85);
            closeButton.Name = "ButtonClose";
            closeButton.Size = new Size(145, 39);
            closeButton.TabIndex = 2;
            closeButton.Text = "Close";
            closeButton.UseVisualStyleBackColor = true;
            closeButton.Click += CloseButton_Click;

            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoValidate = AutoValidate.Disable;
            ClientSize = new Size(768, 139);
            Controls.Add(closeButton);
            Controls.Add(rebootButton);
            Controls.Add(messageTextBox);
            Name = "PTPErrorDialog";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "PTP Error Check";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        /// <summary>
        /// Camera Rebooting
        /// </summary>
        private void RebootButton_Click(object sender, EventArgs e)
        {
            List<string> rebootFailList = new List<string>();

            if (deviceDocuments == null)
            {
                return;
            }

            foreach (var camera in deviceDocuments.Select(x => x.Camera))
            {
                try
                {
                    camera.Reboot();
                }
                catch (Exception)
                {
                    rebootFailList.Add(camera.DeviceName);
                }
            }

            if (rebootFailList.Any())
            {
                MessageBox.Show(
                    $"Failed to Reboot Cameras with following Serial numbers:{Environment.NewLine}{string.Join(Environment.NewLine, rebootFailList.ToArray())}");
            }

            Close();
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
