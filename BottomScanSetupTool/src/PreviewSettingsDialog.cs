using BottomScanCalibrator;
using BottomScanCalibrator.Parameters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BottomScanSetupTool
{
    public class PreviewSettingsDialog : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label AcqIntervalMsLabel;
        private Label EncoderResolutionLabel;
        private Label ExposureUsLabel;
        private Label LineSpacerICamCalLabel;
        private Label FovHeightPxLabel;
        private Label MaxEncoderRateLabel;
        private Label FovHeightLabel;
        private Label ImageScanResolutionLabel;
        private Label EncoderResLabel;
        private Label ExposureLabel;
        private Label LineSpacerICamLabel;
        private Label tabPageLabel;
        private Button cancelButton;
        private Button okButton;
        private Label CalibrationScanResolutionLabel;
        private TabControl PreviewTab;
        private TabPage DecoderTab;
        private CheckBox autoTuneCheckBox;

        public PreviewSettingsDialog(BSSystemParameters systemParameters, Dictionary<string, BSCameraParameters> cameraParameters, Dictionary<string, List<CalibrationCheck>> calibrationChecks)
        {
            InitializeComponent();

            // Designer adds a placeholder DecoderTab; it is removed here so only the per-camera
            // tabs built below are shown.
            PreviewTab.TabPages.Clear();

            // The cast to int truncates any fractional tick count, so the value shown in both
            // texts below is rounded toward zero.
            int LineSpacerICam = (int)EncoderUtilities.ConvertMmToEncoderTicks(systemParameters.EncoderResolution_mm);

            // AcqInterval_um is shown in micrometres, as its caption says.
            ImageScanResolutionLabel.Text = systemParameters.AcqInterval_um.ToString();
            EncoderResLabel.Text = systemParameters.EncoderResolution_mm.ToString("N6");
            ExposureLabel.Text = systemParameters.Exposure_us.ToString();
            // Decoder overlap comes from whichever camera enumerates first; First() throws if
            // cameraParameters is empty, and a null overlap falls back to the type's default.
            var DecoderOverlap = cameraParameters.First().Value.DecoderImageOverlap;
            LineSpacerICamLabel.Text = systemParameters.GetDecoderTimeout_ms(DecoderOverlap.GetValueOrDefault()).ToString();
            FovHeightLabel.Text = systemParameters.FoVHeight_px.ToString();
            CalibrationScanResolutionLabel.Text = $"Min Encoder Pos To Resume Capture (Encoder Ticks) = {LineSpacerICam}";
            autoTuneCheckBox.Text = $"Auto Adjust Freerun Encoder Ticks To Pause Capture (Max Missed Encoder Ticks = {LineSpacerICam}";


            //Create a tab for each camera
            foreach (KeyValuePair<string, BSCameraParameters> camera in cameraParameters)
            {
                //Create a tab page
                TabPage tabPage = new TabPage(camera.Key);
                PreviewTab.TabPages.Add(tabPage);

                FlowLayoutPanel layoutPanel = new FlowLayoutPanel()
                {
                    AutoScroll = true,
                    Margin = new Padding(3),
                    Dock = DockStyle.Fill,
                    FlowDirection = FlowDirection.TopDown,
                    BorderStyle = BorderStyle.FixedSingle,
                    WrapContents = false
                };
                //Add basic title
                layoutPanel.Controls.Add(new Panel() { Enabled = false, Height = 0 });
                // The zero-height first control is stretched to the panel's client width on every
                // resize; in a top-down, non-wrapping FlowLayoutPanel this sets the width that the
                // docked controls after it fill.
                layoutPanel.ClientSizeChanged += (s, e) =>
                {
                    FlowLayoutPanel panel = (FlowLayoutPanel)s;
                    // Guard keeps the handler from indexing into an empty control collection.
                    if (panel.Controls.Count > 0)
                    {
                        panel.Controls[0].Width = panel.ClientSize.Width - panel.Margin.Left - panel.Margin.Right;
                    }
                };
                tabPage.Controls.Add(layoutPanel);

                //Add the parameters
                JObject jsonCopy = JObject.Parse(camera.Value.GetJson());
                // The JSON is parsed into a separate copy so truncating these two arrays for
                // display leaves the camera parameters unchanged.
                jsonCopy.TruncateJsonValue("MaxBufferCount", 1);
                jsonCopy.TruncateJsonValue("MixedResolutionStripCount", 2);
                Label jsonReadOnly = new Label()
                {
                    Text = jsonCopy.ToString(),
                    BackColor = SystemColors.Control,
                    BorderStyle = BorderStyle.FixedSingle,
                    AutoSize = true,
                    Dock = DockStyle.Fill
                };
                layoutPanel.Controls.Add(jsonReadOnly);

                TableLayoutPanel table = new TableLayoutPanel()
                {
                    ColumnCount = 3,
                    RowCount = 1,
                    BackColor = SystemColors.Control,
                    BorderStyle = BorderStyle.FixedSingle,
                    AutoSize = true,
                    Dock = DockStyle.Fill,
                    RowStyles = { new RowStyle(SizeType.Percent, 50f) },
                    ColumnStyles = { new ColumnStyle(SizeType.Percent, 40f), new ColumnStyle(SizeType.Percent, 40f), new ColumnStyle(SizeType.Percent, 20f) }
                };
                //Add the calibration checks
                table.Controls.Add(new Label() { Text = "Scan Parameter Checks", Font = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Bold) });
                // The indexer throws KeyNotFoundException if a camera has no entry in
                // calibrationChecks, so both dictionaries must share the same keys.
                foreach (CalibrationCheck check in calibrationChecks[camera.Key])
                {
                    //Change the row count
                    table.RowCount += 1;
                    // Each check adds one row; its cells are placed at RowCount - 1, the row just
                    // added, after the header row 0.
                    table.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
                    table.Controls.Add(new Label() { Text = check.Type.ToString(), Font = new Font(FontFamily.GenericSansSerif, 9) }, 0, table.RowCount - 1);
                    table.Controls.Add(new Label() { Text = check.Severity.ToString(), Font = new Font(FontFamily.GenericSansSerif, 9) }, 1, table.RowCount - 1);
                    // Only checks whose severity is not Ok get a fix button in column 2, so that
                    // column stays empty for passing checks.
                    if (check.Severity != CalibrationCheckSeverity.Pass)
                    {
                        var correctiveActionButton = new Button() { Text = "How to fix?", Margin = Padding.Empty };
                        // The lambda captures the loop variable; foreach gives a fresh variable
                        // per pass, so each button shows its own check's action.
                        correctiveActionButton.Click += (sender, args) =>
                        {
                            MessageBox.Show(check.GetCorrectiveAction(), "Asterisk", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        };
                        table.Controls.Add(correctiveActionButton, 2, table.RowCount - 1);
                    }
                }
                //Finally, add the table to the tab page
                layoutPanel.Controls.Add(table);
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form already closes it; the explicit Close also
            // covers a modeless Show.
            DialogResult = DialogResult.OK;
            this.Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void autoTuneCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // OK is disabled in the designer and is enabled only while the confirmation box is
            // ticked, so the dialog cannot return OK without it.
            okButton.Enabled = autoTuneCheckBox.Checked;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            this.AcqIntervalMsLabel = new System.Windows.Forms.Label();
            this.EncoderResolutionLabel = new System.Windows.Forms.Label();
            this.ExposureUsLabel = new System.Windows.Forms.Label();
            this.LineSpacerICamCalLabel = new System.Windows.Forms.Label();
            this.FovHeightPxLabel = new System.Windows.Forms.Label();
            this.MaxEncoderRateLabel = new System.Windows.Forms.Label();
            this.FovHeightLabel = new System.Windows.Forms.Label();
            this.ImageScanResolutionLabel = new System.Windows.Forms.Label();
            this.EncoderResLabel = new System.Windows.Forms.Label();
            this.ExposureLabel = new System.Windows.Forms.Label();
            this.LineSpacerICamLabel = new System.Windows.Forms.Label();
            this.tabPageLabel = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.CalibrationScanResolutionLabel = new System.Windows.Forms.Label();
            this.PreviewTab = new System.Windows.Forms.TabControl();
            this.DecoderTab = new System.Windows.Forms.TabPage();
            this.autoTuneCheckBox = new System.Windows.Forms.CheckBox();
            this.PreviewTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // AcqIntervalMsLabel
            // 
            this.AcqIntervalMsLabel.AutoSize = true;
            this.AcqIntervalMsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AcqIntervalMsLabel.Location = new System.Drawing.Point(11, 34);
            this.AcqIntervalMsLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 15);
            this.AcqIntervalMsLabel.Name = "AcqIntervalMsLabel";
            this.AcqIntervalMsLabel.Size = new System.Drawing.Size(166, 17);
            this.AcqIntervalMsLabel.TabIndex = 1;
            this.AcqIntervalMsLabel.Text = "Acq Interval Um (um/pulse)";
            // 
            // EncoderResolutionLabel
            // 
            this.EncoderResolutionLabel.AutoSize = true;
            this.EncoderResolutionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.EncoderResolutionLabel.Location = new System.Drawing.Point(11, 62);
            this.EncoderResolutionLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 15);
            this.EncoderResolutionLabel.Name = "EncoderResolutionLabel";
            this.EncoderResolutionLabel.Size = new System.Drawing.Size(167, 17);
            this.EncoderResolutionLabel.TabIndex = 2;
            this.EncoderResolutionLabel.Text = "Encoder Resolution (mm)";
            // 
            // ExposureUsLabel
            // 
            this.ExposureUsLabel.AutoSize = true;
            this.ExposureUsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ExposureUsLabel.Location = new System.Drawing.Point(11, 90);
            this.ExposureUsLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 15);
            this.ExposureUsLabel.Name = "ExposureUsLabel";
            this.ExposureUsLabel.Size = new System.Drawing.Size(100, 17);
            this.ExposureUsLabel.TabIndex = 3;
            this.ExposureUsLabel.Text = "Exposure Time (us/px)";
            // 
            // LineSpacerICamCalLabel
            // 
            this.LineSpacerICamCalLabel.AutoSize = true;
            this.LineSpacerICamCalLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LineSpacerICamCalLabel.Location = new System.Drawing.Point(11, 118);
            this.LineSpacerICamCalLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 15);
            this.LineSpacerICamCalLabel.Name = "LineSpacerICamCalLabel";
            this.LineSpacerICamCalLabel.Size = new System.Drawing.Size(143, 17);
            this.LineSpacerICamCalLabel.TabIndex = 4;
            this.LineSpacerICamCalLabel.Text = "Decoder Timeout (ms)";
            // 
            // FovHeightPxLabel
            // 
            this.FovHeightPxLabel.AutoSize = true;
            this.FovHeightPxLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FovHeightPxLabel.Location = new System.Drawing.Point(11, 146);
            this.FovHeightPxLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 15);
            this.FovHeightPxLabel.Name = "FovHeightPxLabel";
            this.FovHeightPxLabel.Size = new System.Drawing.Size(160, 17);
            this.FovHeightPxLabel.TabIndex = 5;
            this.FovHeightPxLabel.Text = "FoV Height (px)";
            // 
            // MaxEncoderRateLabel
            // 
            this.MaxEncoderRateLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.MaxEncoderRateLabel.AutoSize = true;
            this.MaxEncoderRateLabel.Cursor = System.Windows.Forms.Cursors.Default;
            this.MaxEncoderRateLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MaxEncoderRateLabel.Location = new System.Drawing.Point(-12, 137);
            this.MaxEncoderRateLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 15);
            this.MaxEncoderRateLabel.Name = "MaxEncoderRateLabel";
            this.MaxEncoderRateLabel.Size = new System.Drawing.Size(0, 17);
            this.MaxEncoderRateLabel.TabIndex = 10;
            this.MaxEncoderRateLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // FovHeightLabel
            // 
            this.FovHeightLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.FovHeightLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FovHeightLabel.Location = new System.Drawing.Point(317, 146);
            this.FovHeightLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 15);
            this.FovHeightLabel.Name = "FovHeightLabel";
            this.FovHeightLabel.Size = new System.Drawing.Size(58, 17);
            this.FovHeightLabel.TabIndex = 11;
            this.FovHeightLabel.Text = "-";
            this.FovHeightLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // ImageScanResolutionLabel
            // 
            this.ImageScanResolutionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ImageScanResolutionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ImageScanResolutionLabel.Location = new System.Drawing.Point(317, 34);
            this.ImageScanResolutionLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 15);
            this.ImageScanResolutionLabel.Name = "ImageScanResolutionLabel";
            this.ImageScanResolutionLabel.Size = new System.Drawing.Size(58, 17);
            this.ImageScanResolutionLabel.TabIndex = 12;
            this.ImageScanResolutionLabel.Text = "-";
            this.ImageScanResolutionLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // EncoderResLabel
            // 
            this.EncoderResLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.EncoderResLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.EncoderResLabel.Location = new System.Drawing.Point(317, 62);
            this.EncoderResLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 15);
            this.EncoderResLabel.Name = "EncoderResLabel";
            this.EncoderResLabel.Size = new System.Drawing.Size(58, 17);
            this.EncoderResLabel.TabIndex = 13;
            this.EncoderResLabel.Text = "-";
            this.EncoderResLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // ExposureLabel
            // 
            this.ExposureLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ExposureLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ExposureLabel.Location = new System.Drawing.Point(317, 90);
            this.ExposureLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 15);
            this.ExposureLabel.Name = "ExposureLabel";
            this.ExposureLabel.Size = new System.Drawing.Size(58, 17);
            this.ExposureLabel.TabIndex = 14;
            this.ExposureLabel.Text = "-";
            this.ExposureLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // LineSpacerICamLabel
            // 
            this.LineSpacerICamLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.LineSpacerICamLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LineSpacerICamLabel.Location = new System.Drawing.Point(317, 118);
            this.LineSpacerICamLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 15);
            this.LineSpacerICamLabel.Name = "LineSpacerICamLabel";
            this.LineSpacerICamLabel.Size = new System.Drawing.Size(58, 17);
            this.LineSpacerICamLabel.TabIndex = 15;
            this.LineSpacerICamLabel.Text = "-";
            this.LineSpacerICamLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // tabPageLabel
            // 
            this.tabPageLabel.AutoSize = true;
            this.tabPageLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabPageLabel.Location = new System.Drawing.Point(11, 174);
            this.tabPageLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 15);
            this.tabPageLabel.Name = "tabPageLabel";
            this.tabPageLabel.Size = new System.Drawing.Size(125, 17);
            this.tabPageLabel.TabIndex = 18;
            this.tabPageLabel.Text = "Decoder Settings";
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cancelButton.Location = new System.Drawing.Point(152, 640);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(112, 25);
            this.cancelButton.TabIndex = 0;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Enabled = false;
            this.okButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.okButton.Location = new System.Drawing.Point(270, 640);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(112, 25);
            this.okButton.TabIndex = 20;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // CalibrationScanResolutionLabel
            // 
            this.CalibrationScanResolutionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.CalibrationScanResolutionLabel.AutoSize = true;
            this.CalibrationScanResolutionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CalibrationScanResolutionLabel.ForeColor = System.Drawing.Color.FromArgb(192, 0, 0);
            this.CalibrationScanResolutionLabel.Location = new System.Drawing.Point(12, 6);
            this.CalibrationScanResolutionLabel.Name = "CalibrationScanResolutionLabel";
            this.CalibrationScanResolutionLabel.Size = new System.Drawing.Size(307, 15);
            this.CalibrationScanResolutionLabel.TabIndex = 21;
            this.CalibrationScanResolutionLabel.Text = "Min Encoder Pos To Resume Capture (Encoder Ticks)";
            // 
            // PreviewTab
            // 
            this.PreviewTab.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.PreviewTab.Controls.Add(this.DecoderTab);
            this.PreviewTab.Location = new System.Drawing.Point(11, 197);
            this.PreviewTab.Name = "PreviewTab";
            this.PreviewTab.SelectedIndex = 0;
            this.PreviewTab.Size = new System.Drawing.Size(371, 391);
            this.PreviewTab.TabIndex = 23;
            // 
            // DecoderTab
            // 
            this.DecoderTab.Location = new System.Drawing.Point(4, 22);
            this.DecoderTab.Name = "DecoderTab";
            this.DecoderTab.Padding = new System.Windows.Forms.Padding(3);
            this.DecoderTab.Size = new System.Drawing.Size(363, 365);
            this.DecoderTab.TabIndex = 0;
            this.DecoderTab.Text = "DecoderTab";
            this.DecoderTab.UseVisualStyleBackColor = true;
            // 
            // autoTuneCheckBox
            // 
            this.autoTuneCheckBox.AutoSize = true;
            this.autoTuneCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.autoTuneCheckBox.Location = new System.Drawing.Point(11, 593);
            this.autoTuneCheckBox.Margin = new System.Windows.Forms.Padding(2);
            this.autoTuneCheckBox.Name = "autoTuneCheckBox";
            this.autoTuneCheckBox.Size = new System.Drawing.Size(549, 19);
            this.autoTuneCheckBox.TabIndex = 24;
            this.autoTuneCheckBox.Text = "checkBox1";
            this.autoTuneCheckBox.UseVisualStyleBackColor = true;
            this.autoTuneCheckBox.CheckedChanged += new System.EventHandler(this.autoTuneCheckBox_CheckedChanged);
            // 
            // PreviewSettingsDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(394, 677);
            this.Controls.Add(this.autoTuneCheckBox);
            this.Controls.Add(this.PreviewTab);
            this.Controls.Add(this.CalibrationScanResolutionLabel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.tabPageLabel);
            this.Controls.Add(this.LineSpacerICamLabel);
            this.Controls.Add(this.ExposureLabel);
            this.Controls.Add(this.EncoderResLabel);
            this.Controls.Add(this.ImageScanResolutionLabel);
            this.Controls.Add(this.FovHeightLabel);
            this.Controls.Add(this.MaxEncoderRateLabel);
            this.Controls.Add(this.FovHeightPxLabel);
            this.Controls.Add(this.LineSpacerICamCalLabel);
            this.Controls.Add(this.ExposureUsLabel);
            this.Controls.Add(this.EncoderResolutionLabel);
            this.Controls.Add(this.AcqIntervalMsLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximumSize = new System.Drawing.Size(800, 817);
            this.MinimumSize = new System.Drawing.Size(338, 457);
            this.Name = "PreviewSettingsDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Preview Settings";
            this.PreviewTab.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
