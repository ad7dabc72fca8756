/*
 * Shows the serial numbers passed to the constructor in a disabled multiline text box. The copy
 * button puts them on the clipboard, shows a confirmation and closes the dialog, while the close
 * button only closes it. Every caption and control name is fetched by number from ResourceStrings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BottomScanSetupTool;

namespace BottomScanSetupTool
{
    public class CoreBoostDialog : Form
    {
        public CoreBoostDialog(string serialNumbers)
        {
            InitializeComponent();
            // This must follow InitializeComponent, because the text box is created there.
            serialNumbersTextBox.Text = serialNumbers;
        }

        /// <summary>
        /// The serial numbers go to the clipboard before the confirmation message, and the dialog
        /// closes only after the message box is dismissed.
        /// </summary>
        private void copyButton_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(serialNumbersTextBox.Text);
            MessageBox.Show(ResourceStrings.StringLookup.GetString(2274));
            Close();
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// components is never assigned here, so only the base disposal releases the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended while the controls are sized and added, then resumed once.
        /// </summary>
        private void InitializeComponent()
        {
            Icon = BottomScanSetupTool.Properties.Resources.Icon;
            messageLabel = new System.Windows.Forms.Label();
            copyButton = new System.Windows.Forms.Button();
            closeButton = new System.Windows.Forms.Button();
            serialNumbersTextBox = new System.Windows.Forms.TextBox();
            SuspendLayout();
            messageLabel.AutoSize = true;
            messageLabel.Location = new System.Drawing.Point(55, 49);
            messageLabel.Name = ResourceStrings.StringLookup.GetString(2346);
            messageLabel.Size = new System.Drawing.Size(397, 17);
            messageLabel.TabIndex = 0;
            messageLabel.Text = ResourceStrings.StringLookup.GetString(2362);
            copyButton.Location = new System.Drawing.Point(58, 211);
            copyButton.Name = ResourceStrings.StringLookup.GetString(2488);
            copyButton.Size = new System.Drawing.Size(135, 31);
            copyButton.TabIndex = 1;
            copyButton.Text = ResourceStrings.StringLookup.GetString(2528);
            copyButton.UseVisualStyleBackColor = true;
            copyButton.Click += new System.EventHandler(copyButton_Click);
            closeButton.Location = new System.Drawing.Point(332, 211);
            closeButton.Name = ResourceStrings.StringLookup.GetString(2566);
            closeButton.Size = new System.Drawing.Size(120, 31);
            closeButton.TabIndex = 2;
            closeButton.Text = ResourceStrings.StringLookup.GetString(2584);
            closeButton.UseVisualStyleBackColor = true;
            closeButton.Click += new System.EventHandler(closeButton_Click);
            serialNumbersTextBox.Enabled = false;
            serialNumbersTextBox.Location = new System.Drawing.Point(58, 87);
            serialNumbersTextBox.Multiline = true;
            serialNumbersTextBox.Name = ResourceStrings.StringLookup.GetString(2596);
            serialNumbersTextBox.Size = new System.Drawing.Size(394, 100);
            serialNumbersTextBox.TabIndex = 3;
            AutoScaleDimensions = new System.Drawing.SizeF(8f, 16f);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(523, 284);
            Controls.Add(serialNumbersTextBox);
            Controls.Add(closeButton);
            Controls.Add(copyButton);
            Controls.Add(messageLabel);
            Name = ResourceStrings.StringLookup.GetString(2624);
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = ResourceStrings.StringLookup.GetString(2658);
            ResumeLayout(false);
            PerformLayout();
        }

        private IContainer components;

        private Label messageLabel;

        private Button copyButton;

        private Button closeButton;

        /// <summary>
        /// The box is disabled, so the user cannot edit its text and the copy button is the way to
        /// take it.
        /// </summary>
        private TextBox serialNumbersTextBox;
    }
}
