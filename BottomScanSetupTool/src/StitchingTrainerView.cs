using System;
using System.Drawing;
using System.Windows.Forms;

namespace BottomScanSetupTool
{
    public class StitchingTrainerView : UserControl
    {
        int offsetFromOptimized;

        private System.ComponentModel.IContainer components = null;
        private Label RecommendedTransYLabel;
        private Label OptimizedTransyLabel;
        private Label ScoreTitle;
        private Label TransYTitle;
        private Label ScoreLabel;
        private Label SticherStatusLabel;

        public StitchingTrainerView()
        {
            InitializeComponent();
            offsetFromOptimized = 0;
        }

        public void PopulateData(BottomScanCalibrator.StitcherCalibrationResult calibrationResult, int currentTransY)
        {
            // A null result leaves every label and the stored distance as they were.
            if (calibrationResult != null)
            {
                RecommendedTransYLabel.Text = string.Format("{0}", calibrationResult.RecommendedTransY);
                OptimizedTransyLabel.Text = string.Format("{0}", currentTransY);
                SticherStatusLabel.Text = calibrationResult.Pass ? "PASS" : "FAIL";
                // FinalScore is taken as a fraction: 0.873 shows as "87.3%".
                ScoreLabel.Text = (calibrationResult.FinalScore * 100d).ToString("0.0") + "%";
                // Distance from the recommendation, ignoring sign: current 130 and recommended 145
                // give 15, as do 160 and 145.
                offsetFromOptimized = Math.Abs(currentTransY - calibrationResult.RecommendedTransY);
            }
        }

        public bool IsOkayToRunOptimized()
        {
            // Strictly under 20, so a distance of exactly 20 is refused. Before any non-null
            // PopulateData call the distance is 0, which passes.
            return offsetFromOptimized < 20;
        }

        public void SetOptimizedVisible(bool visible)
        {
            // ScoreTitle carries the "Recommended TransY:" caption, so it toggles with the
            // recommended value.
            ScoreTitle.Visible = visible;
            RecommendedTransYLabel.Visible = visible;
        }

        public void ClearOptimizedTransY()
        {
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

        private void InitializeComponent()
        {
            this.RecommendedTransYLabel = new Label();
            this.OptimizedTransyLabel = new Label();
            this.ScoreTitle = new Label();
            this.TransYTitle = new Label();
            this.ScoreLabel = new Label();
            this.SticherStatusLabel = new Label();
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
            // OptimizedTransyLabel
            // 
            this.OptimizedTransyLabel.AutoSize = true;
            this.OptimizedTransyLabel.Location = new Point(12, 52);
            this.OptimizedTransyLabel.Margin = new Padding(3, 6, 3, 0);
            this.OptimizedTransyLabel.Name = "OptimizedTransyLabel";
            this.OptimizedTransyLabel.Size = new Size(54, 13);
            this.OptimizedTransyLabel.TabIndex = 10;
            this.OptimizedTransyLabel.Text = "0";
            // 
            // ScoreTitle
            // 
            this.ScoreTitle.AutoSize = true;
            this.ScoreTitle.Location = new Point(0, 76);
            this.ScoreTitle.Name = "ScoreTitle";
            this.ScoreTitle.Size = new Size(89, 13);
            this.ScoreTitle.TabIndex = 9;
            this.ScoreTitle.Text = "Recommended TransY:";
            // 
            // TransYTitle
            // 
            this.TransYTitle.AutoSize = true;
            this.TransYTitle.Location = new Point(0, 33);
            this.TransYTitle.Name = "TransYTitle";
            this.TransYTitle.Size = new Size(77, 13);
            this.TransYTitle.TabIndex = 8;
            this.TransYTitle.Text = "Current TransY:";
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
            // SticherStatusLabel
            // 
            this.SticherStatusLabel.AutoSize = true;
            this.SticherStatusLabel.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.SticherStatusLabel.Location = new Point(-4, 0);
            this.SticherStatusLabel.Name = "SticherStatusLabel";
            this.SticherStatusLabel.Size = new Size(31, 20);
            this.SticherStatusLabel.TabIndex = 6;
            this.SticherStatusLabel.Text = "---";
            // 
            // StitchingTrainerView
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.RecommendedTransYLabel);
            this.Controls.Add(this.OptimizedTransyLabel);
            this.Controls.Add(this.ScoreTitle);
            this.Controls.Add(this.TransYTitle);
            this.Controls.Add(this.ScoreLabel);
            this.Controls.Add(this.SticherStatusLabel);
            this.Name = "StitchingTrainerView";
            this.Size = new Size(139, 108);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
