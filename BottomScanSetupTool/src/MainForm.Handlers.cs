using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using global::BottomScanCalibrator;
using BottomScanSetupTool.AdvancedDeviceSettings;

namespace BottomScanSetupTool
{
    public partial class MainForm : Form
    {
        #region "Handlers - Main Form"

        /// <summary>
        /// Backs up the settings of every device document and reports the outcome.
        /// </summary>
        /// <param name="sender">not used</param>
        /// <param name="e">not used</param>
        private void OnBackupAllClicked(object sender, EventArgs e)
        {
            string message;
            BackupContext context = new BackupContext();
            context.Owner = this;
            // The UTC time text is passed through SanitizeFileName because the default DateTime
            // format can contain characters that are not valid in a path.
            context.BackupFolderName = string.Concat(this.installationParameters.MRSGroupName,
                                                     ResourceStrings.StringLookup.GetString(8456),
                                                     SanitizeFileName(DateTime.UtcNow.ToString()));

            // All stops at the first device whose backup fails, so later devices are not backed up
            // and the failure message is shown.
            if (!this.Documents.All(context.BackupDevice))
            {
                message = ResourceStrings.StringLookup.GetString(15692);
            }
            else
            {
                message = ResourceStrings.StringLookup.GetString(15772);
            }

            MessageBox.Show(message,
                            ResourceStrings.StringLookup.GetString(15820),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Exclamation);
        }

