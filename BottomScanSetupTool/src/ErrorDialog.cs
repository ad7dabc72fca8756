/*
 * Shows a read-only error message in a window whose title names the severity, and lets the user
 * save the stack trace, encrypted, to a log file under the Documents folder. The timestamp for the
 * file name is taken when the dialog is built, so it records when the error was shown and not when
 * the button was pressed. Both buttons close the dialog.
 */
using BottomScanCalibrator;
using StringEncryption;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace BottomScanSetupTool
{
    public class ErrorDialog : Form
    {
        private readonly string DateTimeString;
        private readonly string DetailedErrorStackTrace;
        private System.ComponentModel.IContainer components = null;
        private TextBox txtMessage;
        private Button btnSaveErrorLog;
        private Button btnClose;

        public ErrorDialog(string userFriendlyErrorMessage, string stackTrace, BSConstants.ErrorSeverity severity)
        {
            InitializeComponent();
            // This runs after InitializeComponent because that method sets Text to "ErrorDialog";
            // in the other order the severity title would be overwritten.
            this.Text = string.Format("Error: {0}", severity);

            // The invariant culture keeps the digits and layout fixed, giving 15 characters of the
            // form yyyyMMdd_HHmmss for use in the file name.
            this.DateTimeString = DateTime.Now.ToString("yyyyMMdd_HHmmss", System.Globalization.CultureInfo.InvariantCulture);
            this.DetailedErrorStackTrace = stackTrace;

            txtMessage.Text = userFriendlyErrorMessage;
        }

        /// <summary>
        /// This button is labelled Close and only closes the dialog.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Saves the encrypted trace under Documents\Cognex\BottomScanSetupTool\ErrorLog and then closes.
        /// </summary>
        private void btnSaveErrorLog_Click(object sender, EventArgs e)
        {
            string dirPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Cognex", "BottomScanSetupTool", "ErrorLog");
            // CreateDirectory does nothing if the folder already exists, so saving again does not
            // fail.
            Directory.CreateDirectory(dirPath);

            string encryptedTrace = StringCipher.EncryptString(DetailedErrorStackTrace);
            // WriteAllText replaces any existing file, and the name reuses the same
            // DateTimeString, so saving twice from one dialog leaves only the last write.
            File.WriteAllText(Path.Combine(dirPath, "BottomScanSetupTool_Error" + DateTimeString + ".log"), encryptedTrace);
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.txtMessage = new TextBox();
            this.btnSaveErrorLog = new Button();
            this.btnClose = new Button();
            this.SuspendLayout();
            // 
            // txtMessage
            // 
            this.txtMessage.AcceptsReturn = true;
            this.txtMessage.Location = new Point(12, 12);
            this.txtMessage.Multiline = true;
            this.txtMessage.Name = "txtMessage";
            this.txtMessage.ReadOnly = true;
            this.txtMessage.Size = new Size(262, 95);
            this.txtMessage.TabIndex = 1;
            this.txtMessage.TabStop = false;
            // 
            // btnSaveErrorLog
            // 
            this.btnSaveErrorLog.Location = new Point(12, 148);
            this.btnSaveErrorLog.Name = "btnSaveErrorLog";
            this.btnSaveErrorLog.Size = new Size(160, 33);
            this.btnSaveErrorLog.TabIndex = 1;
            this.btnSaveErrorLog.Text = "Save Error Log";
            this.btnSaveErrorLog.UseVisualStyleBackColor = true;
            this.btnSaveErrorLog.Click += new EventHandler(this.btnSaveErrorLog_Click);
            // 
            // btnClose
            // 
            this.btnClose.Location = new Point(210, 148);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(150, 33);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // 
            // ErrorDialog
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(373, 188);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnSaveErrorLog);
            this.Controls.Add(this.txtMessage);
            this.Icon = Properties.Resources.Icon;
            this.Name = "ErrorDialog";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "ErrorDialog";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
