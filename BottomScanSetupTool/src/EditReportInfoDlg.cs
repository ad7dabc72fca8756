/*
 * Shows a report's site, line, user, comment and floor-anchoring fields for editing, and writes
 * them back to the ReportData passed in only when OK succeeds. The constructor copies the values
 * into the controls. Each required text box flags itself with an error icon when focus leaves it
 * empty. OK checks the required boxes, then UpdateReportData copies every control back,
 * DialogResult becomes OK and the form closes. A caller reads DialogResult to learn whether the
 * report was changed.
 */
using System;
using System.Windows.Forms;
using BottomScanSetupTool.Properties;

namespace BottomScanSetupTool
{
	public class EditReportInfoDlg : Form
	{
		/// <summary>
		/// reportData must not be null, because its properties are read straight away.
		/// </summary>
		public EditReportInfoDlg(ReportData reportData)
		{
			// Must run first, since the lines below write into controls that it creates.
			InitializeComponent();
			this.reportData = reportData;
			// Starts as Cancel so closing the window any way other than a successful OK reports
			// Cancel to the caller.
			DialogResult = DialogResult.Cancel;
			// A null value shows as an empty box, so it fails the required check on OK unless the
			// user types something.
			siteNameTextBox.Text = reportData.SiteName ?? "";
			siteLocationTextBox.Text = reportData.SiteLoc ?? "";
			lineNameTextBox.Text = reportData.LineName ?? "";
			lineLocationTextBox.Text = reportData.LineLoc ?? "";
			usernameTextBox.Text = reportData.Username ?? "";
			commentsTextBox.Text = reportData.Comments ?? "";
			// With no stored answer the designer default stays, so "No" is preselected and OK
			// starts enabled.
			if (reportData.WasSystemAnchoredToFloor.HasValue)
			{
				// Setting Checked fires AnchoredRadioButton_CheckedChanged, which sets the OK
				// button's state to match.
				anchoredYesRadioButton.Checked = reportData.WasSystemAnchoredToFloor == true;
				anchoredNoRadioButton.Checked = reportData.WasSystemAnchoredToFloor == false;
			}
		}

		/// <summary>
		/// Copies the text exactly as shown, so a report whose Comments was null gets an empty
		/// string after OK.
		/// </summary>
		private void UpdateReportData()
		{
			reportData.SiteName = siteNameTextBox.Text;
			reportData.SiteLoc = siteLocationTextBox.Text;
			reportData.LineName = lineNameTextBox.Text;
			reportData.LineLoc = lineLocationTextBox.Text;
			reportData.Username = usernameTextBox.Text;
			reportData.Comments = commentsTextBox.Text;
			// Saves false whenever "Yes" is unchecked; since one radio button is always checked
			// here, false means "No".
			reportData.WasSystemAnchoredToFloor = anchoredYesRadioButton.Checked;
		}

		private void OkButton_Click(object sender, System.EventArgs e)
		{
			// The && chain stops at the first empty field, so only that box gets an error icon and
			// later ones are not checked. Comments are optional.
			if (ValidateTextBox(lineLocationTextBox) && ValidateTextBox(siteLocationTextBox) && ValidateTextBox(siteNameTextBox) && ValidateTextBox(lineNameTextBox) && ValidateTextBox(usernameTextBox))
			{
				// The report is changed only after every required field passes; a failed check
				// leaves it untouched.
				UpdateReportData();
				DialogResult = DialogResult.OK;
				Close();
			}
			else
			{
				// The dialog stays open and DialogResult is still Cancel, so the user can correct
				// the empty field and press OK again.
				MessageBox.Show(Resources.Report_EnterError);
			}
		}

		/// <summary>
		/// Both radio buttons are wired here, so moving from No to Yes runs this once for each
		/// button.
		/// </summary>
		private void AnchoredRadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			// OK stays disabled until one of the anchored buttons is checked.
			if (anchoredYesRadioButton.Checked || anchoredNoRadioButton.Checked)
			{
				okButton.Enabled = true;
			}
			else
			{
				okButton.Enabled = false;
			}
		}