        /// <summary>
        /// Opens the advanced settings window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [SuppressMessage(
            "Microsoft.Security",
            "CA2000:Dispose objects before losing scope",
            Justification = "Disposed during form closing")]
        private void OnAdvancedSettingsLinkClicked(
            object sender, LinkLabelLinkClickedEventArgs e)
        {
            AdvancedDeviceSettingsForm advancedDeviceSettingsForm;

            // Check if any device exists
            if (!this.Documents.Any())
            {
                MessageBox.Show(ResourceStrings.StringLookup.GetString(16188));

                return;
            }


            // Pass the list of device documents
            advancedDeviceSettingsForm = new AdvancedDeviceSettingsForm(this.Documents);

            try
            {
                advancedDeviceSettingsForm.ShowDialog();
            }
            finally
            {
                if (advancedDeviceSettingsForm != null)
                {
                    advancedDeviceSettingsForm.Dispose();
                }
            }
        }

        /// <summary>
        /// Occurs when the go static button is clicked.
        /// Asks whether the static setup should run, and puts all of the DeviceDocuments into static mode
        /// </summary>
        /// <param name="sender">not used</param>
        /// <param name="e">not used</param>
        private void OnGoStaticClicked(object sender, EventArgs e)
        {
            bool result;
            string macAddresses;

            List<BSDmccManagerResultSet> deviceResultSets;

            // The state is set to test before the prompt, so it is changed even when the user
            // answers No or there are no devices.
            ApplicationState = BSConstants.AppState.ReadersConnected;

            macAddresses = JoinStrings(this.SystemInfos
                                           .Where(DelegateCache.Instance.IsSystemInfoValid)
                                           .Select(DelegateCache.Instance.GetMacAddressText)
                                           .ToList());

            result = false;

            // Ask only if there are devices
            if (this.Documents.Any())
            {
                // With no devices the question is never asked and the static setup is skipped.
                result = MessageBox.Show(string.Concat(ResourceStrings.StringLookup.GetString(16346),
                                                       Environment.NewLine,
                                                       ResourceStrings.StringLookup.GetString(16532)),
                                         "",
                                         MessageBoxButtons.YesNo) == DialogResult.Yes;
            }

            if (result)
            {
                RunStaticSetup(macAddresses);

                // Result sets are collected after RunStaticSetup so that they reflect the commands
                // it issued.
                deviceResultSets = this.Documents.Select(DelegateCache.Instance.GetDmccResultSet).ToList();

                // Move to next step.
                SettingsDialog.PopulatePreStaticCommands(deviceResultSets);
                SettingsDialog.ShowDialog(AppStep.PreStatic);
            }

            // This runs whether or not the user confirmed, so devices are left in static mode even
            // after a No.
            foreach (var device in this.Documents)
            {
                // The device document has to be in static mode while doing calibration
                device.Mode = DeviceDocumentMode.Static;
            }
        }

        /// <summary>
        /// Starts the static scan when every device is ready for it,
        /// otherwise tells the user why it cannot start
        /// </summary>
        /// <param name="sender">not used</param>
        /// <param name="e">not used</param>
        private void OnStartStaticScan(object sender, EventArgs e)
        {
            // The static state is entered only when every document already has a static run; with
            // no documents All returns true.
            if (HaveAllDevicesRunStatic())
            {
                ApplicationState = BSConstants.AppState.StaticInProgress;
                CaptureBothSides();
                return;
            }

            MessageBox.Show(ResourceStrings.StringLookup.GetString(16656));
        }

        /// <summary>
        /// Checks whether every device document has a static run.
        /// </summary>
        /// <returns>true if all devices are ready</returns>
        private bool HaveAllDevicesRunStatic()
        {
            return this.Documents.All(DelegateCache.Instance.HasStaticRun);
        }

        /// <summary>
        /// Selects the device page that belongs to the clicked thumbnail
        /// </summary>
        /// <param name="sender">the clicked thumbnail</param>
        /// <param name="e">not used</param>
        private void OnThumbnailClicked(object sender, EventArgs e)
        {
            // The thumbnail's position in the panel must match the tab index of its device page. A
            // sender that is not a PictureBox gives -1, which clears the selection.
            DevicePages.SelectedIndex = thumbnailPanel.Controls.IndexOf(sender as PictureBox);
        }        
        #endregion
        
        #region "UserControl Handlers"
        /// <summary>
        /// Logic for when the Edit installation parameters button is pressed
        /// </summary>
        /// <returns>void</returns>
        private void EditInstallationParameters(object sender, EventArgs e)
        {
            var applicationDialog = new ApplicationParametersDialog(false);

            try
            {
                // The dialog is filled from the current parameters, so Cancel leaves them
                // untouched.
                applicationDialog.UpdateParameters(this.installationParameters);

                if (applicationDialog.ShowDialog(false, this.Units) == DialogResult.OK)
                {
                    // Update our Parameter set
                    this.installationParameters = applicationDialog.InstallationParameters;

                    // Update the measurement system setting
                    this.Units = applicationDialog.GetUnitSystem();

                    // convert the resolution text
                    this.ApplyMeasurementSystem(this.Units);

                    // The refresh must follow the units update, because it rewrites the resolution
                    // text in the newly chosen units.
                    ApplyInstallationParameters();
                }
            }
            finally
            {
                if (applicationDialog != null)
                {
                    applicationDialog.Dispose();
                }
            }
        }

        /// <summary>
        /// Sets the limits and value of the exposure control from the installation parameters
        /// and warns when the configured exposure is out of range
        /// </summary>
        private void UpdateExposureControls()
        {
            int maximumExposure = ComputeMaximumExposure(this.installationParameters.BeltSpeed_mps,
                                                         this.installationParameters.TargetResolution_dpmm);

            if (this.installationParameters.Exposure == 0)
            {
                CurrentExposure = Math.Max(BSConstants.MinExposure_us, Math.Min(maximumExposure, BSConstants.DefaultExposure_us));
                ExposureUpDown.Maximum = Math.Max(BSConstants.MinExposure_us, maximumExposure);
                ExposureUpDown.Value = Math.Max(BSConstants.MinExposure_us, CurrentExposure);
                ExposureUpDown.Enabled = ApplicationState == BSConstants.AppState.ReadersConnected;
                // A zero exposure means none is configured: the control gets a default clamped to
                // 15..50 and capped by the belt-derived maximum, and is editable only in test
                // state. For example, a maximum of 30 gives a default of 30, one of 80 gives
                // 50. The maximum stays at least 15, the control's minimum, so the default fits.
                return;
            }

            // With a configured exposure the upper limit is at least 100 even when the
            // belt-derived maximum is lower, so an out-of-range stored value can still be shown
            // before the warning below.
            ExposureUpDown.Maximum = Math.Max(BSConstants.DefaultMaxExposure_us, maximumExposure);
            ExposureUpDown.Minimum = BSConstants.MinExposure_us;
            CurrentExposure = Math.Max(BSConstants.MinExposure_us, this.installationParameters.Exposure);
            // The value is clamped into the control's range, because setting a NumericUpDown value
            // outside Minimum..Maximum throws.
            ExposureUpDown.Value = Math.Min(Math.Max(ExposureUpDown.Minimum, CurrentExposure),
                                            ExposureUpDown.Maximum);
            ExposureUpDown.Enabled = false;

            // The warning uses the belt-derived maximum, not the control's maximum, so a value of
            // 90 with a maximum of 60 is displayed but still flagged.
            if (this.installationParameters.Exposure > maximumExposure ||
                this.installationParameters.Exposure < BSConstants.MinExposure_us)
            {
                MessageBox.Show(ResourceStrings.StringLookup.GetString(15850),
                                ResourceStrings.StringLookup.GetString(16152),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Converts the resolution text to the given measurement system
        /// and switches the angles display accordingly
        /// </summary>
        /// <param name="units">the measurement system to show</param>
        private void ApplyMeasurementSystem(MeasurementSystem units)
        {
            double resolution;

            if (units == MeasurementSystem.Imperial)
            {
                if (double.TryParse(ResolutionText, out resolution))
                {
                    // Converting from per-millimetre to per-inch multiplies by 25.4, so 8 becomes
                    // 203.2. Text that does not parse stays unchanged.
                    ResolutionText = (resolution * BSConstants.ResolutionConversionParam).ToString(ResourceStrings.StringLookup.GetString(44));
                }

                anglesDisplay.ToImperial();
            }
            else
            {
                if (double.TryParse(ResolutionText, out resolution))
                {
                    // Converting back divides by 25.4, so 203.2 becomes 8. Calling this twice with
                    // the same units converts the text twice, so it must run only when the unit
                    // system changes.
                    ResolutionText = (resolution / BSConstants.ResolutionConversionParam).ToString(ResourceStrings.StringLookup.GetString(54));
                }

                anglesDisplay.ToMetric();
            }

            anglesDisplay.SetStatusMessage(ResolutionText);
        }

        /// <summary>
        /// Pushes the installation parameters to the devices and calibrators
        /// and refreshes the resolution, gain and exposure controls
        /// </summary>
        private void ApplyInstallationParameters()
        {
            // Each document and its stitching trainer receive the current parameters before the
            // calibrators are updated.
            foreach (DeviceDocument document in this.Documents)
            {
                document.Direction = this.installationParameters.Direction;
                document.InstallationParameters = this.installationParameters;
                document.StitchingTrainer.PhysicalCheckerBoard = this.installationParameters.CalibrationCheckerboard;
            }

            if (this.Units != MeasurementSystem.Imperial)
            {
                ResolutionText = this.installationParameters.TargetResolution_dpmm.ToString(ResourceStrings.StringLookup.GetString(54));
            }
            else
            {
                ResolutionText = this.installationParameters.TargetResolution_dpi.ToString(ResourceStrings.StringLookup.GetString(44));
            }

            foreach (BSCalibrator calibrator in this.Calibrators)
            {
                // Calibrators always work in DPI, whatever unit system is displayed.
                calibrator.TargetDPI = this.installationParameters.TargetResolution_dpi;
                calibrator.TargetDPIThreshold = this.installationParameters.TargetResolutionThreshold_dpi;
                calibrator.GridPitch = this.installationParameters.CalibrationCheckerboard.GridPitch;
            }

            anglesDisplay.Reset(true);
            anglesDisplay.SetStatusMessage(ResolutionText);

            CurrentGain = this.installationParameters.Gain;
            // Gain is clamped into the control's range before it is assigned, to avoid an
            // out-of-range exception.
            GainUpDown.Value = Math.Min(Math.Max(GainUpDown.Minimum, (decimal)CurrentGain),
                                        GainUpDown.Maximum);

            // Exposure limits depend on belt speed and target resolution, so they are recomputed
            // after every parameter change.
            UpdateExposureControls();
        }

        /// <summary>
        /// Asks for the installation parameters and then opens a dialog to edit the report information.
        /// Closes the form when the parameters are not confirmed.
        /// </summary>
        /// <param name="sender">not used</param>
        /// <param name="e">not used</param>
        [SuppressMessage(
           "Microsoft.Security",
           "CA2000:Dispose objects before losing scope",
           Justification = "Disposed upon closing")]
        private void OnFormShown(object sender, EventArgs e)
        {
            EditReportInfoDlg editReportInfoDlg;
            ApplicationParametersDialog applicationDialog;
            this.Activate();

            applicationDialog = new ApplicationParametersDialog(true);

            try
            {
                applicationDialog.ShowDialog(true, MeasurementSystem.Metric);

                // Anything other than OK closes the whole form, because no work can proceed
                // without installation parameters.
                if (applicationDialog.DialogResult != DialogResult.OK)
                {
                    Close();
                    return;
                }

                this.Units = applicationDialog.GetUnitSystem();
                // The unit conversion runs before ApplyInstallationParameters, which then rewrites
                // the resolution text from the new parameters.
                this.ApplyMeasurementSystem(this.Units);
                this.installationParameters = applicationDialog.InstallationParameters;
                this.Report.ApplicationParameters = this.installationParameters;
                ApplyInstallationParameters();
                // Exposure is pushed to the devices as a background task, so the report dialog
                // opens without waiting for it.
                Task.Run(ApplyExposureToDocuments);

                editReportInfoDlg = new EditReportInfoDlg(this.Report);

                try
                {
                    editReportInfoDlg.ShowDialog();
                }
                finally
                {
                    if (editReportInfoDlg != null)
                    {
                        editReportInfoDlg.Dispose();
                    }
                }
            }
            finally
            {
                if (applicationDialog != null)
                {
                    applicationDialog.Dispose();
                }
            }
        }
        #endregion
    }
}
