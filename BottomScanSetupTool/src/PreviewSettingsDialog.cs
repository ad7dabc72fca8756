/*
 * Shows a read-only summary of scan settings before capture and asks the user to confirm them. The
 * constructor fills the designer's value labels from the system parameters and works out an
 * encoder tick count once for two captions. It then builds one tab per camera key, each holding
 * that camera's parameters as indented JSON text and a grid of its calibration checks. Nothing
 * here writes back to the parameters; the only output is DialogResult, which the caller reads
 * after the form closes, and OK can only be chosen once the confirmation checkbox is ticked.
 */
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
    /// <summary>
    /// All run-time content is built in the constructor; after InitializeComponent lays out the
    /// fields below, only the value labels, two captions and the tab pages change.
    /// </summary>
    public class PreviewSettingsDialog : Form
    {
        /// <summary>
        /// Stays null because InitializeComponent never adds anything to it, which is why Dispose
        /// checks it before use.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Label AcqIntervalUmLabel;
        private Label EncoderResolutionLabel;
        private Label ExposureUsLabel;
        private Label DecoderTimeoutMsLabel;
        private Label FovHeightPxLabel;
        private Label MaxEncoderRateLabel;
        private Label FovHeightValueLabel;
        private Label AcqIntervalValueLabel;
        private Label EncoderResolutionValueLabel;
        private Label ExposureValueLabel;
        private Label DecoderTimeoutValueLabel;
        private Label DecoderSettingsLabel;
        private Button cancelButton;
        private Button okButton;
        private Label MinEncoderPosLabel;
        /// <summary>
        /// Holds one page per camera key, filled in the dictionary's enumeration order.
        /// </summary>
        private TabControl PreviewTab;
        private TabPage DecoderTab;
        private CheckBox autoTuneCheckBox;

        public PreviewSettingsDialog(BSSystemParameters systemParameters, Dictionary<string, BSCameraParameters> cameraParameters, Dictionary<string, List<CalibrationCheck>> calibrationChecks)
        {
            // Must run first, because every statement after it writes into controls that it
            // creates.
            InitializeComponent();

            // Designer adds a placeholder DecoderTab; it is removed here so only the per-camera
            // tabs built below are shown.
            PreviewTab.TabPages.Clear();

            // ConvertMmToEncoderTicks truncates any fractional tick count, so the value shown in
            // both texts below is rounded toward zero; the cast to int shows it as a number.
            int encoderTicks = (int)EncoderUtilities.ConvertMmToEncoderTicks(systemParameters.EncoderResolution_mm);

            // AcqInterval_um is shown in micrometres, as its caption says.
            AcqIntervalValueLabel.Text = systemParameters.AcqInterval_um.ToString();
            // N6 gives six decimals with the current culture's separators; for example 0.0125 is
            // shown as 0.012500.
            EncoderResolutionValueLabel.Text = systemParameters.EncoderResolution_mm.ToString("N6");
            ExposureValueLabel.Text = systemParameters.Exposure_us.ToString();
            // Decoder overlap comes from whichever camera enumerates first; First() throws if
            // cameraParameters is empty, and a null overlap falls back to the type's default.
            var decoderOverlap = cameraParameters.First().Value.DecoderImageOverlap;
            // The timeout is not stored but computed by GetDecoderTimeout_ms from the overlap
            // value taken above.
            DecoderTimeoutValueLabel.Text = systemParameters.GetDecoderTimeout_ms(decoderOverlap.GetValueOrDefault()).ToString();
            FovHeightValueLabel.Text = systemParameters.FoVHeight_px.ToString();
            // The designer caption is replaced by the same text plus the tick count, so a count of
            // 120 ends the label with "= 120".
            MinEncoderPosLabel.Text = $"Min Encoder Pos To Resume Capture (Encoder Ticks) = {encoderTicks}";
            // The same tick count goes into the confirmation checkbox caption, replacing its
            // designer placeholder text.
            autoTuneCheckBox.Text = $"Auto Adjust Freerun Encoder Ticks To Pause Capture (Max Missed Encoder Ticks = {encoderTicks}";


            //Create a tab for each camera
            foreach (KeyValuePair<string, BSCameraParameters> camera in cameraParameters)
            {
                //Create a tab page
                TabPage tabPage = new TabPage(camera.Key);
                // The tab text is the camera key, which is also the key used below to look up that
                // camera's checks.
                PreviewTab.TabPages.Add(tabPage);

                // Top-down without wrapping stacks the JSON label above the checks table in a
                // single column; AutoScroll adds a scrollbar when that column outgrows the tab.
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
                    // The sender is always the panel itself, since this handler is attached only
                    // to layoutPanel.
                    FlowLayoutPanel panel = (FlowLayoutPanel)s;
                    // Guard keeps the handler from indexing into an empty control collection.
                    if (panel.Controls.Count > 0)
                    {
                        // Example: a client width of 357 pixels with the 3-pixel margins set above
                        // gives a spacer width of 357 - 3 - 3 = 351.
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
                // A Label shows the JSON as plain text that cannot be edited.
                Label jsonReadOnly = new Label()
                {
                    Text = jsonCopy.ToString(),
                    BackColor = SystemColors.Control,
                    BorderStyle = BorderStyle.FixedSingle,
                    AutoSize = true,
                    Dock = DockStyle.Fill
                };
                layoutPanel.Controls.Add(jsonReadOnly);

                // Columns split 40/40/20 between check type, severity and the fix button; the
                // header label added next has no cell given, so it takes the first free cell, row
                // 0 column 0.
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
                    // Column 0 holds the check type and column 1 its severity, both shown through
                    // ToString.
                    table.Controls.Add(new Label() { Text = check.Type.ToString(), Font = new Font(FontFamily.GenericSansSerif, 9) }, 0, table.RowCount - 1);
                    table.Controls.Add(new Label() { Text = check.Severity.ToString(), Font = new Font(FontFamily.GenericSansSerif, 9) }, 1, table.RowCount - 1);
                    // Only checks whose severity is not Pass get a fix button in column 2, so that
                    // column stays empty for passing checks.
                    if (check.Severity != CalibrationCheckSeverity.Pass)
                    {
                        // The margin is cleared so the button fits the narrow 20 percent column
                        // without extra spacing.
                        var correctiveActionButton = new Button() { Text = "How to fix?", Margin = Padding.Empty };
                        // The lambda captures the loop variable; foreach gives a fresh variable
                        // per pass, so each button shows its own check's action.
                        correctiveActionButton.Click += (sender, args) =>
                        {
                            // GetCorrectiveAction is called on each click, not when the button is
                            // built, so the text is fetched only when asked for.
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
            // Cancel is enabled from the start, so the user can always leave without confirming.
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
            // Managed components are disposed only on the Dispose() path, not when called from a
            // finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // The base Form dispose runs on both paths, after this class's own cleanup.
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.AcqIntervalUmLabel = new System.Windows.Forms.Label();
            this.EncoderResolutionLabel = new System.Windows.Forms.Label();
            this.ExposureUsLabel = new System.Windows.Forms.Label();
            this.DecoderTimeoutMsLabel = new System.Windows.Forms.Label();
            this.FovHeightPxLabel = new System.Windows.Forms.Label();
            this.MaxEncoderRateLabel = new System.Windows.Forms.Label();
            this.FovHeightValueLabel = new System.Windows.Forms.Label();
            this.AcqIntervalValueLabel = new System.Windows.Forms.Label();
            this.EncoderResolutionValueLabel = new System.Windows.Forms.Label();
            this.ExposureValueLabel = new System.Windows.Forms.Label();
            this.DecoderTimeoutValueLabel = new System.Windows.Forms.Label();
            this.DecoderSettingsLabel = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.MinEncoderPosLabel = new System.Windows.Forms.Label();
            this.PreviewTab = new System.Windows.Forms.TabControl();
            this.DecoderTab = new System.Windows.Forms.TabPage();
            this.autoTuneCheckBox = new System.Windows.Forms.CheckBox();
            this.PreviewTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // AcqIntervalUmLabel
            // 
            this.AcqIntervalUmLabel.AutoSize = true;
            this.AcqIntervalUmLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AcqIntervalUmLabel.Location = new System.Drawing.Point(11, 34);
            this.AcqIntervalUmLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 15);
            this.AcqIntervalUmLabel.Name = "AcqIntervalUmLabel";
            this.AcqIntervalUmLabel.Size = new System.Drawing.Size(166, 17);
            this.AcqIntervalUmLabel.TabIndex = 1;
            this.AcqIntervalUmLabel.Text = "Acq Interval Um (um/pulse)";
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
            // DecoderTimeoutMsLabel
            // 
            this.DecoderTimeoutMsLabel.AutoSize = true;
            this.DecoderTimeoutMsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DecoderTimeoutMsLabel.Location = new System.Drawing.Point(11, 118);
            this.DecoderTimeoutMsLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 15);
            this.DecoderTimeoutMsLabel.Name = "DecoderTimeoutMsLabel";
            this.DecoderTimeoutMsLabel.Size = new System.Drawing.Size(143, 17);
            this.DecoderTimeoutMsLabel.TabIndex = 4;
            this.DecoderTimeoutMsLabel.Text = "Decoder Timeout (ms)";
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
            // FovHeightValueLabel
            // 
            this.FovHeightValueLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.FovHeightValueLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FovHeightValueLabel.Location = new System.Drawing.Point(317, 146);
            this.FovHeightValueLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 15);
            this.FovHeightValueLabel.Name = "FovHeightValueLabel";
            this.FovHeightValueLabel.Size = new System.Drawing.Size(58, 17);
            this.FovHeightValueLabel.TabIndex = 11;
            this.FovHeightValueLabel.Text = "-";
            this.FovHeightValueLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // AcqIntervalValueLabel
            // 
            this.AcqIntervalValueLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.AcqIntervalValueLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AcqIntervalValueLabel.Location = new System.Drawing.Point(317, 34);
            this.AcqIntervalValueLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 15);
            this.AcqIntervalValueLabel.Name = "AcqIntervalValueLabel";
            this.AcqIntervalValueLabel.Size = new System.Drawing.Size(58, 17);
            this.AcqIntervalValueLabel.TabIndex = 12;
            this.AcqIntervalValueLabel.Text = "-";
            this.AcqIntervalValueLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // EncoderResolutionValueLabel
            // 
            this.EncoderResolutionValueLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.EncoderResolutionValueLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.EncoderResolutionValueLabel.Location = new System.Drawing.Point(317, 62);
            this.EncoderResolutionValueLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 15);
            this.EncoderResolutionValueLabel.Name = "EncoderResolutionValueLabel";
            this.EncoderResolutionValueLabel.Size = new System.Drawing.Size(58, 17);
            this.EncoderResolutionValueLabel.TabIndex = 13;
            this.EncoderResolutionValueLabel.Text = "-";
            this.EncoderResolutionValueLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // ExposureValueLabel
            // 
            this.ExposureValueLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ExposureValueLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ExposureValueLabel.Location = new System.Drawing.Point(317, 90);
            this.ExposureValueLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 15);
            this.ExposureValueLabel.Name = "ExposureValueLabel";
            this.ExposureValueLabel.Size = new System.Drawing.Size(58, 17);
            this.ExposureValueLabel.TabIndex = 14;
            this.ExposureValueLabel.Text = "-";
            this.ExposureValueLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // DecoderTimeoutValueLabel
            // 
            this.DecoderTimeoutValueLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.DecoderTimeoutValueLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DecoderTimeoutValueLabel.Location = new System.Drawing.Point(317, 118);
            this.DecoderTimeoutValueLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 15);
            this.DecoderTimeoutValueLabel.Name = "DecoderTimeoutValueLabel";
            this.DecoderTimeoutValueLabel.Size = new System.Drawing.Size(58, 17);
            this.DecoderTimeoutValueLabel.TabIndex = 15;
            this.DecoderTimeoutValueLabel.Text = "-";
            this.DecoderTimeoutValueLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // DecoderSettingsLabel
            // 
            this.DecoderSettingsLabel.AutoSize = true;
            this.DecoderSettingsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DecoderSettingsLabel.Location = new System.Drawing.Point(11, 174);
            this.DecoderSettingsLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 15);
            this.DecoderSettingsLabel.Name = "DecoderSettingsLabel";
            this.DecoderSettingsLabel.Size = new System.Drawing.Size(125, 17);
            this.DecoderSettingsLabel.TabIndex = 18;
            this.DecoderSettingsLabel.Text = "Decoder Settings";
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
            // MinEncoderPosLabel
            // 
            this.MinEncoderPosLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.MinEncoderPosLabel.AutoSize = true;
            this.MinEncoderPosLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MinEncoderPosLabel.ForeColor = System.Drawing.Color.FromArgb(192, 0, 0);
            this.MinEncoderPosLabel.Location = new System.Drawing.Point(12, 6);
            this.MinEncoderPosLabel.Name = "MinEncoderPosLabel";
            this.MinEncoderPosLabel.Size = new System.Drawing.Size(307, 15);
            this.MinEncoderPosLabel.TabIndex = 21;
            this.MinEncoderPosLabel.Text = "Min Encoder Pos To Resume Capture (Encoder Ticks)";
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
            this.Controls.Add(this.MinEncoderPosLabel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.DecoderSettingsLabel);
            this.Controls.Add(this.DecoderTimeoutValueLabel);
            this.Controls.Add(this.ExposureValueLabel);
            this.Controls.Add(this.EncoderResolutionValueLabel);
            this.Controls.Add(this.AcqIntervalValueLabel);
            this.Controls.Add(this.FovHeightValueLabel);
            this.Controls.Add(this.MaxEncoderRateLabel);
            this.Controls.Add(this.FovHeightPxLabel);
            this.Controls.Add(this.DecoderTimeoutMsLabel);
            this.Controls.Add(this.ExposureUsLabel);
            this.Controls.Add(this.EncoderResolutionLabel);
            this.Controls.Add(this.AcqIntervalUmLabel);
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
