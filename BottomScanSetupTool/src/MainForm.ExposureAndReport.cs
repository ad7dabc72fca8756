/*
 * Captures images from both sides, pushes exposure and gain values from the numeric inputs to
 * every document, edits and writes the HTML result report, and toggles a manual gap mode. Exposure
 * and gain changes run on a pool thread, which reads the input text and shows any error dialog
 * through Invoke on the UI thread, then reads each value back from each document to check it took
 * effect. The capture path shows a modal waiting dialog while a background worker runs, and only
 * then checks the retry count and document connections before switching modes, asking for
 * confirmation and saving settings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using BottomScanCalibrator;
using BottomScanSetupTool.Properties;

namespace BottomScanSetupTool
{
    public partial class MainForm : Form
    {
        private void CaptureBothSides()
        {
            Documents.ForEach(doc => doc.ClearImage());

            // One black 512x358 bitmap is shared by every thumbnail picture box as a placeholder
            // while new images are grabbed.
            var bmp = new Bitmap(512, 358);
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(ColorTranslator.FromHtml("#000000"));
            }

            foreach (var pictureBox in thumbnailPanel.Controls.OfType<PictureBox>())
            {
                var old = pictureBox.Image;
                pictureBox.Image = bmp;
                // The previous image is disposed only after the box holds the new one, so the box
                // never shows a disposed bitmap.
                old?.Dispose();
            }

            var waitingForm = new WaitingDialog("Grabbing images... please wait!", 60000);
            try
            {
                LoadWorker = new BackgroundWorker { WorkerReportsProgress = true };
                LoadWorker.DoWork += RunTrainingSettingsWork;
                LoadWorker.ProgressChanged += OnWorkerProgressChanged;
                LoadWorker.RunWorkerCompleted += OnWorkerCompleted;
                LoadWorker.RunWorkerAsync(waitingForm);

                // ShowDialog blocks here until the dialog closes, so RetryCount and the connection
                // states below are read only after that.
                waitingForm.ShowDialog();

                // Grabbing counts as successful only when no retries remain and every document
                // reports a connection. Any failure leaves GrabFailed true and stops before the
                // mode switch.
                var allConnected = RetryCount == 0 && Documents.All(doc => doc.IsConnected);
                GrabFailed = !allConnected;
                if (!allConnected)
                {
                    MessageBox.Show("Warning: Please position both sides parts before grabbing");
                    return;
                }

                // Documents switch to Dynamic mode before the confirmation prompt, so answering No
                // still leaves them in that mode.
                Documents.ForEach(x => x.Mode = DeviceDocumentMode.Dynamic);

                var r = MessageBox.Show("Are you sure you want to capture both sides images?",
                    "", MessageBoxButtons.YesNo);
                if (r != DialogResult.Yes)
                    return;

                SaveSettingsAsync(false, false);
            }
            finally
            {
                // Runs on every path, including the early returns after the warning or a declined
                // prompt.
                waitingForm?.Dispose();
            }
        }

        private void ExposureInputKeyPress(object sender, KeyPressEventArgs e)
        {
            // Character 13 is a carriage return, so only the Enter key triggers the update.
            if (e.KeyChar != 13) return;
            Task.Run(ApplyExposureToDocuments);
            // This is set on the UI thread from the control's decimal Value, whatever the pool
            // task later does; Math.Round uses banker's rounding, so 12.5 becomes 12.
            CurrentExposure = (int)Math.Round(ExposureUpDown.Value);
        }
        private void ExposureValueChanged(object sender, EventArgs e)
        {
            Task.Run(ApplyExposureToDocuments);
            CurrentExposure = (int)Math.Round(ExposureUpDown.Value);
        }

        private void ApplyExposureToDocuments()
        {
            // This runs on a pool thread via Task.Run; the control's Text is read on the UI thread,
            // once the new value shows, and any dialog is shown there too. Text that does not parse
            // as an integer, such as "12.5", skips the update silently.
            if (!int.TryParse((string)Invoke((Func<string>)(() => ExposureUpDown.Text)), out var expectedExposure)) return;
            try
            {
                foreach (var doc in Documents)
                {
                    doc.SetExposure(expectedExposure);
                }

                // Each document's exposure is read back; a single mismatch shows the error dialog
                // with no exception.
                if (Documents.Select(x => x.GetExposure()).Any(exposure => exposure != expectedExposure))
                {
                    Invoke((Action)(() => ShowErrorDialog(null)));
                }
            }
            catch (Exception e)
            {
                Invoke((Action)(() => ShowErrorDialog(e)));
            }
        }

        private void GainInputKeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar != 13) return;
            Task.Run(ApplyGainToDocuments);
        }
        private void GainValueChanged(object sender, EventArgs e)
        {
            Task.Run(ApplyGainToDocuments);
        }

        private void ApplyGainToDocuments()
        {
            // Parsing uses the current culture. CurrentGain is updated only when parsing succeeds,
            // and before any device is set, so it keeps the requested value even if setting fails.
            if (!double.TryParse((string)Invoke((Func<string>)(() => GainUpDown.Text)), out var referenceGain)) return;
            CurrentGain = referenceGain;
            try
            {
                foreach (var doc in Documents)
                    doc.SetGain(referenceGain);

                // Gains are compared as exact doubles, so a device reporting 1.2000001 for a
                // requested 1.2 counts as a mismatch.
                if (Documents.Select(x => x.GetGain()).Any(gain => gain != referenceGain))
                {
                    Invoke((Action)(() => ReportException(null)));
                }
            }
            catch (Exception e)
            {
                Invoke((Action)(() => ReportException(e)));
            }
        }

        private void OnEditReportInfoClicked(object sender, EventArgs e)
        {
            // The report takes the current parameters and units before the dialog opens, so it
            // edits with them.
            Report.ApplicationParameters = installationParameters;
            Report.CurrentUnits = Units;
            using (var dlg = new EditReportInfoDlg(Report))
            {
                if (dlg.ShowDialog() != DialogResult.OK) return;
                // Only an OK result refreshes the button; cancelling leaves its state unchanged.
                ReportInfoButton.Enabled = Report.UserDataValid;
            }
        }

        private void SaveReportHtml(ReportData reportData)
        {

            var resultFolder = Path.Combine(DirectoryMgr.ReportRootDir, reportData.Timestamp);
            // CreateDirectory does nothing if the timestamp folder already exists.
            Directory.CreateDirectory(resultFolder);
            var lineId = SanitizeFileName(reportData.LineName).Replace('-', '_');
            // For the line name "A-1/B", the sanitized name is "A-1_B" and lineId is "A_1_B",
            // giving TD_A-1_B_A_1_B_ResultReport.htm.
            var filename=Path.Combine(resultFolder, $@"TD_{SanitizeFileName(reportData.LineName)}_{lineId}_ResultReport.htm");

            // The resource template fills placeholders 0 to 3 with the header, the culture's LCID,
            // the page body and the footer.
            var html = string.Format(Resources.BottomScanResult, Resources.hmtlBeg,
                CultureInfo.CurrentCulture.LCID,
                reportData.GetHtmlPage(),
                Resources.htmlEnd);
            File.WriteAllText(filename, html);
            // This is set only after the write succeeds, so an exception leaves the previous path
            // in place.
            ReportFilePath = filename;
        }

        private string SanitizeFileName(string name)
        {
            if (name == null) name = string.Empty;
            // Every character that is invalid in a file name, and both path separators, is escaped
            // so it can sit inside a regex character class; no part can then leave its folder.
            var forbidden = $"{Regex.Escape(new string (Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/' }).ToArray()))}";
            // The + makes a run of forbidden characters become one underscore, so "a<>b" becomes
            // "a_b".
            var forbiddenRegExp = string.Format( @"[{0}]+", forbidden);
            return Regex.Replace(name, forbiddenRegExp, "_");
        }

        private void OnHelpToggleKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.Alt)
            {
                if (e.KeyCode == Keys.G)
                {
                    // Ctrl+Alt+G flips the flag, shows or hides the advanced link to match, and
                    // reapplies the setting to each document.
                    UseManualGap = !UseManualGap;
                    AdvancedSettingsLink.Visible = UseManualGap;
                    Documents.ForEach(ApplyManualGapSetting);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
    }
}