		/// <summary>
		/// The result is ignored and e.Cancel is never set, so focus may leave an empty field; only
		/// the icon shows.
		/// </summary>
		private void SiteNameTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ValidateTextBox(sender);
		}

		private void SiteLocationTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ValidateTextBox(sender);
		}

		private void LineNameTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ValidateTextBox(sender);
		}

		private void LineLocationTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ValidateTextBox(sender);
		}

		private void UsernameTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ValidateTextBox(sender);
		}

		/// <summary>
		/// Returns false with no icon when sender is not a TextBox. For example, "" sets the icon
		/// and returns false, while " " clears it and returns true.
		/// </summary>
		private bool ValidateTextBox(object sender)
		{
			TextBox textBox = sender as TextBox;
			if (textBox == null)
			{
				return false;
			}
			// Whitespace-only text counts as filled in.
			if (string.IsNullOrEmpty(textBox.Text))
			{
				errorProvider.SetIconAlignment(textBox, ErrorIconAlignment.MiddleRight);
				errorProvider.SetError(textBox, Resources.Report_Required);
				return false;
			}
			// An empty error string removes any icon that is showing.
			errorProvider.SetError(textBox, "");
			return true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// errorProvider was created inside components, so it is disposed here too.
				components?.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays the fields out in a 2-column, 4-row table. The last row is a fixed 95 pixels for
		/// the anchored group and OK, and the first three rows split the remaining height by
		/// percent.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			usernameGroupBox = new System.Windows.Forms.GroupBox();
			usernameTextBox = new System.Windows.Forms.TextBox();
			lineLocationGroupBox = new System.Windows.Forms.GroupBox();
			lineLocationTextBox = new System.Windows.Forms.TextBox();
			siteLocationGroupBox = new System.Windows.Forms.GroupBox();
			siteLocationTextBox = new System.Windows.Forms.TextBox();
			siteNameGroupBox = new System.Windows.Forms.GroupBox();
			siteNameTextBox = new System.Windows.Forms.TextBox();
			lineNameGroupBox = new System.Windows.Forms.GroupBox();
			lineNameTextBox = new System.Windows.Forms.TextBox();
			okButton = new System.Windows.Forms.Button();
			anchoredGroupBox = new System.Windows.Forms.GroupBox();
			anchoredFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
			anchoredYesRadioButton = new System.Windows.Forms.RadioButton();
			anchoredNoRadioButton = new System.Windows.Forms.RadioButton();
			commentsGroupBox = new System.Windows.Forms.GroupBox();
			commentsTextBox = new System.Windows.Forms.TextBox();
			errorProvider = new System.Windows.Forms.ErrorProvider(components);
			tableLayoutPanel.SuspendLayout();
			usernameGroupBox.SuspendLayout();
			lineLocationGroupBox.SuspendLayout();
			siteLocationGroupBox.SuspendLayout();
			siteNameGroupBox.SuspendLayout();
			lineNameGroupBox.SuspendLayout();
			anchoredGroupBox.SuspendLayout();
			anchoredFlowLayoutPanel.SuspendLayout();
			commentsGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(errorProvider)).BeginInit();
			SuspendLayout();
			tableLayoutPanel.ColumnCount = 2;
			tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50f));
			tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50f));
			tableLayoutPanel.Controls.Add(usernameGroupBox, 0, 2);
			tableLayoutPanel.Controls.Add(lineLocationGroupBox, 1, 1);
			tableLayoutPanel.Controls.Add(siteLocationGroupBox, 1, 0);
			tableLayoutPanel.Controls.Add(siteNameGroupBox, 0, 0);
			tableLayoutPanel.Controls.Add(lineNameGroupBox, 0, 1);
			tableLayoutPanel.Controls.Add(okButton, 1, 3);
			tableLayoutPanel.Controls.Add(anchoredGroupBox, 0, 3);
			tableLayoutPanel.Controls.Add(commentsGroupBox, 1, 2);
			tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			tableLayoutPanel.Margin = new System.Windows.Forms.Padding(4);
			tableLayoutPanel.Name = "tableLayoutPanel1";
			tableLayoutPanel.RowCount = 4;
			tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 32.08955f));
			tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 34.98233f));
			tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 32.86219f));
			tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 95f));
			tableLayoutPanel.Size = new System.Drawing.Size(627, 439);
			tableLayoutPanel.TabIndex = 0;
			usernameGroupBox.Controls.Add(usernameTextBox);
			usernameGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
			usernameGroupBox.Location = new System.Drawing.Point(3, 232);
			usernameGroupBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			usernameGroupBox.Name = "username";
			usernameGroupBox.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
			usernameGroupBox.Size = new System.Drawing.Size(307, 109);
			usernameGroupBox.TabIndex = 8;
			usernameGroupBox.TabStop = false;
			usernameGroupBox.Text = "USERNAME:";
			usernameTextBox.Location = new System.Drawing.Point(3, 17);
			usernameTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			usernameTextBox.Multiline = true;
			usernameTextBox.Name = "username";
			usernameTextBox.Size = new System.Drawing.Size(260, 88);
			usernameTextBox.TabIndex = 4;
			usernameTextBox.Validating += new System.ComponentModel.CancelEventHandler(UsernameTextBox_Validating);
			lineLocationGroupBox.Controls.Add(lineLocationTextBox);
			lineLocationGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
			lineLocationGroupBox.Location = new System.Drawing.Point(317, 114);
			lineLocationGroupBox.Margin = new System.Windows.Forms.Padding(4);
			lineLocationGroupBox.Name = "lineLocation";
			lineLocationGroupBox.Padding = new System.Windows.Forms.Padding(4);
			lineLocationGroupBox.Size = new System.Drawing.Size(306, 112);
			lineLocationGroupBox.TabIndex = 6;
			lineLocationGroupBox.TabStop = false;
			lineLocationGroupBox.Text = "Line Location:";
			lineLocationTextBox.Location = new System.Drawing.Point(4, 19);
			lineLocationTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			lineLocationTextBox.Multiline = true;
			lineLocationTextBox.Name = "lineLocation";
			lineLocationTextBox.Size = new System.Drawing.Size(260, 87);
			lineLocationTextBox.TabIndex = 7;
			lineLocationTextBox.Validating += new System.ComponentModel.CancelEventHandler(LineLocationTextBox_Validating);
			siteLocationGroupBox.Controls.Add(siteLocationTextBox);
			siteLocationGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
			siteLocationGroupBox.Location = new System.Drawing.Point(317, 4);
			siteLocationGroupBox.Margin = new System.Windows.Forms.Padding(4);
			siteLocationGroupBox.Name = "siteLocation";
			siteLocationGroupBox.Padding = new System.Windows.Forms.Padding(4);
			siteLocationGroupBox.Size = new System.Drawing.Size(306, 102);
			siteLocationGroupBox.TabIndex = 2;
			siteLocationGroupBox.TabStop = false;
			siteLocationGroupBox.Text = "Site Location:";
			siteLocationTextBox.Location = new System.Drawing.Point(4, 19);
			siteLocationTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			siteLocationTextBox.Multiline = true;
			siteLocationTextBox.Name = "siteLocation";
			siteLocationTextBox.Size = new System.Drawing.Size(260, 77);
			siteLocationTextBox.TabIndex = 3;
			siteLocationTextBox.Validating += new System.ComponentModel.CancelEventHandler(SiteLocationTextBox_Validating);
			siteNameGroupBox.Controls.Add(siteNameTextBox);
			siteNameGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
			siteNameGroupBox.Location = new System.Drawing.Point(4, 4);
			siteNameGroupBox.Margin = new System.Windows.Forms.Padding(4);
			siteNameGroupBox.Name = "siteName";
			siteNameGroupBox.Padding = new System.Windows.Forms.Padding(4);
			siteNameGroupBox.Size = new System.Drawing.Size(305, 102);
			siteNameGroupBox.TabIndex = 0;
			siteNameGroupBox.TabStop = false;
			siteNameGroupBox.Text = "Site Name:";
			siteNameTextBox.Location = new System.Drawing.Point(4, 19);
			siteNameTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			siteNameTextBox.Multiline = true;
			siteNameTextBox.Name = "siteNameTextbox";
			siteNameTextBox.Size = new System.Drawing.Size(260, 77);
			siteNameTextBox.TabIndex = 1;
			siteNameTextBox.Validating += new System.ComponentModel.CancelEventHandler(SiteNameTextBox_Validating);
			lineNameGroupBox.Controls.Add(lineNameTextBox);
			lineNameGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
			lineNameGroupBox.Location = new System.Drawing.Point(4, 114);
			lineNameGroupBox.Margin = new System.Windows.Forms.Padding(4);
			lineNameGroupBox.Name = "lineName";
			lineNameGroupBox.Padding = new System.Windows.Forms.Padding(4);
			lineNameGroupBox.Size = new System.Drawing.Size(305, 112);
			lineNameGroupBox.TabIndex = 4;
			lineNameGroupBox.TabStop = false;
			lineNameGroupBox.Text = "Line Name/ID:";
			lineNameTextBox.Location = new System.Drawing.Point(4, 19);
			lineNameTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			lineNameTextBox.Multiline = true;
			lineNameTextBox.Name = "lineName";
			lineNameTextBox.Size = new System.Drawing.Size(260, 87);
			lineNameTextBox.TabIndex = 5;
			lineNameTextBox.Validating += new System.ComponentModel.CancelEventHandler(LineNameTextBox_Validating);
			okButton.Anchor = System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom;
			okButton.Location = new System.Drawing.Point(523, 403);
			okButton.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			okButton.Name = "OK";
			okButton.Size = new System.Drawing.Size(101, 34);
			okButton.TabIndex = 12;
			okButton.Text = "OK";
			okButton.UseVisualStyleBackColor = true;
			okButton.Click += new System.EventHandler(OkButton_Click);
			anchoredGroupBox.Controls.Add(anchoredFlowLayoutPanel);
			anchoredGroupBox.Location = new System.Drawing.Point(3, 346);
			anchoredGroupBox.Name = "wasMachineAnchoredToFloor";
			anchoredGroupBox.Size = new System.Drawing.Size(307, 77);
			anchoredGroupBox.TabIndex = 13;
			anchoredGroupBox.TabStop = false;
			anchoredGroupBox.Text = "System was anchored to floor?";
			anchoredFlowLayoutPanel.Controls.Add(anchoredYesRadioButton);
			anchoredFlowLayoutPanel.Controls.Add(anchoredNoRadioButton);
			anchoredFlowLayoutPanel.Location = new System.Drawing.Point(6, 31);
			anchoredFlowLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
			anchoredFlowLayoutPanel.Name = "wasMachineAnchoredToFloor";
			anchoredFlowLayoutPanel.Size = new System.Drawing.Size(298, 28);
			anchoredFlowLayoutPanel.TabIndex = 4;
			anchoredYesRadioButton.AutoSize = true;
			anchoredYesRadioButton.Location = new System.Drawing.Point(3, 2);
			anchoredYesRadioButton.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			anchoredYesRadioButton.Name = "systemAnchored";
			anchoredYesRadioButton.Size = new System.Drawing.Size(53, 21);
			anchoredYesRadioButton.TabIndex = 9;
			anchoredYesRadioButton.TabStop = true;
			anchoredYesRadioButton.Text = "Yes";
			anchoredYesRadioButton.UseVisualStyleBackColor = true;
			anchoredYesRadioButton.CheckedChanged += new System.EventHandler(AnchoredRadioButton_CheckedChanged);
			anchoredNoRadioButton.AutoSize = true;
			anchoredNoRadioButton.Location = new System.Drawing.Point(62, 2);
			anchoredNoRadioButton.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			anchoredNoRadioButton.Name = "systemNotAnchored";
			anchoredNoRadioButton.Size = new System.Drawing.Size(47, 21);
			anchoredNoRadioButton.TabIndex = 11;
			anchoredNoRadioButton.TabStop = true;
			anchoredNoRadioButton.Text = "No";
			anchoredNoRadioButton.Checked = true;
			anchoredNoRadioButton.UseVisualStyleBackColor = true;
			anchoredNoRadioButton.CheckedChanged += new System.EventHandler(AnchoredRadioButton_CheckedChanged);
			commentsGroupBox.Controls.Add(commentsTextBox);
			commentsGroupBox.Location = new System.Drawing.Point(316, 233);
			commentsGroupBox.Name = "comments";
			commentsGroupBox.Size = new System.Drawing.Size(307, 107);
			commentsGroupBox.TabIndex = 14;
			commentsGroupBox.TabStop = false;
			commentsGroupBox.Text = "Comments:";
			commentsTextBox.Location = new System.Drawing.Point(3, 18);
			commentsTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			commentsTextBox.Multiline = true;
			commentsTextBox.Name = "commentsTextbox";
			commentsTextBox.Size = new System.Drawing.Size(260, 84);
			commentsTextBox.TabIndex = 5;
			errorProvider.ContainerControl = this;
			AutoScaleDimensions = new System.Drawing.SizeF(8f, 16f);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			ClientSize = new System.Drawing.Size(627, 439);
			Controls.Add(tableLayoutPanel);
			Icon = Resources.Icon;
			Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			MinimumSize = new System.Drawing.Size(527, 383);
			Name = "ReportEditDialog";
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			Text = "Edit Report Info";
			tableLayoutPanel.ResumeLayout(false);
			usernameGroupBox.ResumeLayout(false);
			usernameGroupBox.PerformLayout();
			lineLocationGroupBox.ResumeLayout(false);
			lineLocationGroupBox.PerformLayout();
			siteLocationGroupBox.ResumeLayout(false);
			siteLocationGroupBox.PerformLayout();
			siteNameGroupBox.ResumeLayout(false);
			siteNameGroupBox.PerformLayout();
			lineNameGroupBox.ResumeLayout(false);
			lineNameGroupBox.PerformLayout();
			anchoredGroupBox.ResumeLayout(false);
			anchoredFlowLayoutPanel.ResumeLayout(false);
			anchoredFlowLayoutPanel.PerformLayout();
			commentsGroupBox.ResumeLayout(false);
			commentsGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(errorProvider)).EndInit();
			ResumeLayout(false);
		}

		/// <summary>
		/// The same object that was passed in; UpdateReportData writes to it only after a
		/// successful OK.
		/// </summary>
		private readonly ReportData reportData;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
		private System.Windows.Forms.GroupBox usernameGroupBox;
		private System.Windows.Forms.FlowLayoutPanel anchoredFlowLayoutPanel;
		private RadioButton anchoredYesRadioButton;
		private RadioButton anchoredNoRadioButton;
		private System.Windows.Forms.GroupBox lineLocationGroupBox;
		private TextBox lineLocationTextBox;
		private System.Windows.Forms.GroupBox siteLocationGroupBox;
		private TextBox siteLocationTextBox;
		private System.Windows.Forms.GroupBox siteNameGroupBox;
		private TextBox siteNameTextBox;
		private System.Windows.Forms.GroupBox lineNameGroupBox;
		private TextBox lineNameTextBox;
		private Button okButton;
		private System.Windows.Forms.GroupBox anchoredGroupBox;
		private TextBox usernameTextBox;
		private System.Windows.Forms.GroupBox commentsGroupBox;
		private TextBox commentsTextBox;
		private ErrorProvider errorProvider;
	}
}
