/*
 * Shows the results of DMCC commands sent to devices at three steps (pre-static, post-static and
 * post-dynamic), each in its own collapsible grid section. Each Populate method stores its list
 * and rebuilds one grid at once through PopulateDataGrid. PopulateDataGrid makes one column per
 * device and one row per distinct command text, with text and colour from DmccStatusString and
 * DmccStatusCellStyle. ShowDialog(AppStep) sets the three expanded flags so only that step's
 * section starts open, applies them to the controls, then blocks in the modal Form.ShowDialog.
 * Clicking a header flips one flag together with its controls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BottomScanCalibrator;
using BottomScanSetupTool.Properties;
using Cognex.DataMan.SDK;

namespace BottomScanSetupTool
{
    public class ChangedSettingsDialog : Form
    {
        /// <summary>
        /// Each list field keeps the result sets last passed to its Populate method; the matching
        /// grid is built from it during that call.
        /// </summary>
        private List<BSDmccManagerResultSet> m_postDynamicDmccManagers;
        private List<BSDmccManagerResultSet> m_postStaticDmccManagers;
        private List<BSDmccManagerResultSet> m_preStaticDmccManagers;
        /// <summary>
        /// Expanded state of each section. ApplySectionState turns a flag into header colour, arrow
        /// glyph and grid visibility, so the flag and those controls must always be changed
        /// together.
        /// </summary>
        private bool m_postDynamicVisible;
        private bool m_postStaticVisible;
        private bool m_preStaticVisible;

        private System.ComponentModel.IContainer components = null;
        private Label lblTitle;
        private DataGridView dgPostStaticCommands;
        private DataGridViewTextBoxColumn colPostStaticName;
        private Button btnOk;
        private FlowLayoutPanel flpMain;
        private DataGridView dgPreStaticCommands;
        private DataGridViewTextBoxColumn colPreStaticName;
        private Label lblPostStaticCommands;
        private Label lblPostDynamicCommands;
        private DataGridView dgPostDynamicCommands;
        private DataGridViewTextBoxColumn colPostDynamicName;
        private FlowLayoutPanel flpPreStaticHeader;
        private Label lblPreStaticCommands;
        private Label lblPreStaticCommandsArrow;
        private FlowLayoutPanel flpPostStaticHeader;
        private Label lblPostStaticCommandsArrow;
        private FlowLayoutPanel flpPostDynamicHeader;
        private Label lblPostDynamicCommandsArrow;
        /// <summary>
        /// Sits between the post-dynamic header and grid in flpMain. ApplySectionState never
        /// touches it, so its text stays on screen even when the post-dynamic section is collapsed.
        /// </summary>
        private Label lbEncoderWarning;

        /// <summary>
        /// Only builds the controls; each grid starts with its designer name column until a
        /// Populate call clears and rebuilds it.
        /// </summary>
        public ChangedSettingsDialog() => InitializeComponent();

        public void PopulatePreStaticCommands(List<BSDmccManagerResultSet> dmccManagers)
        {
            // The list is kept in a field and then rendered at once. Calling this again rebuilds
            // the grid.
            m_preStaticDmccManagers = dmccManagers;
            PopulateDataGrid(dgPreStaticCommands, m_preStaticDmccManagers);
        }

        /// <summary>
        /// Same as the pre-static case, but for the post-static grid. A later call replaces both
        /// the stored list and the grid contents.
        /// </summary>
        public void PopulatePostStaticCommands(List<BSDmccManagerResultSet> dmccManagers)
        {
            m_postStaticDmccManagers = dmccManagers;
            PopulateDataGrid(dgPostStaticCommands, m_postStaticDmccManagers);
        }

        /// <summary>
        /// Populates the data grid on the Settings Dialog pertaining to the "PostDynamic" commands
        /// </summary>
        /// <param name="showEncoderWarning"> Whether the encoder warning is shown </param>
        /// <param name="encoderTicks"> The current amount of encoder ticks from the encoder devices </param>
        /// <param name="dmccManagers"> The DMCC Managers holding references to each device's commands </param>
        public void PopulatePostDynamicCommands(bool showEncoderWarning, int encoderTicks, List<BSDmccManagerResultSet> dmccManagers)
        {
            // An empty string leaves the auto-sized warning label with no visible text, so no
            // warning shows. The format string receives the tick count as its only argument.
            lbEncoderWarning.Text = showEncoderWarning ?
                string.Format(Resources.SettingsDialogEncoderTicks, encoderTicks) : "";
            m_postDynamicDmccManagers = dmccManagers;
            PopulateDataGrid(dgPostDynamicCommands, m_postDynamicDmccManagers);
        }

        /// <summary>
        /// Rebuilds the grid from scratch: column 0 holds the command text and column i + 1 holds
        /// the results of dmccManagers[i]. Rows are keyed by the command's ToString() text, so a
        /// command sent to several devices shares one row.
        /// </summary>
        private static void PopulateDataGrid(DataGridView grid, List<BSDmccManagerResultSet> dmccManagers)
        {
            // Clearing the columns also drops the name column set up in the designer, which is why
            // the name column is added back just below.
            grid.Columns.Clear();
            // Rows are cleared as well, so a grid keeps nothing from a previous Populate call.
            grid.Rows.Clear();
            // Rows are cloned below from the new-row placeholder, which holds no values and
            // exists only while AllowUserToAddRows is true.
            grid.AllowUserToAddRows = true;
            // The grid is made writable only while it is being filled and is locked again at the
            // end of this method.
            grid.ReadOnly = false;
            // Mono sizes the columns before it gives the rows a cell for a new column, so sizing waits for the fill.
            var autoSize = grid.AutoSizeColumnsMode;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;

            // This is column 0 and holds the command text. With distinct device names, device i
            // lands at column i + 1, which is the index used for every cell below.
            grid.Columns.Add(new DataGridViewTextBoxColumn { Name = Resources.SettingsDialogGridColName });

            // Example: device A has commands X and Y, and device B has Y and Z. The columns become
            // name, A, B. Row X gets A's status. Row Y gets A's status and B's status. Row Z is
            // added for B with a white A cell. X's B cell gets no value.
            for (int i = 0; i < dmccManagers.Count; i++)
            {
                BSDmccManagerResultSet currentDmccManager = dmccManagers[i];

                // A column whose name matches this device is removed before the device's column is
                // added again, so each device name has at most one column.
                int existingCommandColumnIndex = -1;
                // Linear search by column Name, which for device columns is the device name.
                for (int j = 0; j < grid.Columns.Count; j++)
                {
                    if (grid.Columns[j].Name == currentDmccManager.DeviceName)
                    {
                        existingCommandColumnIndex = j;
                        break;
                    }
                }

                //If a named column already exists with this name then remove it
                if (existingCommandColumnIndex > -1)
                {
                    grid.Columns.RemoveAt(existingCommandColumnIndex);
                }

                // A fresh column is appended at the end whether or not an old one was removed
                // above.
                DataGridViewTextBoxColumn columnToAdd = new DataGridViewTextBoxColumn { Name = currentDmccManager.DeviceName };

                grid.Columns.Add(columnToAdd);

                // A device that was disconnected when its result set was built gets a red
                // connection-status row ahead of its command rows.
                if (currentDmccManager.ConnectionStateAtConstruction == ConnectionState.Disconnected)
                {
                    // The clone is taken after this device's column was added, so it has a cell at
                    // index i + 1.
                    DataGridViewRow connectionRow = (DataGridViewRow)grid.Rows[grid.NewRowIndex].Clone();

                    // Clone returns object, so the row is cast and null-checked before its cells
                    // are written.
                    if (connectionRow != null)
                    {
                        connectionRow.Cells[0].Value = Resources.SettingsDialogConnectionStatus;
                        connectionRow.Cells[i + 1].Value = Resources.SettingsDialogConnectionStatusDisconnected;

                        // Uses the same red as the Error status in DmccStatusCellStyle.
                        connectionRow.Cells[i + 1].Style = new DataGridViewCellStyle { BackColor = System.Drawing.Color.FromArgb(240, 129, 129) };

                        grid.Rows.Add(connectionRow);
                    }
                } 

                // Commands are handled in list order. Each one either fills this device's cell in
                // an existing row or appends a new row.
                foreach (BSDmccCommand dmccCommand in currentDmccManager.Commands)
                {
                    bool foundCommand = false;
                    // The enumeration includes the placeholder new row, whose name cell is null;
                    // the null check below skips it.
                    foreach (DataGridViewRow row in grid.Rows)
                    {
                        // Commands are matched by display text, so two different commands with the
                        // same ToString() text share one row.
                        if (row.Cells[0].Value != null && row.Cells[0].Value.ToString().Equals(dmccCommand.ToString()))
                        {
                            foundCommand = true;
                            // If one device lists the same command text twice, the later command's
                            // status overwrites the earlier one in this cell.
                            row.Cells[i + 1].Value = DmccStatusString(dmccCommand);
                            row.Cells[i + 1].Style = DmccStatusCellStyle(dmccCommand);
                            break;
                        }
                    }

                    if (!foundCommand)
                    {
                        DataGridViewRow rowToAdd = (DataGridViewRow)grid.Rows[grid.NewRowIndex].Clone();

                        if (rowToAdd != null)
                        {
                            rowToAdd.Cells[0].Value = dmccCommand.ToString();

                            // A row first added for a later device has no results for earlier
                            // devices. Those cells are painted white so they read as not started.
                            if (i != 0)
                            {
                                // j runs over columns 1 to i, which are all the device columns
                                // before the current one.
                                for (int j = 1; j < i + 1; j++)
                                {
                                    rowToAdd.Cells[j].Style = new DataGridViewCellStyle { BackColor = System.Drawing.Color.White };
                                }
                            }

                            rowToAdd.Cells[i + 1].Value = DmccStatusString(dmccCommand);
                            rowToAdd.Cells[i + 1].Style = DmccStatusCellStyle(dmccCommand);
                            // The new row is inserted ahead of the placeholder row, so NewRowIndex
                            // keeps pointing at the placeholder for the next clone.
                            grid.Rows.Add(rowToAdd);
                        }
                    }
                }
            }

            // Turning off AllowUserToAddRows removes the placeholder row, so the user never sees
            // an editable blank row.
            grid.AllowUserToAddRows = false;
            grid.ReadOnly = true;
            // Restoring the saved mode (AllCells from the designer) makes the columns size to the
            // cells that are now filled.
            grid.AutoSizeColumnsMode = autoSize;
        }

        /// <summary>
        /// Maps a command status to display text. On an exception, the text is the failure text
        /// followed by an explanation picked from the exception type.
        /// </summary>
        private static string DmccStatusString(BSDmccCommand dmccCommand)
        {
            string resultString;
            switch (dmccCommand.Status)
            {
                case DmccStatus.Unsent:
                    resultString = Resources.SettingsDialogStatusUnknown;
                    break;
                case DmccStatus.OK:
                    resultString = Resources.SettingsDialogStatusSuccess;
                    break;
                case DmccStatus.Error:
                    resultString = string.Concat(Resources.SettingsDialogStatusFailure, ExceptionCodeString(dmccCommand.CaughtException));
                    break;
                // Any status other than the three named ones gets the bare failure text, with no
                // explanation.
                default:
                    resultString = Resources.SettingsDialogStatusFailure;
                    break;
            }

            return resultString;
        }

        /// <summary>
        /// Chooses the cell colour for a command status: white for not started, green for success,
        /// red for exception. Any other status gets Color.Empty.
        /// </summary>
        private static DataGridViewCellStyle DmccStatusCellStyle(BSDmccCommand dmccCommand)
        {
            System.Drawing.Color backColor;
            switch (dmccCommand.Status)
            {
                case DmccStatus.Unsent: //White - Not Started
                    backColor = Color.White; break;
                case DmccStatus.OK: //Green - Success
                    backColor = System.Drawing.Color.FromArgb(137, 240, 129); break;
                case DmccStatus.Error: //Red - Failure
                    backColor = System.Drawing.Color.FromArgb(240, 129, 129); break;
                default: //Undefined
                    backColor = Color.Empty; break;
            }
            return new DataGridViewCellStyle
            {
                BackColor = backColor
            };
        }

        /// <summary>
        /// Case order matters. DataManException must stay below the more specific cases, or C#
        /// rejects the switch because those cases could never be reached.
        /// OperationCanceledException is fully qualified to select the DataMan SDK type rather than
        /// the System one.
        /// </summary>
        private static string ExceptionCodeString(Exception ex)
        {
            // Matching is by runtime type from top to bottom, so an exception derived from a
            // listed type takes the first case it satisfies.
            switch (ex)
            {
                case InvalidCommandException _:
                    return Resources.ExceptionExplanationInvalidCommand;
                case InvalidResponseException _:
                // Both response problems map to the same explanation text.
                case IncorrectChecksumException _:
                    return Resources.ExceptionExplanationInvalidResponse;
                case InvalidParameterException _:
                // Both parameter problems map to the same explanation text.
                case ParameterRejectedException _:
                    return Resources.ExceptionExplanationParameterRejected;
                // A timeout is matched as System.TimeoutException.
                case System.TimeoutException _:
                    return Resources.ExceptionExplanationTimeoutException;
                case UnknownErrorException _:
                    return Resources.ExceptionExplanationUnknownError;
                case Cognex.DataMan.SDK.OperationCanceledException _:
                    return Resources.ExceptionExplanationOperationCanceled;
                case DataManException _:
                    return Resources.ExceptionExplanationDataManException;
                default:
                    // Also reached when ex is null, since no type pattern matches null.
                    return Resources.ExceptionExplanationUndefinedException;
            }
        }

        /// <summary>
        /// Sets which sections start expanded, then shows the dialog modally. PreStatic and
        /// PostStatic expand only their own section. PostDynamic and values not listed expand only
        /// the post-dynamic section.
        /// </summary>
        public void ShowDialog(AppStep appStep)
        {
            switch (appStep)
            {
                case AppStep.PreStatic:
                    if (!m_preStaticVisible)
                    {
                        m_preStaticVisible = true;
                    }
                    m_postStaticVisible = false;
                    m_postDynamicVisible = false;
                    break;
                case AppStep.PostStatic:
                    if (!m_postStaticVisible)
                    {
                        m_postStaticVisible = true;
                    }
                    m_preStaticVisible = false;
                    m_postDynamicVisible = false;
                    break;
                case AppStep.PostDynamic:
                default:
                    if (!m_postDynamicVisible)
                    {
                        m_postDynamicVisible = true;
                    }
                    m_preStaticVisible = false;
                    m_postStaticVisible = false;
                    break;
            }

            // Control state has to match the flags before the form is shown, because designer
            // defaults and earlier toggles may differ from them.
            ApplySectionStates();
            // Calls the parameterless Form.ShowDialog, which returns only once the form closes;
            // its DialogResult is not returned to this method's caller.
            ShowDialog();
        }

        /// <summary>
        /// Each section is set on its own, so the order of these calls does not matter.
        /// </summary>
        private void ApplySectionStates()
        {
            ApplySectionState(m_preStaticVisible, lblPreStaticCommands, dgPreStaticCommands, lblPreStaticCommandsArrow);
            ApplySectionState(m_postStaticVisible, lblPostStaticCommands, dgPostStaticCommands, lblPostStaticCommandsArrow);
            ApplySectionState(m_postDynamicVisible, lblPostDynamicCommands, dgPostDynamicCommands, lblPostDynamicCommandsArrow);
        }

        /// <summary>
        /// Applies one section's expanded state to its header label, arrow label and grid. An
        /// expanded section shows ▲ and a collapsed one shows ▼.
        /// </summary>
        private static void ApplySectionState(bool visible, Label headerLabel, DataGridView associatedGrid,
            Label arrowLabel)
        {
            // flpMain is a top-down auto-sizing flow panel, so hiding a grid removes its space and
            // the sections below it move up.
            if (visible)
            {
                headerLabel.BackColor = System.Drawing.SystemColors.ActiveCaption;
                associatedGrid.Visible = true;
                arrowLabel.Text = @"▲";
                arrowLabel.BackColor = System.Drawing.SystemColors.ActiveCaption;
            }
            else
            {
                headerLabel.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
                associatedGrid.Visible = false;
                arrowLabel.Text = @"▼";
                arrowLabel.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            }
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            // Setting DialogResult before Close lets the caller of ShowDialog read OK.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Clicking the header label, or the arrow label next to it, toggles its section. The flag
        /// and the controls must change together so a later ApplySectionStates call stays in sync.
        /// </summary>
        private void LblPreStaticCommands_Click(object sender, EventArgs e)
        {
            m_preStaticVisible = !m_preStaticVisible;
            ApplySectionState(m_preStaticVisible, lblPreStaticCommands, dgPreStaticCommands, lblPreStaticCommandsArrow);
        }

        /// <summary>
        /// Same toggle as the pre-static header, for the post-static section; both its header and
        /// arrow labels are wired to this handler.
        /// </summary>
        private void LblPostStaticCommands_Click(object sender, EventArgs e)
        {
            m_postStaticVisible = !m_postStaticVisible;
            ApplySectionState(m_postStaticVisible, lblPostStaticCommands, dgPostStaticCommands, lblPostStaticCommandsArrow);
        }

        /// <summary>
        /// Same toggle for the post-dynamic section. The encoder warning label is not affected.
        /// </summary>
        private void LblPostDynamicCommands_Click(object sender, EventArgs e)
        {
            m_postDynamicVisible = !m_postDynamicVisible;
            ApplySectionState(m_postDynamicVisible, lblPostDynamicCommands, dgPostDynamicCommands, lblPostDynamicCommandsArrow);
        }

        protected override void Dispose(bool disposing)
        {
            // Only managed components are disposed here, and only on an explicit Dispose call.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // The base Form disposes its child controls and window handle whether or not
            // components was set.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds every control and wires the OK and header click handlers. The order of
        /// flpMain.Controls.Add sets the vertical order: pre-static header and grid, post-static
        /// header and grid, post-dynamic header, encoder warning, post-dynamic grid, then OK. The
        /// designer starts the pre-static grid visible and the other two grids hidden, but all
        /// three arrows show ▼, so ApplySectionStates must run before showing. The BeginInit and
        /// SuspendLayout calls at the top are paired with EndInit and ResumeLayout at the bottom.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblTitle = new System.Windows.Forms.Label();
            this.dgPostStaticCommands = new System.Windows.Forms.DataGridView();
            this.colPostStaticName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnOk = new System.Windows.Forms.Button();
            this.flpMain = new System.Windows.Forms.FlowLayoutPanel();
            this.flpPreStaticHeader = new System.Windows.Forms.FlowLayoutPanel();
            this.lblPreStaticCommands = new System.Windows.Forms.Label();
            this.lblPreStaticCommandsArrow = new System.Windows.Forms.Label();
            this.dgPreStaticCommands = new System.Windows.Forms.DataGridView();
            this.colPreStaticName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.flpPostStaticHeader = new System.Windows.Forms.FlowLayoutPanel();
            this.lblPostStaticCommands = new System.Windows.Forms.Label();
            this.lblPostStaticCommandsArrow = new System.Windows.Forms.Label();
            this.flpPostDynamicHeader = new System.Windows.Forms.FlowLayoutPanel();
            this.lblPostDynamicCommands = new System.Windows.Forms.Label();
            this.lblPostDynamicCommandsArrow = new System.Windows.Forms.Label();
            this.dgPostDynamicCommands = new System.Windows.Forms.DataGridView();
            this.colPostDynamicName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lbEncoderWarning = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dgPostStaticCommands)).BeginInit();
            this.flpMain.SuspendLayout();
            this.flpPreStaticHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgPreStaticCommands)).BeginInit();
            this.flpPostStaticHeader.SuspendLayout();
            this.flpPostDynamicHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgPostDynamicCommands)).BeginInit();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(13, 14);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(288, 25);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Command Results";
            // 
            // dgPostStaticCommands
            // 
            this.dgPostStaticCommands.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgPostStaticCommands.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgPostStaticCommands.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colPostStaticName});
            this.dgPostStaticCommands.Location = new System.Drawing.Point(3, 383);
            this.dgPostStaticCommands.Margin = new System.Windows.Forms.Padding(3, 0, 3, 2);
            this.dgPostStaticCommands.Name = "dgPostStaticCommands";
            this.dgPostStaticCommands.RowHeadersWidth = 51;
            this.dgPostStaticCommands.RowTemplate.DefaultCellStyle.NullValue = Resources.SettingsDialogConnectionStatus;
            this.dgPostStaticCommands.RowTemplate.Height = 24;
            this.dgPostStaticCommands.Size = new System.Drawing.Size(768, 309);
            this.dgPostStaticCommands.TabIndex = 1;
            this.dgPostStaticCommands.Visible = false;
            // 
            // colPostStaticName
            // 
            this.colPostStaticName.HeaderText = Resources.SettingsDialogGridColName;
            this.colPostStaticName.MinimumWidth = 6;
            this.colPostStaticName.Name = Resources.SettingsDialogGridColName;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(649, 1065);
            this.btnOk.Margin = new System.Windows.Forms.Padding(8, 7, 3, 7);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(123, 27);
            this.btnOk.TabIndex = 4;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // flpMain
            // 
            this.flpMain.AutoSize = true;
            this.flpMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flpMain.Controls.Add(this.flpPreStaticHeader);
            this.flpMain.Controls.Add(this.dgPreStaticCommands);
            this.flpMain.Controls.Add(this.flpPostStaticHeader);
            this.flpMain.Controls.Add(this.dgPostStaticCommands);
            this.flpMain.Controls.Add(this.flpPostDynamicHeader);
            this.flpMain.Controls.Add(this.lbEncoderWarning);
            this.flpMain.Controls.Add(this.dgPostDynamicCommands);
            this.flpMain.Controls.Add(this.btnOk);
            this.flpMain.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flpMain.Location = new System.Drawing.Point(18, 56);
            this.flpMain.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.flpMain.Name = "flpMain";
            this.flpMain.Size = new System.Drawing.Size(775, 1099);
            this.flpMain.TabIndex = 5;
            // 
            // flpPreStaticHeader
            // 
            this.flpPreStaticHeader.AutoSize = true;
            this.flpPreStaticHeader.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flpPreStaticHeader.Controls.Add(this.lblPreStaticCommands);
            this.flpPreStaticHeader.Controls.Add(this.lblPreStaticCommandsArrow);
            this.flpPreStaticHeader.Location = new System.Drawing.Point(4, 4);
            this.flpPreStaticHeader.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.flpPreStaticHeader.Name = "flpPreStaticHeader";
            this.flpPreStaticHeader.Size = new System.Drawing.Size(767, 28);
            this.flpPreStaticHeader.TabIndex = 10;
            this.flpPreStaticHeader.WrapContents = false;
            // 
            // lblPreStaticCommands
            // 
            this.lblPreStaticCommands.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.lblPreStaticCommands.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPreStaticCommands.Location = new System.Drawing.Point(0, 0);
            this.lblPreStaticCommands.Margin = new System.Windows.Forms.Padding(0);
            this.lblPreStaticCommands.Name = "lblPreStaticCommands";
            this.lblPreStaticCommands.Size = new System.Drawing.Size(707, 28);
            this.lblPreStaticCommands.TabIndex = 5;
            this.lblPreStaticCommands.Text = "Pre-Static Commands";
            this.lblPreStaticCommands.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblPreStaticCommands.Click += new System.EventHandler(this.LblPreStaticCommands_Click);
            // 
            // lblPreStaticCommandsArrow
            // 
            this.lblPreStaticCommandsArrow.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.lblPreStaticCommandsArrow.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPreStaticCommandsArrow.Location = new System.Drawing.Point(707, 0);
            this.lblPreStaticCommandsArrow.Margin = new System.Windows.Forms.Padding(0);
            this.lblPreStaticCommandsArrow.Name = "lblPreStaticCommandsArrow";
            this.lblPreStaticCommandsArrow.Size = new System.Drawing.Size(60, 28);
            this.lblPreStaticCommandsArrow.TabIndex = 6;
            this.lblPreStaticCommandsArrow.Text = "▼";
            this.lblPreStaticCommandsArrow.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblPreStaticCommandsArrow.Click += new System.EventHandler(this.LblPreStaticCommands_Click);
            // 
            // dgPreStaticCommands
            // 
            this.dgPreStaticCommands.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgPreStaticCommands.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgPreStaticCommands.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colPreStaticName});
            this.dgPreStaticCommands.Location = new System.Drawing.Point(3, 36);
            this.dgPreStaticCommands.Margin = new System.Windows.Forms.Padding(3, 0, 3, 2);
            this.dgPreStaticCommands.Name = "dgPreStaticCommands";
            this.dgPreStaticCommands.RowHeadersWidth = 51;
            this.dgPreStaticCommands.RowTemplate.DefaultCellStyle.NullValue = Resources.SettingsDialogConnectionStatus;
            this.dgPreStaticCommands.RowTemplate.Height = 24;
            this.dgPreStaticCommands.Size = new System.Drawing.Size(768, 309);
            this.dgPreStaticCommands.TabIndex = 6;
            // 
            // colPreStaticName
            // 
            this.colPreStaticName.HeaderText = Resources.SettingsDialogGridColName;
            this.colPreStaticName.MinimumWidth = 6;
            this.colPreStaticName.Name = "colPreStaticName";
            // 
            // flpPostStaticHeader
            // 
            this.flpPostStaticHeader.AutoSize = true;
            this.flpPostStaticHeader.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flpPostStaticHeader.Controls.Add(this.lblPostStaticCommands);
            this.flpPostStaticHeader.Controls.Add(this.lblPostStaticCommandsArrow);
            this.flpPostStaticHeader.Location = new System.Drawing.Point(4, 351);
            this.flpPostStaticHeader.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.flpPostStaticHeader.Name = "flpPostStaticHeader";
            this.flpPostStaticHeader.Size = new System.Drawing.Size(767, 28);
            this.flpPostStaticHeader.TabIndex = 11;
            this.flpPostStaticHeader.WrapContents = false;
            // 
            // lblPostStaticCommands
            // 
            this.lblPostStaticCommands.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.lblPostStaticCommands.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPostStaticCommands.Location = new System.Drawing.Point(0, 0);
            this.lblPostStaticCommands.Margin = new System.Windows.Forms.Padding(0);
            this.lblPostStaticCommands.Name = "lblPostStaticCommands";
            this.lblPostStaticCommands.Size = new System.Drawing.Size(707, 28);
            this.lblPostStaticCommands.TabIndex = 7;
            this.lblPostStaticCommands.Text = "Post-Static Commands";
            this.lblPostStaticCommands.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblPostStaticCommands.Click += new System.EventHandler(this.LblPostStaticCommands_Click);
            // 
            // lblPostStaticCommandsArrow
            // 
            this.lblPostStaticCommandsArrow.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.lblPostStaticCommandsArrow.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPostStaticCommandsArrow.Location = new System.Drawing.Point(707, 0);
            this.lblPostStaticCommandsArrow.Margin = new System.Windows.Forms.Padding(0);
            this.lblPostStaticCommandsArrow.Name = "lblPostStaticCommandsArrow";
            this.lblPostStaticCommandsArrow.Size = new System.Drawing.Size(60, 28);
            this.lblPostStaticCommandsArrow.TabIndex = 8;
            this.lblPostStaticCommandsArrow.Text = "▼";
            this.lblPostStaticCommandsArrow.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblPostStaticCommandsArrow.Click += new System.EventHandler(this.LblPostStaticCommands_Click);
            // 
            // flpPostDynamicHeader
            // 
            this.flpPostDynamicHeader.AutoSize = true;
            this.flpPostDynamicHeader.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flpPostDynamicHeader.Controls.Add(this.lblPostDynamicCommands);
            this.flpPostDynamicHeader.Controls.Add(this.lblPostDynamicCommandsArrow);
            this.flpPostDynamicHeader.Location = new System.Drawing.Point(4, 698);
            this.flpPostDynamicHeader.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.flpPostDynamicHeader.Name = "flpPostDynamicHeader";
            this.flpPostDynamicHeader.Size = new System.Drawing.Size(767, 28);
            this.flpPostDynamicHeader.TabIndex = 12;
            this.flpPostDynamicHeader.WrapContents = false;
            // 
            // lblPostDynamicCommands
            // 
            this.lblPostDynamicCommands.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.lblPostDynamicCommands.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPostDynamicCommands.Location = new System.Drawing.Point(0, 0);
            this.lblPostDynamicCommands.Margin = new System.Windows.Forms.Padding(0);
            this.lblPostDynamicCommands.Name = "lblPostDynamicCommands";
            this.lblPostDynamicCommands.Size = new System.Drawing.Size(707, 28);
            this.lblPostDynamicCommands.TabIndex = 9;
            this.lblPostDynamicCommands.Text = "Post-Dynamic Commands";
            this.lblPostDynamicCommands.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblPostDynamicCommands.Click += new System.EventHandler(this.LblPostDynamicCommands_Click);
            // 
            // lblPostDynamicCommandsArrow
            // 
            this.lblPostDynamicCommandsArrow.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.lblPostDynamicCommandsArrow.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPostDynamicCommandsArrow.Location = new System.Drawing.Point(707, 0);
            this.lblPostDynamicCommandsArrow.Margin = new System.Windows.Forms.Padding(0);
            this.lblPostDynamicCommandsArrow.Name = "lblPostDynamicCommandsArrow";
            this.lblPostDynamicCommandsArrow.Size = new System.Drawing.Size(60, 28);
            this.lblPostDynamicCommandsArrow.TabIndex = 10;
            this.lblPostDynamicCommandsArrow.Text = "▼";
            this.lblPostDynamicCommandsArrow.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblPostDynamicCommandsArrow.Click += new System.EventHandler(this.LblPostDynamicCommands_Click);
            // 
            // dgPostDynamicCommands
            // 
            this.dgPostDynamicCommands.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgPostDynamicCommands.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgPostDynamicCommands.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colPostDynamicName});
            this.dgPostDynamicCommands.Location = new System.Drawing.Point(3, 747);
            this.dgPostDynamicCommands.Margin = new System.Windows.Forms.Padding(3, 0, 3, 2);
            this.dgPostDynamicCommands.Name = "dgPostDynamicCommands";
            this.dgPostDynamicCommands.RowHeadersWidth = 51;
            this.dgPostDynamicCommands.RowTemplate.DefaultCellStyle.NullValue = Resources.SettingsDialogConnectionStatus;
            this.dgPostDynamicCommands.RowTemplate.Height = 24;
            this.dgPostDynamicCommands.Size = new System.Drawing.Size(768, 309);
            this.dgPostDynamicCommands.TabIndex = 8;
            this.dgPostDynamicCommands.Visible = false;
            // 
            // colPostDynamicName
            // 
            this.colPostDynamicName.HeaderText = Resources.SettingsDialogGridColName;
            this.colPostDynamicName.MinimumWidth = 6;
            this.colPostDynamicName.Name = "colPostDynamicName";
            // 
            // lbEncoderWarning
            // 
            this.lbEncoderWarning.AutoSize = true;
            this.lbEncoderWarning.Location = new System.Drawing.Point(3, 730);
            this.lbEncoderWarning.Name = "lbEncoderWarning";
            this.lbEncoderWarning.Size = new System.Drawing.Size(0, 17);
            this.lbEncoderWarning.TabIndex = 13;
            this.lbEncoderWarning.Text = "";
            this.lbEncoderWarning.ForeColor = System.Drawing.Color.Red;
            // 
            // ChangedSettingsDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(805, 1154);
            this.Controls.Add(this.flpMain);
            this.Controls.Add(this.lblTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = Resources.Icon;
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "ChangedSettingsDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Changed Settings";
            ((System.ComponentModel.ISupportInitialize)(this.dgPostStaticCommands)).EndInit();
            this.flpMain.ResumeLayout(false);
            this.flpMain.PerformLayout();
            this.flpPreStaticHeader.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgPreStaticCommands)).EndInit();
            this.flpPostStaticHeader.ResumeLayout(false);
            this.flpPostDynamicHeader.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgPostDynamicCommands)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
