namespace BottomScanSetupTool
{
	partial class TrainingResultsView
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
      this.IgnoreAndContinueButton = new System.Windows.Forms.Button();
      this.ContinueTrainingButton = new System.Windows.Forms.Button();
      this.StitchersFlowLayout = new System.Windows.Forms.FlowLayoutPanel();
      this.CamGroupBox6 = new System.Windows.Forms.GroupBox();
      this.CamGroupBox5 = new System.Windows.Forms.GroupBox();
      this.CamGroupBox4 = new System.Windows.Forms.GroupBox();
      this.CamGroupBox3 = new System.Windows.Forms.GroupBox();
      this.CamGroupBox2 = new System.Windows.Forms.GroupBox();
      this.CamGroupBox1 = new System.Windows.Forms.GroupBox();
      this.ActionPanel = new System.Windows.Forms.FlowLayoutPanel();
      this.IgnoreButton = new System.Windows.Forms.Button();
      this.UsePerformButton = new System.Windows.Forms.Button();
      this.OptimizationGroupBox = new System.Windows.Forms.GroupBox();
      this.Camera6Trainer = new BottomScanSetupTool.StitchingTrainerView();
      this.Camera5Trainer = new BottomScanSetupTool.StitchingTrainerView();
      this.Camera4Trainer = new BottomScanSetupTool.StitchingTrainerView();
      this.Camera3Trainer = new BottomScanSetupTool.StitchingTrainerView();
      this.Camera2Trainer = new BottomScanSetupTool.StitchingTrainerView();
      this.Camera1Trainer = new BottomScanSetupTool.StitchingTrainerView();
      this.StitchersLabel = new System.Windows.Forms.Label();
      this.OptimizationsListGroupBox = new System.Windows.Forms.GroupBox();
      this.TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this.StitchersFlowLayout.SuspendLayout();
      this.CamGroupBox6.SuspendLayout();
      this.CamGroupBox5.SuspendLayout();
      this.CamGroupBox4.SuspendLayout();
      this.CamGroupBox3.SuspendLayout();
      this.CamGroupBox2.SuspendLayout();
      this.CamGroupBox1.SuspendLayout();
      this.ActionPanel.SuspendLayout();
      this.OptimizationGroupBox.SuspendLayout();
      this.OptimizationsListGroupBox.SuspendLayout();
      this.TableLayoutPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // IgnoreAndContinueButton
      // 
      this.IgnoreAndContinueButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.IgnoreAndContinueButton.Location = new System.Drawing.Point(12, 20);
      this.IgnoreAndContinueButton.Margin = new System.Windows.Forms.Padding(8);
      this.IgnoreAndContinueButton.Name = "IgnoreAndContinueButton";
      this.IgnoreAndContinueButton.Size = new System.Drawing.Size(156, 35);
      this.IgnoreAndContinueButton.TabIndex = 7;
      this.IgnoreAndContinueButton.Text = "Ignore&&&Continue";
      this.IgnoreAndContinueButton.UseVisualStyleBackColor = true;
      this.IgnoreAndContinueButton.Click += new System.EventHandler(this.IgnoreAndContinueButton_Click);
      // 
      // ContinueTrainingButton
      // 
      this.ContinueTrainingButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.ContinueTrainingButton.Location = new System.Drawing.Point(183, 20);
      this.ContinueTrainingButton.Margin = new System.Windows.Forms.Padding(8);
      this.ContinueTrainingButton.Name = "ContinueTrainingButton";
      this.ContinueTrainingButton.Size = new System.Drawing.Size(156, 35);
      this.ContinueTrainingButton.TabIndex = 6;
      this.ContinueTrainingButton.Text = "Accept Optimizations and &Continue Training";
      this.ContinueTrainingButton.UseVisualStyleBackColor = true;
      this.ContinueTrainingButton.Click += new System.EventHandler(this.ContinueTrainingButton_Click);
      // 
      // StitchersFlowLayout
      // 
      this.StitchersFlowLayout.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.StitchersFlowLayout.AutoSize = true;
      this.StitchersFlowLayout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.StitchersFlowLayout.Controls.Add(this.CamGroupBox3);
      this.StitchersFlowLayout.Controls.Add(this.CamGroupBox1);
      this.StitchersFlowLayout.Controls.Add(this.CamGroupBox2);
      this.StitchersFlowLayout.Controls.Add(this.CamGroupBox4);
      this.StitchersFlowLayout.Controls.Add(this.CamGroupBox5);
      this.StitchersFlowLayout.Controls.Add(this.CamGroupBox6);
      this.StitchersFlowLayout.Location = new System.Drawing.Point(3, 53);
      this.StitchersFlowLayout.MinimumSize = new System.Drawing.Size(0, 143);
      this.StitchersFlowLayout.Name = "StitchersFlowLayout";
      this.StitchersFlowLayout.Size = new System.Drawing.Size(960, 165);
      this.StitchersFlowLayout.TabIndex = 12;
      // 
      // CamGroupBox6
      // 
      this.CamGroupBox6.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
      this.CamGroupBox6.Controls.Add(this.Camera6Trainer);
      this.CamGroupBox6.Location = new System.Drawing.Point(793, 3);
      this.CamGroupBox6.MinimumSize = new System.Drawing.Size(150, 150);
      this.CamGroupBox6.Name = "CamGroupBox6";
      this.CamGroupBox6.Size = new System.Drawing.Size(152, 150);
      this.CamGroupBox6.TabIndex = 5;
      this.CamGroupBox6.TabStop = false;
      this.CamGroupBox6.Text = "CamGroupBox6";
      // 
      // CamGroupBox5
      // 
      this.CamGroupBox5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
      this.CamGroupBox5.Controls.Add(this.Camera5Trainer);
      this.CamGroupBox5.Location = new System.Drawing.Point(635, 3);
      this.CamGroupBox5.MinimumSize = new System.Drawing.Size(150, 150);
      this.CamGroupBox5.Name = "CamGroupBox5";
      this.CamGroupBox5.Size = new System.Drawing.Size(152, 150);
      this.CamGroupBox5.TabIndex = 4;
      this.CamGroupBox5.TabStop = false;
      this.CamGroupBox5.Text = "CamGroupBox5";
      // 
      // CamGroupBox4
      // 
      this.CamGroupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
      this.CamGroupBox4.Controls.Add(this.Camera4Trainer);
      this.CamGroupBox4.Location = new System.Drawing.Point(477, 3);
      this.CamGroupBox4.MinimumSize = new System.Drawing.Size(150, 150);
      this.CamGroupBox4.Name = "CamGroupBox4";
      this.CamGroupBox4.Size = new System.Drawing.Size(152, 150);
      this.CamGroupBox4.TabIndex = 3;
      this.CamGroupBox4.TabStop = false;
      this.CamGroupBox4.Text = "CamGroupBox4";
      // 
      // CamGroupBox3
      // 
      this.CamGroupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
      this.CamGroupBox3.Controls.Add(this.Camera3Trainer);
      this.CamGroupBox3.Location = new System.Drawing.Point(3, 3);
      this.CamGroupBox3.MinimumSize = new System.Drawing.Size(150, 150);
      this.CamGroupBox3.Name = "CamGroupBox3";
      this.CamGroupBox3.Size = new System.Drawing.Size(152, 150);
      this.CamGroupBox3.TabIndex = 2;
      this.CamGroupBox3.TabStop = false;
      this.CamGroupBox3.Text = "CamGroupBox3";
      // 
      // CamGroupBox2
      // 
      this.CamGroupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
      this.CamGroupBox2.Controls.Add(this.Camera2Trainer);
      this.CamGroupBox2.Location = new System.Drawing.Point(319, 3);
      this.CamGroupBox2.MinimumSize = new System.Drawing.Size(150, 150);
      this.CamGroupBox2.Name = "CamGroupBox2";
      this.CamGroupBox2.Size = new System.Drawing.Size(152, 150);
      this.CamGroupBox2.TabIndex = 1;
      this.CamGroupBox2.TabStop = false;
      this.CamGroupBox2.Text = "CamGroupBox2";
      // 
      // CamGroupBox1
      // 
      this.CamGroupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
      this.CamGroupBox1.Controls.Add(this.Camera1Trainer);
      this.CamGroupBox1.Location = new System.Drawing.Point(161, 3);
      this.CamGroupBox1.MinimumSize = new System.Drawing.Size(150, 150);
      this.CamGroupBox1.Name = "CamGroupBox1";
      this.CamGroupBox1.Size = new System.Drawing.Size(152, 150);
      this.CamGroupBox1.TabIndex = 0;
      this.CamGroupBox1.TabStop = false;
      this.CamGroupBox1.Text = "CamGroupBox1";
      // 
      // ActionPanel
      // 
      this.ActionPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.ActionPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ActionPanel.Controls.Add(this.OptimizationGroupBox);
      this.ActionPanel.Controls.Add(this.OptimizationsListGroupBox);
      this.ActionPanel.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
      this.ActionPanel.Location = new System.Drawing.Point(0, 221);
      this.ActionPanel.Margin = new System.Windows.Forms.Padding(0);
      this.ActionPanel.Name = "ActionPanel";
      this.ActionPanel.Size = new System.Drawing.Size(966, 80);
      this.ActionPanel.TabIndex = 13;
      // 
      // IgnoreButton
      // 
      this.IgnoreButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.IgnoreButton.Location = new System.Drawing.Point(10, 20);
      this.IgnoreButton.Margin = new System.Windows.Forms.Padding(8);
      this.IgnoreButton.Name = "IgnoreButton";
      this.IgnoreButton.Size = new System.Drawing.Size(156, 35);
      this.IgnoreButton.TabIndex = 8;
      this.IgnoreButton.Text = "Cancel Training";
      this.IgnoreButton.UseVisualStyleBackColor = true;
      this.IgnoreButton.Click += new System.EventHandler(this.IgnoreButton_Click);
      // 
      // UsePerformButton
      // 
      this.UsePerformButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.UsePerformButton.Location = new System.Drawing.Point(181, 20);
      this.UsePerformButton.Margin = new System.Windows.Forms.Padding(8);
      this.UsePerformButton.Name = "UsePerformButton";
      this.UsePerformButton.Size = new System.Drawing.Size(156, 35);
      this.UsePerformButton.TabIndex = 9;
      this.UsePerformButton.Text = "Finish Training and Use With Optimizations";
      this.UsePerformButton.UseVisualStyleBackColor = true;
      this.UsePerformButton.Click += new System.EventHandler(this.UsePerformButton_Click);
      // 
      // OptimizationGroupBox
      // 
      this.OptimizationGroupBox.Controls.Add(this.UsePerformButton);
      this.OptimizationGroupBox.Controls.Add(this.IgnoreAndContinueButton);
      this.OptimizationGroupBox.Location = new System.Drawing.Point(614, 2);
      this.OptimizationGroupBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
      this.OptimizationGroupBox.Name = "OptimizationGroupBox";
      this.OptimizationGroupBox.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
      this.OptimizationGroupBox.Size = new System.Drawing.Size(350, 66);
      this.OptimizationGroupBox.TabIndex = 0;
      this.OptimizationGroupBox.TabStop = false;
      this.OptimizationGroupBox.Text = "Optimization Run";
      // 
      // Camera6Trainer
      // 
      this.Camera6Trainer.AutoSize = true;
      this.Camera6Trainer.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.Camera6Trainer.Dock = System.Windows.Forms.DockStyle.Fill;
      this.Camera6Trainer.Location = new System.Drawing.Point(3, 16);
      this.Camera6Trainer.Margin = new System.Windows.Forms.Padding(4);
      this.Camera6Trainer.Name = "Camera6Trainer";
      this.Camera6Trainer.Size = new System.Drawing.Size(146, 131);
      this.Camera6Trainer.TabIndex = 0;
      // 
      // Camera5Trainer
      // 
      this.Camera5Trainer.AutoSize = true;
      this.Camera5Trainer.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.Camera5Trainer.Dock = System.Windows.Forms.DockStyle.Fill;
      this.Camera5Trainer.Location = new System.Drawing.Point(3, 16);
      this.Camera5Trainer.Margin = new System.Windows.Forms.Padding(4);
      this.Camera5Trainer.Name = "Camera5Trainer";
      this.Camera5Trainer.Size = new System.Drawing.Size(146, 131);
      this.Camera5Trainer.TabIndex = 0;
      // 
      // Camera4Trainer
      // 
      this.Camera4Trainer.AutoSize = true;
      this.Camera4Trainer.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.Camera4Trainer.Dock = System.Windows.Forms.DockStyle.Fill;
      this.Camera4Trainer.Location = new System.Drawing.Point(3, 16);
      this.Camera4Trainer.Margin = new System.Windows.Forms.Padding(4);
      this.Camera4Trainer.Name = "Camera4Trainer";
      this.Camera4Trainer.Size = new System.Drawing.Size(146, 131);
      this.Camera4Trainer.TabIndex = 0;
      // 
      // Camera3Trainer
      // 
      this.Camera3Trainer.AutoSize = true;
      this.Camera3Trainer.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.Camera3Trainer.Dock = System.Windows.Forms.DockStyle.Fill;
      this.Camera3Trainer.Location = new System.Drawing.Point(3, 16);
      this.Camera3Trainer.Margin = new System.Windows.Forms.Padding(4);
      this.Camera3Trainer.Name = "Camera3Trainer";
      this.Camera3Trainer.Size = new System.Drawing.Size(146, 131);
      this.Camera3Trainer.TabIndex = 0;
      // 
      // Camera2Trainer
      // 
      this.Camera2Trainer.AutoSize = true;
      this.Camera2Trainer.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.Camera2Trainer.Dock = System.Windows.Forms.DockStyle.Fill;
      this.Camera2Trainer.Location = new System.Drawing.Point(3, 16);
      this.Camera2Trainer.Margin = new System.Windows.Forms.Padding(4);
      this.Camera2Trainer.Name = "Camera2Trainer";
      this.Camera2Trainer.Size = new System.Drawing.Size(146, 131);
      this.Camera2Trainer.TabIndex = 0;
      // 
      // Camera1Trainer
      // 
      this.Camera1Trainer.AutoSize = true;
      this.Camera1Trainer.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.Camera1Trainer.Dock = System.Windows.Forms.DockStyle.Fill;
      this.Camera1Trainer.Location = new System.Drawing.Point(3, 16);
      this.Camera1Trainer.Margin = new System.Windows.Forms.Padding(4);
      this.Camera1Trainer.Name = "Camera1Trainer";
      this.Camera1Trainer.Size = new System.Drawing.Size(146, 131);
      this.Camera1Trainer.TabIndex = 0;
      // 
      // StitchersLabel
      // 
      this.StitchersLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.StitchersLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.StitchersLabel.Location = new System.Drawing.Point(3, 0);
      this.StitchersLabel.Name = "StitchersLabel";
      this.StitchersLabel.Size = new System.Drawing.Size(960, 50);
      this.StitchersLabel.TabIndex = 11;
      this.StitchersLabel.Text = "Training Complete";
      this.StitchersLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
      // 
      // OptimizationsListGroupBox
      // 
      this.OptimizationsListGroupBox.Controls.Add(this.IgnoreButton);
      this.OptimizationsListGroupBox.Controls.Add(this.ContinueTrainingButton);
      this.OptimizationsListGroupBox.Location = new System.Drawing.Point(260, 2);
      this.OptimizationsListGroupBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
      this.OptimizationsListGroupBox.Name = "OptimizationsListGroupBox";
      this.OptimizationsListGroupBox.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
      this.OptimizationsListGroupBox.Size = new System.Drawing.Size(350, 66);
      this.OptimizationsListGroupBox.TabIndex = 1;
      this.OptimizationsListGroupBox.TabStop = false;
      this.OptimizationsListGroupBox.Text = "Before Checkpoint";
      // 
      // TableLayoutPanel
      // 
      this.TableLayoutPanel.ColumnCount = 1;
      this.TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.TableLayoutPanel.Controls.Add(this.StitchersFlowLayout, 0, 1);
      this.TableLayoutPanel.Controls.Add(this.ActionPanel, 0, 2);
      this.TableLayoutPanel.Controls.Add(this.StitchersLabel, 0, 0);
      this.TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
      this.TableLayoutPanel.Name = "TableLayoutPanel";
      this.TableLayoutPanel.RowCount = 3;
      this.TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
      this.TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 80F));
      this.TableLayoutPanel.Size = new System.Drawing.Size(966, 301);
      this.TableLayoutPanel.TabIndex = 14;
      // 
      // TrainingResultsView
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSize = true;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;
      this.ClientSize = new System.Drawing.Size(966, 301);
      this.Controls.Add(this.TableLayoutPanel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.Icon = global::BottomScanSetupTool.Properties.Resources.Icon;
      this.MinimumSize = new System.Drawing.Size(776, 340);
      this.Name = "TrainingResultsView";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "BackOut Calibration";
      this.CamGroupBox1.ResumeLayout(false);
      this.CamGroupBox1.PerformLayout();
      this.StitchersFlowLayout.ResumeLayout(false);
      this.CamGroupBox2.ResumeLayout(false);
      this.CamGroupBox2.PerformLayout();
      this.CamGroupBox3.ResumeLayout(false);
      this.CamGroupBox3.PerformLayout();
      this.CamGroupBox4.ResumeLayout(false);
      this.CamGroupBox4.PerformLayout();
      this.CamGroupBox5.ResumeLayout(false);
      this.CamGroupBox5.PerformLayout();
      this.CamGroupBox6.ResumeLayout(false);
      this.CamGroupBox6.PerformLayout();
      this.ActionPanel.ResumeLayout(false);
      this.OptimizationGroupBox.ResumeLayout(false);
      this.OptimizationsListGroupBox.ResumeLayout(false);
      this.TableLayoutPanel.ResumeLayout(false);
      this.TableLayoutPanel.PerformLayout();
      this.ResumeLayout(false);

		}

    #endregion

    private System.Windows.Forms.Button IgnoreAndContinueButton;
		private System.Windows.Forms.Button ContinueTrainingButton;
		private System.Windows.Forms.FlowLayoutPanel StitchersFlowLayout;
		private System.Windows.Forms.GroupBox CamGroupBox6;
		private System.Windows.Forms.GroupBox CamGroupBox5;
		private System.Windows.Forms.GroupBox CamGroupBox4;
		private System.Windows.Forms.GroupBox CamGroupBox3;
		private System.Windows.Forms.GroupBox CamGroupBox2;
		private System.Windows.Forms.GroupBox CamGroupBox1;
		private System.Windows.Forms.FlowLayoutPanel ActionPanel;
		private System.Windows.Forms.Button IgnoreButton;
		private System.Windows.Forms.Button UsePerformButton;
		private System.Windows.Forms.GroupBox OptimizationGroupBox;
		private StitchingTrainerView Camera6Trainer;
		private StitchingTrainerView Camera5Trainer;
		private StitchingTrainerView Camera4Trainer;
		private StitchingTrainerView Camera3Trainer;
		private StitchingTrainerView Camera2Trainer;
		private StitchingTrainerView Camera1Trainer;
		private System.Windows.Forms.Label StitchersLabel;
		private System.Windows.Forms.GroupBox OptimizationsListGroupBox;
		private System.Windows.Forms.TableLayoutPanel TableLayoutPanel;
	}
}
