/*
 * A WinForms control that shows a stitcher calibration result: pass or fail status, score as a
 * percentage, and the current and recommended TransY. PopulateData fills the labels and stores the
 * absolute distance between the two TransY values. IsOkayToRunOptimized reads only that stored
 * distance, so it answers for the latest non-null PopulateData call. SetOptimizedVisible and
 * ClearOptimizedTransY change only the recommended-value display, never the stored distance.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BottomScanSetupTool
{
    public class StitchingTrainerView : UserControl
    {
        /// <summary>
        /// Set only by PopulateData and read only by IsOkayToRunOptimized.
        /// </summary>
        int offsetFromRecommended;

        private System.ComponentModel.IContainer components = null;
        private Label RecommendedTransYLabel;
        private Label CurrentTransYLabel;
        private Label RecommendedTransYTitle;
        private Label CurrentTransYTitle;
        private Label ScoreLabel;
        private Label StitcherStatusLabel;

        public StitchingTrainerView()
        {
            InitializeComponent();
            offsetFromRecommended = 0;
        }

        public void PopulateData(BottomScanCalibrator.StitcherCalibrationResult calibrationResult, int currentTransY)
        {
            // A null result leaves every label and the stored distance as they were.
            if (calibrationResult != null)
            {
                RecommendedTransYLabel.Text = string.Format("{0}", calibrationResult.RecommendedTransY);
                CurrentTransYLabel.Text = string.Format("{0}", currentTransY);
                StitcherStatusLabel.Text = calibrationResult.Pass ? "PASS" : "FAIL";
                // FinalScore is taken as a fraction: 0.873 shows as "87.3%".
                ScoreLabel.Text = (calibrationResult.FinalScore * 100d).ToString("0.0") + "%";
                // Distance from the recommendation, ignoring sign: current 130 and recommended 145
                // give 15, as do 160 and 145.
                offsetFromRecommended = Math.Abs(currentTransY - calibrationResult.RecommendedTransY);
            }
        }

        public bool IsOkayToRunOptimized()
        {
            // Strictly under 20, so a distance of exactly 20 is refused. Before any non-null
            // PopulateData call the distance is 0, which passes.
            return offsetFromRecommended < 20;
        }

        public void SetOptimizedVisible(bool visible)
        {
            // RecommendedTransYTitle carries the "Recommended TransY:" caption, so it toggles
            // with the recommended value.
            RecommendedTransYTitle.Visible = visible;
            RecommendedTransYLabel.Visible = visible;
        }

        public void ClearOptimizedTransY()
        {
            // The stored distance is left untouched, so IsOkayToRunOptimized still reflects the
            // last populated result.
            RecommendedTransYLabel.Text = "";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// ScoreLabel has a fixed 76-pixel width with top-right alignment, so the percentage stays
        /// right-aligned as its digits change.
        /// </summary>
        private void InitializeComponent()
        {
            this.RecommendedTransYLabel = new Label();
            this.CurrentTransYLabel = new Label();
            this.RecommendedTransYTitle = new Label();
            this.CurrentTransYTitle = new Label();
            this.ScoreLabel = new Label();
            this.StitcherStatusLabel = new Label();
            this.SuspendLayout();
            // 
            // RecommendedTransYLabel
            // 
            this.RecommendedTransYLabel.AutoSize = true;
            this.RecommendedTransYLabel.Location = new Point(12, 95);
            this.RecommendedTransYLabel.Margin = new Padding(3, 6, 3, 0);
            this.RecommendedTransYLabel.Name = "RecommendedTransYLabel";
            this.RecommendedTransYLabel.Size = new Size(54, 13);
            this.RecommendedTransYLabel.TabIndex = 11;
            this.RecommendedTransYLabel.Text = "0";
            // 
            // CurrentTransYLabel
            // 
            this.CurrentTransYLabel.AutoSize = true;
            this.CurrentTransYLabel.Location = new Point(12, 52);
            this.CurrentTransYLabel.Margin = new Padding(3, 6, 3, 0);
            this.CurrentTransYLabel.Name = "CurrentTransYLabel";
            this.CurrentTransYLabel.Size = new Size(54, 13);
            this.CurrentTransYLabel.TabIndex = 10;
            this.CurrentTransYLabel.Text = "0";
            // 
            // RecommendedTransYTitle
            // 
            this.RecommendedTransYTitle.AutoSize = true;
            this.RecommendedTransYTitle.Location = new Point(0, 76);
            this.RecommendedTransYTitle.Name = "RecommendedTransYTitle";
            this.RecommendedTransYTitle.Size = new Size(89, 13);
            this.RecommendedTransYTitle.TabIndex = 9;
            this.RecommendedTransYTitle.Text = "Recommended TransY:";
            // 
            // CurrentTransYTitle
            // 
            this.CurrentTransYTitle.AutoSize = true;
            this.CurrentTransYTitle.Location = new Point(0, 33);
            this.CurrentTransYTitle.Name = "CurrentTransYTitle";
            this.CurrentTransYTitle.Size = new Size(77, 13);
            this.CurrentTransYTitle.TabIndex = 8;
            this.CurrentTransYTitle.Text = "Current TransY:";
            // 
            // ScoreLabel
            // 
            this.ScoreLabel.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.ScoreLabel.Location = new Point(60, 3);
            this.ScoreLabel.Name = "ScoreLabel";
            this.ScoreLabel.Size = new Size(76, 17);
            this.ScoreLabel.TabIndex = 7;
            this.ScoreLabel.Text = "0.0%";
            this.ScoreLabel.TextAlign = ContentAlignment.TopRight;
            // 
            // StitcherStatusLabel
            // 
            this.StitcherStatusLabel.AutoSize = true;
            this.StitcherStatusLabel.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.StitcherStatusLabel.Location = new Point(-4, 0);
            this.StitcherStatusLabel.Name = "StitcherStatusLabel";
            this.StitcherStatusLabel.Size = new Size(31, 20);
            this.StitcherStatusLabel.TabIndex = 6;
            this.StitcherStatusLabel.Text = "---";
            // 
            // StitchingTrainerView
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.RecommendedTransYLabel);
            this.Controls.Add(this.CurrentTransYLabel);
            this.Controls.Add(this.RecommendedTransYTitle);
            this.Controls.Add(this.CurrentTransYTitle);
            this.Controls.Add(this.ScoreLabel);
            this.Controls.Add(this.StitcherStatusLabel);
            this.Name = "StitchingTrainerView";
            this.Size = new Size(139, 108);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
