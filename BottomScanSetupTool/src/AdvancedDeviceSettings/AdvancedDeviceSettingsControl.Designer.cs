using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace BottomScanSetupTool.AdvancedDeviceSettings
{
    public class AdvancedDeviceSettingsControl : UserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Shows the stitching and camera settings of the document's camera; each edit is sent to
        /// it.
        /// </summary>
        public AdvancedDeviceSettingsControl(DeviceDocument document)
        {
            this.document = document;
            camera = document.Camera;
            InitializeComponent();
            var parameters = camera.Parameters;
            textBoxEncoderResolution.Text = (camera.GetEncoderResolution() / 1000).ToString();
            textBoxCameraInterval.Text = (camera.GetCameraInterval() / 1000).ToString();
            textBoxTransY.Text = parameters.TransY.ToString();
            textBoxDecoderImageOverlap.Text = parameters.DecoderImageOverlap.ToString();
            textBoxCustomTimeout.Text = parameters.StitcherTimeoutMs.ToString();
            // Each box shows the parameter its CheckedChanged handler writes.
            checkBoxStitcherDiagnostics.Checked = parameters.StitcherDiagnostics == true;
            checkBoxProcessDiagnostics.Checked = parameters.ProcessDiagnostics == true;
            checkBoxEnableUploadSlice.Checked = parameters.EnableUploadSlice == true;
            checkBoxCustomStitcherTimeout.Checked = document.UseCustomStitcherTimeout;
            if (document.DeviceDocumentType == DeviceDocumentType.Real)
            {
                var buttonSliceProcessor = new Button { Text = "Slice Processor", Location = new System.Drawing.Point(248, 274), Size = new System.Drawing.Size(134, 27) };
                buttonSliceProcessor.Click += document.OpenSliceProcessor;
                Controls.Add(buttonSliceProcessor);
            }
        }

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.checkBoxEnableUploadSlice = new System.Windows.Forms.CheckBox();
            this.checkBoxStitcherDiagnostics = new System.Windows.Forms.CheckBox();
            this.checkBoxProcessDiagnostics = new System.Windows.Forms.CheckBox();
            this.checkBoxCustomStitcherTimeout = new System.Windows.Forms.CheckBox();
            this.buttonLoadConfiguration = new System.Windows.Forms.Button();
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonLoadScript = new System.Windows.Forms.Button();
            this.labelValidationErrors = new System.Windows.Forms.Label();
            this.textBoxCustomTimeout = new System.Windows.Forms.TextBox();
            this.labelEncoderResolution = new System.Windows.Forms.Label();
            this.textBoxTransY = new System.Windows.Forms.TextBox();
            this.labelStitcherTimeout = new System.Windows.Forms.Label();
            this.textBoxDecoderImageOverlap = new System.Windows.Forms.TextBox();
            this.labelDecoderImageOverlap = new System.Windows.Forms.Label();
            this.textBoxCameraInterval = new System.Windows.Forms.TextBox();
            this.labelScript = new System.Windows.Forms.Label();
            this.textBoxEncoderResolution = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // buttonSave
            // 
            this.buttonSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSave.Location = new System.Drawing.Point(248, 307);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(134, 27);
            this.buttonSave.TabIndex = 37;
            this.buttonSave.Text = "Save to Device";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // buttonCameraCalibrationToolLoadBrightnessSetup
            // 
            this.buttonLoadScript.Location = new System.Drawing.Point(12, 274);
            this.buttonLoadScript.Name = "buttonCameraCalibrationToolLoadBrightnessSetup";
            this.buttonLoadScript.Size = new System.Drawing.Size(92, 27);
            this.buttonLoadScript.TabIndex = 51;
            this.buttonLoadScript.Text = "Load Setup";
            this.buttonLoadScript.UseVisualStyleBackColor = true;
            this.buttonLoadScript.Click += new System.EventHandler(this.buttonLoadScript_Click);
            // 
            // buttonCameraCalibrationToolLoadSetup
            // 
            this.buttonLoadConfiguration.AutoSize = true;
            this.buttonLoadConfiguration.Location = new System.Drawing.Point(12, 307);
            this.buttonLoadConfiguration.Name = "buttonCameraCalibrationToolLoadSetup";
            this.buttonLoadConfiguration.Size = new System.Drawing.Size(181, 27);
            this.buttonLoadConfiguration.TabIndex = 52;
            this.buttonLoadConfiguration.Text = "Load device configuration";
            this.buttonLoadConfiguration.UseVisualStyleBackColor = true;
            this.buttonLoadConfiguration.Click += new System.EventHandler(this.buttonLoadConfiguration_Click);
            // 
            // checkBoxEnableUploadSlice
            // 
            this.checkBoxEnableUploadSlice.AutoSize = true;
            this.checkBoxEnableUploadSlice.Location = new System.Drawing.Point(12, 248);
            this.checkBoxEnableUploadSlice.Margin = new System.Windows.Forms.Padding(2);
            this.checkBoxEnableUploadSlice.Name = "checkBoxEnableUploadSlice";
            this.checkBoxEnableUploadSlice.Size = new System.Drawing.Size(159, 17);
            this.checkBoxEnableUploadSlice.TabIndex = 50;
            this.checkBoxEnableUploadSlice.Text = "Enable Upload of Slice Image";
            this.checkBoxEnableUploadSlice.UseVisualStyleBackColor = true;
            this.checkBoxEnableUploadSlice.CheckedChanged += new System.EventHandler(this.checkBoxEnableUploadSlice_CheckedChanged);
            // 
            // checkBoxStitcherDiagnostics
            // 
            this.checkBoxStitcherDiagnostics.AutoSize = true;
            this.checkBoxStitcherDiagnostics.Location = new System.Drawing.Point(12, 215);
            this.checkBoxStitcherDiagnostics.Margin = new System.Windows.Forms.Padding(2);
            this.checkBoxStitcherDiagnostics.Name = "checkBoxStitcherDiagnostics";
            this.checkBoxStitcherDiagnostics.Size = new System.Drawing.Size(157, 17);
            this.checkBoxStitcherDiagnostics.TabIndex = 48;
            this.checkBoxStitcherDiagnostics.Text = "Stitcher Execution Details";
            this.checkBoxStitcherDiagnostics.UseVisualStyleBackColor = true;
            this.checkBoxStitcherDiagnostics.CheckedChanged += new System.EventHandler(this.checkBoxStitcherDiagnostics_CheckedChanged);
            // 
            // checkBoxProcessDiagnostics
            // 
            this.checkBoxProcessDiagnostics.AutoSize = true;
            this.checkBoxProcessDiagnostics.Location = new System.Drawing.Point(12, 185);
            this.checkBoxProcessDiagnostics.Margin = new System.Windows.Forms.Padding(2);
            this.checkBoxProcessDiagnostics.Name = "checkBoxProcessDiagnostics";
            this.checkBoxProcessDiagnostics.Size = new System.Drawing.Size(155, 17);
            this.checkBoxProcessDiagnostics.TabIndex = 47;
            this.checkBoxProcessDiagnostics.Text = "Processing Execution time";
            this.checkBoxProcessDiagnostics.UseVisualStyleBackColor = true;
            this.checkBoxProcessDiagnostics.CheckedChanged += new System.EventHandler(this.checkBoxProcessDiagnostics_CheckedChanged);
            // 
            // checkBoxCustomStitcherTimeout
            // 
            this.checkBoxCustomStitcherTimeout.AutoSize = true;
            this.checkBoxCustomStitcherTimeout.Location = new System.Drawing.Point(137, 149);
            this.checkBoxCustomStitcherTimeout.Name = "checkBoxCustomStitcherTimeout";
            this.checkBoxCustomStitcherTimeout.Size = new System.Drawing.Size(66, 17);
            this.checkBoxCustomStitcherTimeout.TabIndex = 46;
            this.checkBoxCustomStitcherTimeout.Text = "Custom";
            this.checkBoxCustomStitcherTimeout.UseVisualStyleBackColor = true;
            this.checkBoxCustomStitcherTimeout.CheckedChanged += new System.EventHandler(this.checkBoxCustomStitcherTimeout_CheckedChanged);
            // 
            // labelStitcherTimeout
            // 
            this.labelStitcherTimeout.AutoSize = true;
            this.labelStitcherTimeout.Location = new System.Drawing.Point(10, 118);
            this.labelStitcherTimeout.Name = "labelStitcherTimeout";
            this.labelStitcherTimeout.Size = new System.Drawing.Size(140, 13);
            this.labelStitcherTimeout.TabIndex = 44;
            this.labelStitcherTimeout.Text = "Stitcher Maximum Timeout";
            // 
            // labelDecoderImageOverlap
            // 
            this.labelDecoderImageOverlap.AutoSize = true;
            this.labelDecoderImageOverlap.Location = new System.Drawing.Point(10, 51);
            this.labelDecoderImageOverlap.Name = "labelDecoderImageOverlap";
            this.labelDecoderImageOverlap.Size = new System.Drawing.Size(121, 13);
            this.labelDecoderImageOverlap.TabIndex = 41;
            this.labelDecoderImageOverlap.Text = "Decoder Image Overlap";
            // 
            // labelScript
            // 
            this.labelScript.AutoSize = true;
            this.labelScript.Location = new System.Drawing.Point(10, 19);
            this.labelScript.Name = "labelScript";
            this.labelScript.Size = new System.Drawing.Size(164, 13);
            this.labelScript.TabIndex = 39;
            this.labelScript.Text = "Decoder script for bottom part";
            // 
            // labelValidationErrors
            // 
            this.labelValidationErrors.AutoSize = true;
            this.labelValidationErrors.Location = new System.Drawing.Point(10, 151);
            this.labelValidationErrors.Name = "labelValidationErrors";
            this.labelValidationErrors.Size = new System.Drawing.Size(100, 13);
            this.labelValidationErrors.TabIndex = 53;
            this.labelValidationErrors.Text = "Validation error(s)";
            // 
            // labelEncoderResolutionInMicrons
            // 
            this.labelEncoderResolution.AutoSize = true;
            this.labelEncoderResolution.Location = new System.Drawing.Point(10, 85);
            this.labelEncoderResolution.Name = "labelEncoderResolutionInMicrons";
            this.labelEncoderResolution.Size = new System.Drawing.Size(129, 13);
            this.labelEncoderResolution.TabIndex = 49;
            this.labelEncoderResolution.Text = "Axial resolution in microns";
            // 
            // textBoxDecoderImageOverlap
            // 
            this.textBoxDecoderImageOverlap.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxDecoderImageOverlap.Location = new System.Drawing.Point(248, 118);
            this.textBoxDecoderImageOverlap.Name = "textBoxDecoderImageOverlap";
            this.textBoxDecoderImageOverlap.Size = new System.Drawing.Size(108, 20);
            this.textBoxDecoderImageOverlap.TabIndex = 43;
            this.textBoxDecoderImageOverlap.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxDecoderImageOverlap_Validating);
            this.textBoxDecoderImageOverlap.Validated += new System.EventHandler(this.textBoxDecoderImageOverlap_Validated);
            // 
            // textBoxCameraInterval
            // 
            this.textBoxCameraInterval.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxCameraInterval.Location = new System.Drawing.Point(248, 51);
            this.textBoxCameraInterval.Name = "textBoxCameraInterval";
            this.textBoxCameraInterval.Size = new System.Drawing.Size(108, 20);
            this.textBoxCameraInterval.TabIndex = 40;
            this.textBoxCameraInterval.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxCameraInterval_Validating);
            this.textBoxCameraInterval.Validated += new System.EventHandler(this.textBoxCameraInterval_Validated);
            // 
            // textBoxTransY
            // 
            this.textBoxTransY.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxTransY.Location = new System.Drawing.Point(248, 85);
            this.textBoxTransY.Name = "textBoxTransY";
            this.textBoxTransY.Size = new System.Drawing.Size(108, 20);
            this.textBoxTransY.TabIndex = 42;
            this.textBoxTransY.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxTransY_Validating);
            this.textBoxTransY.Validated += new System.EventHandler(this.textBoxTransY_Validated);
            // 
            // textBoxEncoderResolutionInMicrons
            // 
            this.textBoxEncoderResolution.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxEncoderResolution.Location = new System.Drawing.Point(248, 19);
            this.textBoxEncoderResolution.Name = "textBoxEncoderResolutionInMicrons";
            this.textBoxEncoderResolution.Size = new System.Drawing.Size(108, 20);
            this.textBoxEncoderResolution.TabIndex = 38;
            this.textBoxEncoderResolution.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxEncoderResolution_Validating);
            this.textBoxEncoderResolution.Validated += new System.EventHandler(this.textBoxEncoderResolution_Validated);
            // 
            // textBoxCustomTimeout
            // 
            this.textBoxCustomTimeout.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxCustomTimeout.Location = new System.Drawing.Point(248, 148);
            this.textBoxCustomTimeout.Name = "textBoxCustomTimeout";
            this.textBoxCustomTimeout.ReadOnly = true;
            this.textBoxCustomTimeout.CausesValidation = false;
            this.textBoxCustomTimeout.Size = new System.Drawing.Size(108, 20);
            this.textBoxCustomTimeout.TabIndex = 45;
            this.textBoxCustomTimeout.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxCustomTimeout_Validating);
            this.textBoxCustomTimeout.Validated += new System.EventHandler(this.textBoxCustomTimeout_Validated);
            // 
            // AdvancedDeviceSettingsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.checkBoxEnableUploadSlice);
            this.Controls.Add(this.checkBoxStitcherDiagnostics);
            this.Controls.Add(this.checkBoxProcessDiagnostics);
            this.Controls.Add(this.checkBoxCustomStitcherTimeout);
            this.Controls.Add(this.buttonLoadConfiguration);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.buttonLoadScript);
            this.Controls.Add(this.labelValidationErrors);
            this.Controls.Add(this.textBoxCustomTimeout);
            this.Controls.Add(this.labelEncoderResolution);
            this.Controls.Add(this.textBoxTransY);
            this.Controls.Add(this.labelStitcherTimeout);
            this.Controls.Add(this.textBoxDecoderImageOverlap);
            this.Controls.Add(this.labelDecoderImageOverlap);
            this.Controls.Add(this.textBoxCameraInterval);
            this.Controls.Add(this.labelScript);
            this.Controls.Add(this.textBoxEncoderResolution);
            this.Name = "AdvancedDeviceSettingsControl";
            this.Size = new System.Drawing.Size(385, 344);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ErrorProvider errorProvider;
        private Button buttonSave;
        private Button buttonLoadScript;
        private Button buttonLoadConfiguration;
        private CheckBox checkBoxEnableUploadSlice;
        private CheckBox checkBoxStitcherDiagnostics;
        private CheckBox checkBoxProcessDiagnostics;
        private CheckBox checkBoxCustomStitcherTimeout;
        private Label labelStitcherTimeout;
        private Label labelDecoderImageOverlap;
        private Label labelScript;
        private Label labelValidationErrors;
        private Label labelEncoderResolution;
        private TextBox textBoxDecoderImageOverlap;
        private TextBox textBoxCameraInterval;
        private TextBox textBoxTransY;
        private TextBox textBoxEncoderResolution;
        private TextBox textBoxCustomTimeout;

        private readonly DeviceDocument document;
        private readonly BottomScanCalibrator.BSCamera camera;

        private void textBoxDecoderImageOverlap_Validated(object sender, System.EventArgs e)
        {
            camera.Parameters.DecoderImageOverlap = int.Parse(textBoxDecoderImageOverlap.Text);
            camera.SetStitchingParams();
        }

        private void textBoxTransY_Validated(object sender, System.EventArgs e)
        {
            camera.Parameters.TransY = int.Parse(textBoxTransY.Text);
            camera.SetStitchingParams();
        }

        private void textBoxCustomTimeout_Validated(object sender, System.EventArgs e)
        {
            camera.Parameters.StitcherTimeoutMs = double.Parse(textBoxCustomTimeout.Text);
            camera.SetStitchingParams();
        }

        private void checkBoxStitcherDiagnostics_CheckedChanged(object sender, System.EventArgs e)
        {
            camera.Parameters.StitcherDiagnostics = GetCheckValue(checkBoxStitcherDiagnostics);
            camera.SetStitchingParams();
        }

        private void checkBoxProcessDiagnostics_CheckedChanged(object sender, System.EventArgs e)
        {
            camera.Parameters.ProcessDiagnostics = GetCheckValue(checkBoxProcessDiagnostics);
            camera.SetStitchingParams();
        }

        private void checkBoxEnableUploadSlice_CheckedChanged(object sender, System.EventArgs e)
        {
            camera.Parameters.EnableUploadSlice = GetCheckValue(checkBoxEnableUploadSlice);
            camera.SetStitchingParams();
        }

        private void checkBoxCustomStitcherTimeout_CheckedChanged(object sender, System.EventArgs e)
        {
            if (checkBoxCustomStitcherTimeout.Checked)
            {
                document.UseCustomStitcherTimeout = checkBoxCustomStitcherTimeout.Checked;
                textBoxCustomTimeout.ReadOnly = false;
                textBoxCustomTimeout.CausesValidation = checkBoxCustomStitcherTimeout.Checked;
            }
            else
            {
                textBoxCustomTimeout.ReadOnly = true;
                textBoxCustomTimeout.Text = camera.Parameters.StitcherTimeoutMs.ToString();
                document.UseCustomStitcherTimeout = checkBoxCustomStitcherTimeout.Checked;
                textBoxCustomTimeout.CausesValidation = checkBoxCustomStitcherTimeout.Checked;
            }
        }

        private static bool? GetCheckValue(CheckBox checkBox)
        {
            switch (checkBox.CheckState)
            {
                case CheckState.Unchecked:
                    return false;
                case CheckState.Checked:
                    return true;
            }
            return null;
        }

        private void textBoxCustomTimeout_Validating(object sender, CancelEventArgs e)
        {
            if (!double.TryParse(textBoxCustomTimeout.Text, out _))
            {
                errorProvider.SetError(textBoxCustomTimeout, "This value is not valid.");
                e.Cancel = true;
                return;
            }
            errorProvider.SetError(textBoxCustomTimeout, "");
        }

        private void textBoxEncoderResolution_Validating(object sender, CancelEventArgs e)
        {
            if (!double.TryParse(textBoxEncoderResolution.Text, out _))
            {
                e.Cancel = true;
                errorProvider.SetError(textBoxEncoderResolution, "This value is not valid.");
            }
            else
            {
                errorProvider.SetError(textBoxEncoderResolution, "");
            }
        }

        private void textBoxCameraInterval_Validating(object sender, CancelEventArgs e)
        {
            if (!double.TryParse(textBoxCameraInterval.Text, out _))
            {
                errorProvider.SetError(textBoxCameraInterval, "This value is not valid.");
                e.Cancel = true;
            }
            else
            {
                errorProvider.SetError(textBoxCameraInterval, "");
            }
        }

        private void textBoxEncoderResolution_Validated(object sender, System.EventArgs e) => camera.SetEncoderResolution((int)(double.Parse(textBoxEncoderResolution.Text) * 1000));

        private void textBoxTransY_Validating(object sender, CancelEventArgs e)
        {
            if (int.TryParse(textBoxTransY.Text, out _))
            {
                errorProvider.SetError(textBoxTransY, "");
            }
            else
            {
                e.Cancel = true;
                errorProvider.SetError(textBoxTransY, "This value is not valid.");
            }
        }

        private void textBoxCameraInterval_Validated(object sender, System.EventArgs e) => camera.SetCameraInterval((int)(double.Parse(textBoxCameraInterval.Text) * 1000));

        private void textBoxDecoderImageOverlap_Validating(object sender, CancelEventArgs e)
        {
            if (!int.TryParse(textBoxDecoderImageOverlap.Text, out _))
            {
                e.Cancel = true;
                errorProvider.SetError(textBoxDecoderImageOverlap, "This value is not valid.");
            }
            else
            {
                errorProvider.SetError(textBoxDecoderImageOverlap, "");
            }
        }

        private void buttonLoadScript_Click(object sender, System.EventArgs e)
        {
            using OpenFileDialog openFileDialog = new OpenFileDialog {
                InitialDirectory = "c:\\dist\\data\\scripts",
                RestoreDirectory = true,
                Title = "Load Bronze Bottom decoder script",
                DefaultExt = "*.xml",
                Filter = "Bronze Bottom script files (*.xml)|*.xml",
                FilterIndex = 0,
                CheckFileExists = true,
                CheckPathExists = true,
                Multiselect = false
            };
            if (openFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            try
            {
                camera.SetDecoderScript(File.ReadAllText(openFileDialog.FileName));
            }
            catch (Exception ex)
            {
                using (ErrorDialog errorDialog = new ErrorDialog(
                    "The scipt file failed to load; an empty script file was inserted instead",
                    ex.StackTrace,
                    BottomScanCalibrator.BSConstants.ErrorSeverity.Warn))
                {
                    errorDialog.ShowDialog();
                }
            }
        }

        private void buttonLoadConfiguration_Click(object sender, System.EventArgs e)
        {
            using OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = "c:\\dist\\data\\scripts";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Title = "Load device configuration";
            openFileDialog.FilterIndex = 0;
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.Multiselect = false;
            if (openFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            try
            {
                byte[] configuration = File.ReadAllBytes(openFileDialog.FileName);
                camera.Manager.ClearAll();
                camera.Manager.AddSettings(BottomScanCalibrator.TriggerType.NoChange, null, BottomScanCalibrator.IntervalMode.NoChange, BottomScanCalibrator.BSInputType.NoChange, BottomScanCalibrator.DelayType.NoChange, -1, -1, 0, 0, 0, -1, 0, 0, BottomScanCalibrator.Status.NoChange, BottomScanCalibrator.Status.NoChange, BottomScanCalibrator.Status.NoChange, 0.0, BottomScanCalibrator.HDRMode.NoChange, BottomScanCalibrator.ImageFormat.NoChange, BottomScanCalibrator.ImageSize.NoChange, BottomScanCalibrator.Status.NoChange, BottomScanCalibrator.Status.NoChange, 0, configuration, null, BottomScanCalibrator.Status.NoChange, BottomScanCalibrator.FormatMode.NoChange, null, BottomScanCalibrator.Status.NoChange, null, BottomScanCalibrator.MSMode.NoChange, null, BottomScanCalibrator.Status.NoChange, BottomScanCalibrator.Status.NoChange, BottomScanCalibrator.Status.NoChange);
                // Send them to camera
                camera.Manager.SendAll();
                camera.Parameters = new BottomScanCalibrator.Parameters.BSCameraParameters();
                // Refresh local parameters
                camera.RefreshCameraParams();
            }
            catch (Exception ex)
            {
                using (ErrorDialog errorDialog = new ErrorDialog(
                    "The Device configuration is not valid",
                    ex.StackTrace,
                    BottomScanCalibrator.BSConstants.ErrorSeverity.Critical))
                {
                    errorDialog.ShowDialog();
                }
                return;
            }
        }

        private void buttonSave_Click(object sender, System.EventArgs e)
        {
            try
            {
                camera.SaveConfig();
                camera.Reboot();
            }
            catch (TimeoutException)
            {
                MessageBox.Show("Can't save settings! Device " + camera.DeviceName,
                    "Save error", MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation);
                return;
            }
        }
    }
}
