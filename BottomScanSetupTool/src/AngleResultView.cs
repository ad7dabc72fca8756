/*
 * A Windows Forms control that shows one calibrator result as a single bordered six-column row: a
 * title, then pan, tilt, roll, resolution and an overall result cell. ApplyCalibratorResult fills
 * the value labels. It then calls ResetFonts and UpdateLabel, so each cell ends up green or red
 * from the tolerance flags. ToImperial and ToMetric rewrite the resolution text in place and
 * record the unit in measurementSystem, which also decides whether the next result shows DPMM or
 * DPI. Both fonts are captured once in the constructor and shared by BoldTitle and the cell
 * colouring.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BottomScanSetupTool
{
    public class AngleResultView : UserControl
    {
        #region Nested Types
        /// <summary>
        /// Metric is the zero value, so a new control starts in metric until ToImperial is called.
        /// </summary>
        protected enum MeasurementSystem
        {
            Metric = 0,
            Imperial
        }
        #endregion

        #region Data Members
        /// <summary>
        /// Read by both unit switches, to skip a repeated conversion, and by ApplyCalibratorResult
        /// to choose DPMM or DPI.
        /// </summary>
        protected MeasurementSystem measurementSystem;
        /// <summary>
        /// Built once from the control's font and reused for the bold title and for every failing
        /// cell.
        /// </summary>
        protected  Font boldFont;
        protected  Font regularFont;

        private bool boldTitle;

        private IContainer components;
        protected Label labelRoll;
        protected Label labelTilt;
        protected Label labelPan;
        private Label labelTitle;
        protected Label labelDPU;
        private TableLayoutPanel tableLayoutPanel;
        protected Label lblAngleResult;
        #endregion

        #region Properties

        public string Title
        {
            get { return labelTitle.Text; }
            set { labelTitle.Text = value; }
        }
        /// <summary>
        /// Turning the title back to regular uses the control's font, not the 8.25 point font that
        /// InitializeComponent gave the title.
        /// </summary>
        public bool BoldTitle
        {
            get { return boldTitle; }
            set
            {
                // On the first set to false this returns early, so the title keeps the font
                // assigned in InitializeComponent.
                if (boldTitle == value) { return; }
                boldTitle = value;
                labelTitle.Font = value ? boldFont : regularFont;
            }
        }
        #endregion

        /// <summary>
        /// The fonts are read after InitializeComponent, so they reflect the control's font as the
        /// designer code leaves it.
        /// </summary>
        public AngleResultView()
        {
            InitializeComponent();
            regularFont = Font;
            boldFont = new Font(Font, FontStyle.Bold);
        }

        /// <summary>
        /// The ref parameter is never reassigned, so passing by reference changes nothing for the
        /// caller.
        /// </summary>
        protected void UpdateLabel(ref Label label, bool fail)
        {
            label.Font = fail    ? boldFont : regularFont;
            label.ForeColor = fail ? Color.Red : Color.Green;
        }

        /// <summary>
        /// Only the four value labels are reset; the title and the result cell keep their font and
        /// colour.
        /// </summary>
        public void ResetFonts()
        {
            labelTilt.Font   = regularFont;
            labelTilt.ForeColor = Color.Black;

            labelRoll.Font   = regularFont;
            labelRoll.ForeColor = Color.Black;

            labelPan.Font    = regularFont;
            labelPan.ForeColor = Color.Black;

            labelDPU.Font    = regularFont;
            labelDPU.ForeColor = Color.Black;
        }

        /// <summary>
        /// Only the text is cleared; colours and the current unit stay as they are, so a later unit
        /// switch finds nothing to parse.
        /// </summary>
        public void ResetLabels()
        {
            labelTilt.Text = "";
            labelRoll.Text = "";
            labelPan.Text = "";
            labelDPU.Text = "";
            lblAngleResult.Text = "";
        }

        public void ToImperial()
        {
            // The guard stops a second call from multiplying the resolution again.
            if (measurementSystem == MeasurementSystem.Imperial)
                return;

            // Parses with the current culture; text that does not parse (empty, or a value shown
            // with a different separator) is left as is while the unit still switches, so the
            // number and the unit can disagree.
            double resolution;
            if (double.TryParse(labelDPU.Text, out resolution))
            {
                // Per-mm to per-inch: 10 per mm becomes 254 per inch. The N2 format rounds to two
                // decimals and adds group separators, so each unit round trip can lose precision.
                labelDPU.Text = (resolution * BottomScanCalibrator.BSConstants.ResolutionConversionParam).ToString("N2");
            }
            measurementSystem = MeasurementSystem.Imperial;
        }
        /// <summary>
        /// Divides only when the current unit is Imperial. Calling it when already Metric leaves
        /// the text unchanged, which keeps a repeated call from shrinking the value again.
        /// </summary>
        public void ToMetric()
        {
            if (measurementSystem == MeasurementSystem.Imperial)
            {
                double resolution;
                if (double.TryParse(labelDPU.Text, out resolution))
                {
                    labelDPU.Text = (resolution / BottomScanCalibrator.BSConstants.ResolutionConversionParam).ToString("N2");
                }
            }
            measurementSystem = MeasurementSystem.Metric;
        }
        
        internal void ApplyCalibratorResult(BottomScanCalibrator.BSCalibratorResult result)
        {
            // A NaN pan clears pan, tilt and the resolution together; roll is checked on its own
            // below.
            if (double.IsNaN(result.Angles.Pan))
            {
                labelPan.Text = "";
                labelTilt.Text = "";
                labelDPU.Text = "";
            }
            else
            {
                // String.Format uses the current culture, the same culture double.TryParse reads
                // in the unit switches.
                labelPan.Text = String.Format("{0}", result.Angles.Pan);
                labelTilt.Text = String.Format("{0}", result.Angles.Tilt);
                // Takes DPMM or DPI raw in the current unit, without the N2 rounding that the unit
                // switches apply.
                labelDPU.Text = String.Format("{0}", measurementSystem == MeasurementSystem.Metric ? result.DPMM : result.DPI);
            }

            // Roll has its own NaN check, so it can show while pan and tilt are blank, or the
            // reverse.
            labelRoll.Text = double.IsNaN(result.Angles.ConveyorRoll) ? "" : String.Format("{0}", result.Angles.ConveyorRoll);

            // Resets every value label to black and regular first; UpdateLabel then recolours each
            // one green or red, so no colour from an earlier result is left behind.
            ResetFonts();
            UpdateLabel(ref labelPan, result.DeviceToleranceStatus.HasFlag(BottomScanCalibrator.BSToleranceStatus.FailPan));
            UpdateLabel(ref labelTilt, result.DeviceToleranceStatus.HasFlag(BottomScanCalibrator.BSToleranceStatus.FailTilt));
            UpdateLabel(ref labelRoll, result.DeviceToleranceStatus.HasFlag(BottomScanCalibrator.BSToleranceStatus.FailRoll));
            UpdateLabel(ref labelDPU, result.DeviceToleranceStatus.HasFlag(BottomScanCalibrator.BSToleranceStatus.FailResolution));
            // Any status other than Pass, including a mix of several fail flags, marks the result
            // cell as failed.
            UpdateLabel(ref lblAngleResult, result.DeviceToleranceStatus != BottomScanCalibrator.BSToleranceStatus.Pass);

            // The default status value shows no text, although the line above already coloured the
            // label red because the default is not Pass.
            lblAngleResult.Text = result.DeviceToleranceStatus == default(BottomScanCalibrator.BSToleranceStatus)
                ? ""
                : result.DeviceToleranceStatus == BottomScanCalibrator.BSToleranceStatus.Pass ? "Success" : "Failed";

        }

        #region Dispose
        /// <summary>
        /// The components container is disposed only on an explicit Dispose. The base class then
        /// disposes the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// The column widths are 132 + 4 × 63 + 61 = 445. Adding seven one-pixel cell borders gives
        /// 452, the panel and control width. Layout is suspended while the controls are set up and
        /// resumed once at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelRoll = new Label();
            this.labelTilt = new Label();
            this.labelPan = new Label();
            this.labelTitle = new Label();
            this.labelDPU = new Label();
            this.tableLayoutPanel = new TableLayoutPanel();
            this.lblAngleResult = new Label();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelRoll
            // 
            this.labelRoll.AutoSize = true;
            this.labelRoll.Dock = DockStyle.Fill;
            this.labelRoll.Location = new Point(265, 1);
            this.labelRoll.Name = ResourceStrings.StringLookup.GetString(132);
            this.labelRoll.Size = new Size(57, 28);
            this.labelRoll.TabIndex = 48;
            this.labelRoll.Text = ResourceStrings.StringLookup.GetString(154);
            this.labelRoll.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // labelTilt
            // 
            this.labelTilt.AutoSize = true;
            this.labelTilt.Dock = DockStyle.Fill;
            this.labelTilt.Location = new Point(201, 1);
            this.labelTilt.Name = ResourceStrings.StringLookup.GetString(164);
            this.labelTilt.Size = new Size(57, 28);
            this.labelTilt.TabIndex = 47;
            this.labelTilt.Text = ResourceStrings.StringLookup.GetString(154);
            this.labelTilt.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // labelPan
            // 
            this.labelPan.AutoSize = true;
            this.labelPan.Dock = DockStyle.Fill;
            this.labelPan.Location = new Point(137, 1);
            this.labelPan.Name = ResourceStrings.StringLookup.GetString(186);
            this.labelPan.Size = new Size(57, 28);
            this.labelPan.TabIndex = 46;
            this.labelPan.Text = ResourceStrings.StringLookup.GetString(154);
            this.labelPan.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.Dock = DockStyle.Fill;
            this.labelTitle.Font = new Font(ResourceStrings.StringLookup.GetString(0), 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelTitle.Location = new Point(4, 1);
            this.labelTitle.Name = ResourceStrings.StringLookup.GetString(206);
            this.labelTitle.Size = new Size(126, 28);
            this.labelTitle.TabIndex = 42;
            this.labelTitle.Text = ResourceStrings.StringLookup.GetString(226);
            this.labelTitle.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // labelDPU
            // 
            this.labelDPU.AutoSize = true;
            this.labelDPU.Dock = DockStyle.Fill;
            this.labelDPU.Location = new Point(329, 1);
            this.labelDPU.Name = ResourceStrings.StringLookup.GetString(240);
            this.labelDPU.Size = new Size(57, 28);
            this.labelDPU.TabIndex = 50;
            this.labelDPU.Text = ResourceStrings.StringLookup.GetString(154);
            this.labelDPU.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.AutoSize = false;
            this.tableLayoutPanel.CellBorderStyle = TableLayoutPanelCellBorderStyle.Single;
            this.tableLayoutPanel.ColumnCount = 6;
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 132F));
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 63F));
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 63F));
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 63F));
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 63F));
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 61F));
            this.tableLayoutPanel.Controls.Add(this.labelTitle, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.labelDPU, 4, 0);
            this.tableLayoutPanel.Controls.Add(this.labelPan, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.labelRoll, 3, 0);
            this.tableLayoutPanel.Controls.Add(this.labelTilt, 2, 0);
            this.tableLayoutPanel.Controls.Add(this.lblAngleResult, 5, 0);
            this.tableLayoutPanel.Dock = DockStyle.Fill;
            this.tableLayoutPanel.GrowStyle = TableLayoutPanelGrowStyle.AddColumns;
            this.tableLayoutPanel.Location = new Point(0, 0);
            this.tableLayoutPanel.Margin = new Padding(0);
            this.tableLayoutPanel.Name = ResourceStrings.StringLookup.GetString(260);
            this.tableLayoutPanel.RowCount = 1;
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel.Size = new Size(452, 30);
            this.tableLayoutPanel.TabIndex = 61;
            // 
            // lblAngleResult
            // 
            this.lblAngleResult.AutoSize = true;
            this.lblAngleResult.TextAlign = ContentAlignment.MiddleCenter;
            this.lblAngleResult.Location = new Point(393, 1);
            this.lblAngleResult.Dock = DockStyle.Fill;
            this.lblAngleResult.Name = ResourceStrings.StringLookup.GetString(304);
            this.lblAngleResult.Size = new Size(0, 17);
            this.lblAngleResult.TabIndex = 51;
            // 
            // AngleResultView
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tableLayoutPanel);
            this.Margin = new Padding(0);
            this.MinimumSize = new Size(451, 30);
            this.Name = ResourceStrings.StringLookup.GetString(336);
            this.Size = new Size(452, 30);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
