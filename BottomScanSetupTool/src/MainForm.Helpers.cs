using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using BottomScanCalibrator;
using static BottomScanCalibrator.EncoderUtilities;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using LinkLabel=System.Windows.Forms.LinkLabel;


namespace BottomScanSetupTool
{
    public partial class MainForm : System.Windows.Forms.Form
    {
        #region PTP Refresh Task 

        /// <summary>
        /// Shows the wait dialog modally and blocks this thread until it closes. ProcessAllDevices
        /// must have assigned WaitDialog first, or there is no dialog to show.
        /// </summary>
        private void ShowWaitingDialog(object sender)
        {
            WaitDialog.ShowDialog();
        }

        /// <summary>
        /// Builds one wait dialog and subscribes every open document to it. All documents share
        /// that single instance, so it must exist before the loop starts.
        /// </summary>
        private void ProcessAllDevices(object sender)
        {
            WaitDialog = new WaitingDialog(
                (string)ResourceStrings.StringLookup.GetString(15094),
                ReadySignal
            );

            // Each document gets its reconnection subscriptions bound to the same WaitDialog. A
            // document added after this loop is not covered until this method runs again.
            foreach (var document in Documents)
            {
                AddReconnectionSubscriptions2(document, WaitDialog);
            }
        }

        #endregion PTP Refresh Task

        /// <summary>
        /// Turns a ratio and a frame rate into a whole step count. For example, fps 50 and ratio
        /// 0.5 give 1000 / 50 / 0.5 = 40. A ratio of zero or below skips the formula and returns
        /// 100, so the division by ratio never sees zero or a negative value.
        /// </summary>
        internal static int ComputeStepCount(double ratio, double fps)
        {
            if (ratio <= 0) return 100;
            // Divides 1000 by fps first, then by ratio. Only ratio is guarded here, so fps must be
            // above zero for a meaningful result.
            return (int)RoundValue(1000.0 / fps / ratio);
        }

        /// <summary>
        /// Shows the high-severity error dialog with the exception's stack trace. With a null
        /// exception there is no trace to show, so only a plain message box with the same text
        /// appears.
        /// </summary>
        internal static void ShowErrorDialog(Exception exception)
        {
            if (exception != null)
            {
                // The using block disposes the dialog after its modal run ends, including when
                // ShowDialog throws.
                using (var errorDialog = new ErrorDialog(
                    ResourceStrings.StringLookup.GetString(20556),
                    exception.StackTrace,
                    BSConstants.ErrorSeverity.Critical
                ))
                {
                    // Modal, so this call returns only after the user closes the dialog.
                    ShowFormDialog(errorDialog);
                }
            }
            else
                System.Windows.Forms.MessageBox.Show(ResourceStrings.StringLookup.GetString(20556));
        }

        /// <summary>
        /// Displays error dialog to user if possible.
        /// </summary>
        internal static void ReportException(Exception exception)
        {
            // A null exception has no stack trace, so only the plain message box is shown and no
            // dialog is built.
            if (exception == null)
            {
                System.Windows.Forms.MessageBox.Show(
                    (string)ResourceStrings.StringLookup.GetString(20646)
                );
                return;
            }

            // Unlike ShowErrorDialog, this reads the trace through GetExceptionStackTrace and
            // disposes in try/finally rather than a using block. The effect is the same: the
            // dialog is disposed whether or not showing it throws.
            ErrorDialog errorDialog = new ErrorDialog(
                (string)ResourceStrings.StringLookup.GetString(20646),
                (string)GetExceptionStackTrace(exception),
                BSConstants.ErrorSeverity.Critical
            );
            try
            {
                ShowFormDialog(errorDialog);
            }
            finally
            {
                if (errorDialog != null)
                    DisposeObject(errorDialog);
            }
        }

        /// <summary>
        /// Process.Start with a path opens it through the shell. The returned Process can be null
        /// when no new process is started, so callers must not assume it is set.
        /// </summary>
        private System.Diagnostics.Process OpenOutputFolder()
        {
            return System.Diagnostics.Process.Start(StatusText);
        }

        private void ApplyIncludeDebugData(DeviceDocument newDoc)
        {
            newDoc.SetUsingManualGap(IsClosing);
        }

        internal static bool IsInstanceNull()
        {
            return Instance == null;
        }

        internal static MainForm GetInstance()
        {
            return Instance;
        }

        internal static object GetResourceString(int id)
        {
            return ResourceStrings.StringLookup.GetString(id);
        }

        internal static void SetControlEnabled(object control, bool enabled)
        {
            ((System.Windows.Forms.Control)control).Enabled = enabled;
        }

        internal static void ResetLocalizationState()
        {
            ResourceStrings.StringLookup.Initialize();
        }

        internal static void InvokeBootstrapStep()
        {
            Bootstrap.StartupState.Initialize();
        }

        /// <summary>
        /// Captures the context of the calling thread. On the UI thread this is the Windows Forms
        /// context. On a worker thread it can be null, and PostToSyncContext would then fail.
        /// </summary>
        internal static object GetSyncContext()
        {
            return SynchronizationContext.Current;
        }

        internal static void SetMinimumSize(object control, System.Drawing.Size size)
        {
            ((System.Windows.Forms.Control)control).MinimumSize = size;
        }

        /// <summary>
        /// NumericUpDown keeps Minimum &lt;= Value &lt;= Maximum. Lowering Maximum below Value
        /// pulls Value (and Minimum if needed) down with it.
        /// </summary>
        internal static void SetNumericMaximum(object numeric, decimal value)
        {
            ((System.Windows.Forms.NumericUpDown)numeric).Maximum = value;
        }

        /// <summary>
        /// Raising Minimum above Value or Maximum moves those up to match, so the order of range
        /// updates changes the final Value.
        /// </summary>
        internal static void SetNumericMinimum(object numeric, decimal value)
        {
            ((System.Windows.Forms.NumericUpDown)numeric).Minimum = value;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when value lies outside Minimum..Maximum. Set the
        /// range before the value.
        /// </summary>
        internal static void SetNumericValue(object numeric, decimal value)
        {
            ((System.Windows.Forms.NumericUpDown)numeric).Value = value;
        }

        /// <summary>
        /// Throws OverflowException for NaN, infinities, or magnitudes beyond the decimal range.
        /// Precision beyond decimal's digits is rounded.
        /// </summary>
        internal static decimal ToDecimal(double value)
        {
            return (decimal)value;
        }

        internal static DialogResult ShowFormDialog(object form)
        {
            // Modal show that blocks until the form closes. Dialogs shown this way are not
            // disposed on close, which is why callers dispose them.
            return ((System.Windows.Forms.Form)form).ShowDialog();
        }

        internal static void DisposeObject(object disposable)
        {
            ((System.IDisposable)disposable).Dispose();
        }

        /// <summary>
        /// The parameter must be an Exception. Any other object throws InvalidCastException.
        /// </summary>
        internal static System.Type GetObjectType(object exception)
        {
            return ((System.Exception)exception).GetType();
        }

        internal static System.Type GetTypeFromHandle(System.RuntimeTypeHandle handle)
        {
            return System.Type.GetTypeFromHandle(handle);
        }

        /// <summary>
        /// Exact type identity only. A derived exception type compares unequal to its base type.
        /// </summary>
        internal static bool AreTypesEqual(System.Type first, System.Type second)
        {
            return first == second;
        }

        internal static object GetNewLine()
        {
            return System.Environment.NewLine;
        }

        internal static DialogResult ShowMessageBoxWithIcon(object text, object caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return System.Windows.Forms.MessageBox.Show((string)text, (string)caption, buttons, icon);
        }

        internal static void CloseForm(object form)
        {
            ((System.Windows.Forms.Form)form).Close();
        }

        internal static object GetButtonItemColors(object colorTable)
        {
            return ((DevComponents.DotNetBar.Rendering.Office2007ColorTable)colorTable).ButtonItemColors;
        }

        /// <summary>
        /// Returns null when value matches no named member of the enum.
        /// </summary>
        internal static object GetEnumName(System.Type enumType, object value)
        {
            return System.Enum.GetName(enumType, value);
        }

        internal static System.Drawing.Color ColorFromArgb4(int alpha, int red, int green, int blue)
        {
            return System.Drawing.Color.FromArgb(alpha, red, green, blue);
        }

        internal static System.Drawing.Color GetTransparentColor()
        {
            return System.Drawing.Color.Transparent;
        }

        internal static System.Drawing.Color GetControlTextColor()
        {
            return System.Drawing.SystemColors.ControlText;
        }

        internal static System.Windows.Forms.CloseReason GetCloseReason(object args)
        {
            return ((System.Windows.Forms.FormClosingEventArgs)args).CloseReason;
        }

        internal static void CleanupDocument(object document)
        {
            ((DeviceDocument)document).Cleanup();
        }

        internal static object GetTabPages(object tabControl)
        {
            return ((System.Windows.Forms.TabControl)tabControl).TabPages;
        }

        internal static void ClearTabPages(object tabPages)
        {
            ((System.Windows.Forms.TabControl.TabPageCollection)tabPages).Clear();
        }

        internal static object GetControls(object control)
        {
            return ((System.Windows.Forms.Control)control).Controls;
        }

        internal static object GetEnumeratorCurrent(object enumerator)
        {
            return ((System.Collections.IEnumerator)enumerator).Current;
        }

        internal static bool MoveEnumeratorNext(object enumerator)
        {
            return ((System.Collections.IEnumerator)enumerator).MoveNext();
        }

        internal static void ClearControls(object controls)
        {
            ((System.Windows.Forms.Control.ControlCollection)controls).Clear();
        }

        internal static void ClearListView(object listView)
        {
            ((System.Windows.Forms.ListView)listView).Clear();
        }

        internal static object GetMrsGroupName(object parameters)
        {
            return ((BSInstallationParameters)parameters).MRSGroupName;
        }

        internal static System.DateTime GetUtcNow()
        {
            return System.DateTime.UtcNow;
        }

        /// <summary>
        /// A null argument is concatenated as an empty string. A non-string argument throws
        /// InvalidCastException at the cast.
        /// </summary>
        internal static object ConcatThreeStrings(object first, object second, object third)
        {
            return (string)first + (string)second + (string)third;
        }

        internal static object ConcatTwoStrings(object first, object second)
        {
            return (string)first + (string)second;
        }

        internal static DialogResult ShowMessage(object text)
        {
            return System.Windows.Forms.MessageBox.Show((string)text);
        }

        internal static object GetDeviceName(object document)
        {
            return ((DeviceDocument)document).DeviceName;
        }

        /// <summary>
        /// Post queues the callback and returns at once. The callback runs later on the context's
        /// thread, so state must still be valid then.
        /// </summary>
        internal static void PostToSyncContext(object context, object callback, object state)
        {
            ((System.Threading.SynchronizationContext)context).Post((System.Threading.SendOrPostCallback)callback, state);
        }

        internal static void AddFormClosedHandler(object form, object handler)
        {
            ((System.Windows.Forms.Form)form).FormClosed += (System.Windows.Forms.FormClosedEventHandler)handler;
        }

        /// <summary>
        /// Full overload. The options argument can, for example, force right-to-left layout or
        /// place the box on the default desktop.
        /// </summary>
        internal static DialogResult ShowMessageBoxFull(object text, object caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options)
        {
            return System.Windows.Forms.MessageBox.Show((string)text, (string)caption, buttons, icon, defaultButton, options);
        }

        internal static decimal GetNumericValue(object numeric)
        {
            return ((System.Windows.Forms.NumericUpDown)numeric).Value;
        }

        /// <summary>
        /// Truncates toward zero, so 2.9 becomes 2 and -2.9 becomes -2. Values outside the int
        /// range throw OverflowException.
        /// </summary>
        internal static int DecimalToInt(decimal value)
        {
            return (int)value;
        }

        internal static void AddControl(object controls, object control)
        {
            ((System.Windows.Forms.Control.ControlCollection)controls).Add((System.Windows.Forms.Control)control);
        }

        /// <summary>
        /// Accepts "#RRGGBB" and known color names. An unrecognised string throws, and an empty
        /// string yields Color.Empty.
        /// </summary>
        internal static System.Drawing.Color ColorFromHtml(object html)
        {
            return System.Drawing.ColorTranslator.FromHtml((string)html);
        }

        internal static void SetSize(object control, System.Drawing.Size size)
        {
            ((System.Windows.Forms.Control)control).Size = size;
        }

        internal static void SetPictureBorderStyle(object pictureBox, BorderStyle style)
        {
            ((System.Windows.Forms.PictureBox)pictureBox).BorderStyle = style;
        }

        internal static void SetPictureSizeMode(object pictureBox, PictureBoxSizeMode mode)
        {
            ((System.Windows.Forms.PictureBox)pictureBox).SizeMode = mode;
        }

        internal static void AddClickHandler(object control, object handler)
        {
            ((System.Windows.Forms.Control)control).Click += (System.EventHandler)handler;
        }

        internal static object GetText(object control)
        {
            return ((System.Windows.Forms.Control)control).Text;
        }

        internal static object GetListViewItems(object listView)
        {
            return ((System.Windows.Forms.ListView)listView).Items;
        }

        internal static int GetTabCount(object tabControl)
        {
            return ((System.Windows.Forms.TabControl)tabControl).TabCount;
        }

        internal static BottomScanCalibrator.PTPStatus RefreshPtpStatus2(object document)
        {
            return ((DeviceDocument)document).RefreshPtpStatus();
        }

        internal static object GetCamera(object document)
        {
            return ((DeviceDocument)document).Camera;
        }

        internal static void RenewCameraPtpEnable(object camera)
        {
            ((BottomScanCalibrator.BSCamera)camera).RenewPtpEnable();
        }

        /// <summary>
        /// Blocks the calling thread. Called on the UI thread, it freezes the window for the whole
        /// interval.
        /// </summary>
        internal static void SleepThread(int milliseconds)
        {
            System.Threading.Thread.Sleep(milliseconds);
        }

        /// <summary>
        /// Local time, which can jump at daylight-saving changes. Use GetUtcNow where intervals are
        /// measured.
        /// </summary>
        internal static System.DateTime GetNow()
        {
            return System.DateTime.Now;
        }

        internal static void SetVisible(object control, bool visible)
        {
            ((System.Windows.Forms.Control)control).Visible = visible;
        }

        internal static AsyncVoidMethodBuilder CreateAsyncVoidBuilder()
        {
            return System.Runtime.CompilerServices.AsyncVoidMethodBuilder.Create();
        }

        internal static AsyncTaskMethodBuilder CreateAsyncTaskBuilder()
        {
            return System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
        }

        internal static object GetWorkerArgument(object args)
        {
            return ((System.ComponentModel.DoWorkEventArgs)args).Argument;
        }

        /// <summary>
        /// Throws InvalidOperationException unless the worker has WorkerReportsProgress set. The
        /// ProgressChanged handler runs on the thread that started the worker.
        /// </summary>
        internal static void ReportWorkerProgress(object worker, int percentProgress, object userState)
        {
            ((System.ComponentModel.BackgroundWorker)worker).ReportProgress(percentProgress, userState);
        }

        internal static void CloseWindow(object form)
        {
            ((System.Windows.Forms.Form)form).Close();
        }

        internal static int GetProgressPercentage(object args)
        {
            return ((System.ComponentModel.ProgressChangedEventArgs)args).ProgressPercentage;
        }

        /// <summary>
        /// The argument must be exactly a List&lt;DeviceDocument&gt;. Another collection type
        /// throws InvalidCastException.
        /// </summary>
        internal static int GetListCount(object list)
        {
            return ((System.Collections.Generic.List<DeviceDocument>)list).Count;
        }

        internal static void SetWorkerResult(object args, object result)
        {
            ((System.ComponentModel.DoWorkEventArgs)args).Result = result;
        }

        internal static BottomScanCalibrator.EncoderUtilities.EncoderResolution GetEncoderResolution(object parameters)
        {
            return ((BottomScanCalibrator.BSInstallationParameters)parameters).EncoderResolution;
        }

        internal static double GetMaxCodeLengthMm(object parameters)
        {
            return ((BottomScanCalibrator.BSInstallationParameters)parameters).MaxCodeLength_mm;
        }

        internal static void UpdateApplicationParameters(object dialog, object parameters)
        {
            ((ApplicationParametersDialog)dialog).UpdateParameters((BSInstallationParameters)parameters);
        }

        internal static DialogResult ShowApplicationParametersDialog(object dialog, bool showFirstTimeNote, MeasurementSystem measurementSystem)
        {
            return ((ApplicationParametersDialog)dialog).ShowDialog(showFirstTimeNote, measurementSystem);
        }

        internal static MeasurementSystem GetUnitSystem2(object dialog)
        {
            return ((ApplicationParametersDialog)dialog).GetUnitSystem();
        }

        /// <summary>
        /// Clamps a computed value to a floor, for example MaxInt(x, 1) keeps x from going below 1.
        /// </summary>
        internal static int MaxInt(int first, int second)
        {
            return Math.Max(first, second);
        }

        internal static decimal IntToDecimal(int value)
        {
            return (decimal)value;
        }

        internal static int GetExposure2(object parameters)
        {
            return ((BottomScanCalibrator.BSInstallationParameters)parameters).Exposure;
        }

        internal static void ShowAnglesText(object display, object text)
        {
            ((SetupAnglesDisplay)display).SetStatusMessage((string)text);
        }

        internal static void SetInstallationParameters(object document, object parameters)
        {
            ((DeviceDocument)document).InstallationParameters = (BottomScanCalibrator.BSInstallationParameters)parameters;
        }

        internal static object GetStitchingTrainer(object document)
        {
            return ((DeviceDocument)document).StitchingTrainer;
        }

        internal static object GetCalibrationCheckerboard(object parameters)
        {
            return ((BottomScanCalibrator.BSInstallationParameters)parameters).CalibrationCheckerboard;
        }

        internal static void SetPhysicalCheckerBoard(object trainer, object checkerBoard)
        {
            ((BottomScanCalibrator.BSStitchingTrainer)trainer).PhysicalCheckerBoard = (BottomScanCalibrator.CalibrationCheckerBoard)checkerBoard;
        }

        internal static double GetTargetDpi(object parameters)
        {
            return ((BottomScanCalibrator.BSInstallationParameters)parameters).TargetResolution_dpi;
        }

        internal static void SetTargetDpi(object calibrator, double dpi)
        {
            ((BottomScanCalibrator.BSCalibrator)calibrator).TargetDPI = dpi;
        }

        internal static double GetGain(object parameters)
        {
            return ((BottomScanCalibrator.BSInstallationParameters)parameters).Gain;
        }

        internal static decimal GetNumericMinimum(object numeric)
        {
            return ((System.Windows.Forms.NumericUpDown)numeric).Minimum;
        }

        /// <summary>
        /// Decimal counterpart of MaxInt, suited to raising a value to a NumericUpDown's Minimum
        /// before assigning it.
        /// </summary>
        internal static decimal MaxDecimal(decimal first, decimal second)
        {
            return Math.Max(first, second);
        }

        internal static object GetApplicationInstallationParameters(object dialog)
        {
            return ((ApplicationParametersDialog)dialog).InstallationParameters;
        }

        internal static object RunTask(object action)
        {
            // Queues the action on the thread pool. Exceptions surface only through the returned
            // Task, not at this call.
            return System.Threading.Tasks.Task.Run((System.Action)action);
        }

        internal static void ShowChangedSettings(object dialog, AppStep appStep)
        {
            ((ChangedSettingsDialog)dialog).ShowDialog(appStep);
        }

        internal static void SetDeviceMode(object document, DeviceDocumentMode value)
        {
            ((DeviceDocument)document).Mode = value;
        }

        internal static object CreateGraphicsFromImage(object image)
        {
            return System.Drawing.Graphics.FromImage((System.Drawing.Image)image);
        }

        internal static void SetPictureImage(object pictureBox, object image)
        {
            ((System.Windows.Forms.PictureBox)pictureBox).Image = (System.Drawing.Image)image;
        }

        internal static void AddDoWorkHandler(object worker, object handler)
        {
            ((System.ComponentModel.BackgroundWorker)worker).DoWork += (System.ComponentModel.DoWorkEventHandler)handler;
        }

        internal static void AddRunWorkerCompletedHandler(object worker, object handler)
        {
            ((System.ComponentModel.BackgroundWorker)worker).RunWorkerCompleted += (System.ComponentModel.RunWorkerCompletedEventHandler)handler;
        }

        /// <summary>
        /// Throws InvalidOperationException if the worker is already busy. The argument becomes
        /// DoWorkEventArgs.Argument in the DoWork handler.
        /// </summary>
        internal static void RunWorkerAsync2(object worker, object argument)
        {
            ((System.ComponentModel.BackgroundWorker)worker).RunWorkerAsync(argument);
        }

        internal static DialogResult ShowMessageBoxWithButtons(object text, object caption, MessageBoxButtons buttons)
        {
            return System.Windows.Forms.MessageBox.Show((string)text, (string)caption, buttons);
        }

        internal static void ShowExceptionReport(object exception)
        {
            ShowErrorDialog((System.Exception)exception);
        }

        internal static void SetReportApplicationParameters(object report, object parameters)
        {
            ((ReportData)report).ApplicationParameters = (BSInstallationParameters)parameters;
        }

        internal static void SetReportUnits(object report, MeasurementSystem value)
        {
            ((ReportData)report).CurrentUnits = value;
        }

        internal static bool IsReportUserDataValid(object report)
        {
            return ((ReportData)report).UserDataValid;
        }

        internal static object GetExceptionStackTrace(object exception)
        {
            return ((System.Exception)exception).StackTrace;
        }

        internal static int GetExceptionHResult(object exception)
        {
            return ((System.Exception)exception).HResult;
        }

        /// <summary>
        /// Serializes with Json.NET default settings. Reference loops in the object graph throw.
        /// </summary>
        internal static object SerializeToJson(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        internal static object GetReportFolderPath(object report)
        {
            return ((ReportData)report).FolderPath;
        }

        /// <summary>
        /// Creates every missing parent folder. It does nothing and does not throw when the folder
        /// already exists.
        /// </summary>
        internal static object CreateDirectory(object path)
        {
            return System.IO.Directory.CreateDirectory((string)path);
        }

        internal static object GetReportTimestamp(object report)
        {
            return ((ReportData)report).Timestamp;
        }

        /// <summary>
        /// If the second path is rooted, the first is discarded and the second is returned on its
        /// own.
        /// </summary>
        internal static object CombinePath(object first, object second)
        {
            return System.IO.Path.Combine((string)first, (string)second);
        }

        /// <summary>
        /// Returns a fresh array on each call, so callers may modify it without affecting later
        /// calls.
        /// </summary>
        internal static object GetInvalidFileNameChars()
        {
            return System.IO.Path.GetInvalidFileNameChars();
        }

        /// <summary>
        /// Escapes regex metacharacters so the text can be embedded in a pattern as a literal, for
        /// example in a character class of invalid file-name characters.
        /// </summary>
        internal static object EscapeRegex(object text)
        {
            return System.Text.RegularExpressions.Regex.Escape((string)text);
        }

        internal static bool IsControlKeyDown(object args)
        {
            return ((System.Windows.Forms.KeyEventArgs)args).Control;
        }

        internal static bool IsAltKeyDown(object args)
        {
            return ((System.Windows.Forms.KeyEventArgs)args).Alt;
        }

        internal static System.Windows.Forms.Keys GetKeyCode(object args)
        {
            return ((System.Windows.Forms.KeyEventArgs)args).KeyCode;
        }

        /// <summary>
        /// Must be balanced by ResumeControlLayout on the same control, or layout stays suspended
        /// and child controls do not rearrange.
        /// </summary>
        internal static void SuspendControlLayout(object control)
        {
            ((System.Windows.Forms.Control)control).SuspendLayout();
        }

        /// <summary>
        /// Pairs with a matching EndInit on the same component. Property changes are batched until
        /// then.
        /// </summary>
        internal static void BeginInit3(object component)
        {
            ((System.ComponentModel.ISupportInitialize)component).BeginInit();
        }

        internal static void SetFont(object control, object font)
        {
            ((System.Windows.Forms.Control)control).Font = (System.Drawing.Font)font;
        }

        internal static void SetLocation(object control, System.Drawing.Point location)
        {
            ((System.Windows.Forms.Control)control).Location = location;
        }

        internal static void SetMargin(object control, System.Windows.Forms.Padding margin)
        {
            ((System.Windows.Forms.Control)control).Margin = margin;
        }

        internal static void SetTabIndex(object control, int tabIndex)
        {
            ((System.Windows.Forms.Control)control).TabIndex = tabIndex;
        }

        internal static void SetText(object control, object text)
        {
            ((System.Windows.Forms.Control)control).Text = (string)text;
        }

        internal static void SetUseVisualStyleBackColor(object button, bool value)
        {
            ((System.Windows.Forms.ButtonBase)button).UseVisualStyleBackColor = value;
        }

        internal static void SetAnchor(object control, System.Windows.Forms.AnchorStyles anchor)
        {
            ((System.Windows.Forms.Control)control).Anchor = anchor;
        }

        internal static void SetName(object control, object name)
        {
            ((System.Windows.Forms.Control)control).Name = (string)name;
        }

        internal static void SetAccessibleRole(object control, System.Windows.Forms.AccessibleRole role)
        {
            ((System.Windows.Forms.Control)control).AccessibleRole = role;
        }

        internal static void SetButtonColorTable(object button, DevComponents.DotNetBar.eButtonColor color)
        {
            ((DevComponents.DotNetBar.ButtonX)button).ColorTable = color;
        }

        internal static void SetFadeEffect(object button, bool value)
        {
            ((DevComponents.DotNetBar.ButtonX)button).FadeEffect = value;
        }

        internal static void SetSplitButton(object button, bool value)
        {
            ((DevComponents.DotNetBar.ButtonX)button).SplitButton = value;
        }

        internal static object GetSubItems(object button)
        {
            return ((DevComponents.DotNetBar.ButtonX)button).SubItems;
        }

        internal static void AddSubItemsRange(object subItems, object items)
        {
            ((DevComponents.DotNetBar.SubItemsCollection)subItems).AddRange((DevComponents.DotNetBar.BaseItem[])items);
        }

        internal static void SetControlContainerControl(object item, object control)
        {
            ((DevComponents.DotNetBar.ControlContainerItem)item).Control = (System.Windows.Forms.Control)control;
        }

        internal static void SetMenuVisibility(object item, DevComponents.DotNetBar.eMenuVisibility visibility)
        {
            ((DevComponents.DotNetBar.ControlContainerItem)item).MenuVisibility = visibility;
        }

        internal static void SetBaseItemName(object item, object name)
        {
            ((DevComponents.DotNetBar.BaseItem)item).Name = (string)name;
        }

        internal static void SetBackColor(object control, System.Drawing.Color color)
        {
            ((System.Windows.Forms.Control)control).BackColor = color;
        }

        internal static System.Drawing.Color GetControlLightColor()
        {
            return System.Drawing.SystemColors.ControlLight;
        }

        internal static void SetAutoSize(object control, bool value)
        {
            ((System.Windows.Forms.Control)control).AutoSize = value;
        }

        internal static void SetForeColor(object control, System.Drawing.Color color)
        {
            ((System.Windows.Forms.Control)control).ForeColor = color;
        }

        internal static System.Drawing.Color GetRedColor()
        {
            return System.Drawing.Color.Red;
        }

        internal static void SetLinkTabStop(object linkLabel, bool value)
        {
            ((System.Windows.Forms.LinkLabel)linkLabel).TabStop = value;
        }

        internal static void AddLinkClickedHandler(object linkLabel, object handler)
        {
            ((System.Windows.Forms.LinkLabel)linkLabel).LinkClicked += (System.Windows.Forms.LinkLabelLinkClickedEventHandler)handler;
        }

        internal static void SetHideSelection(object listView, bool value)
        {
            ((System.Windows.Forms.ListView)listView).HideSelection = value;
        }

        internal static void SetLabelWrap(object listView, bool value)
        {
            ((System.Windows.Forms.ListView)listView).LabelWrap = value;
        }

        internal static void SetUseCompatibleStateImageBehavior(object listView, bool value)
        {
            ((System.Windows.Forms.ListView)listView).UseCompatibleStateImageBehavior = value;
        }

        internal static void SetView(object listView, System.Windows.Forms.View view)
        {
            ((System.Windows.Forms.ListView)listView).View = view;
        }

        internal static void SetPadding(object control, System.Windows.Forms.Padding padding)
        {
            ((System.Windows.Forms.Control)control).Padding = padding;
        }

        internal static void SetGroupBoxTabStop(object groupBox, bool value)
        {
            ((System.Windows.Forms.GroupBox)groupBox).TabStop = value;
        }

        internal static void SetIncrement(object numeric, decimal increment)
        {
            ((System.Windows.Forms.NumericUpDown)numeric).Increment = increment;
        }

        internal static void AddLeaveHandler(object control, object handler)
        {
            ((System.Windows.Forms.Control)control).Leave += (System.EventHandler)handler;
        }

        internal static void SetManagerStyle(object styleManager, DevComponents.DotNetBar.eStyle style)
        {
            ((DevComponents.DotNetBar.StyleManager)styleManager).ManagerStyle = style;
        }

        internal static System.Drawing.Color ColorFromArgb3(int red, int green, int blue)
        {
            return System.Drawing.Color.FromArgb(red, green, blue);
        }

        internal static void SetMetroColorParameters(object styleManager, DevComponents.DotNetBar.Metro.ColorTables.MetroColorGeneratorParameters parameters)
        {
            ((DevComponents.DotNetBar.StyleManager)styleManager).MetroColorParameters = parameters;
        }

        internal static void SetClientSize(object form, System.Drawing.Size size)
        {
            ((System.Windows.Forms.Form)form).ClientSize = size;
        }

        internal static object GetFormControls(object control)
        {
            return ((System.Windows.Forms.Control)control).Controls;
        }

        internal static void SetKeyPreview(object form, bool value)
        {
            ((System.Windows.Forms.Form)form).KeyPreview = value;
        }

        internal static void SetFormMargin(object form, System.Windows.Forms.Padding margin)
        {
            ((System.Windows.Forms.Form)form).Margin = margin;
        }

        internal static void AddFormClosingHandler(object form, object handler)
        {
            ((System.Windows.Forms.Form)form).FormClosing += (System.Windows.Forms.FormClosingEventHandler)handler;
        }

        internal static void AddKeyDownHandler(object control, object handler)
        {
            ((System.Windows.Forms.Control)control).KeyDown += (System.Windows.Forms.KeyEventHandler)handler;
        }

        /// <summary>
        /// Passing true lays out pending changes immediately. Passing false defers layout until
        /// PerformControlLayout or the next layout event.
        /// </summary>
        internal static void ResumeControlLayout(object control, bool performLayout)
        {
            ((System.Windows.Forms.Control)control).ResumeLayout(performLayout);
        }

        internal static void PerformControlLayout(object control)
        {
            ((System.Windows.Forms.Control)control).PerformLayout();
        }

        /// <summary>
        /// Same call as ResumeControlLayout. The name marks call sites that pass false and lay out
        /// later.
        /// </summary>
        internal static void ResumeControlLayoutDeferred(object control, bool performLayout)
        {
            ((System.Windows.Forms.Control)control).ResumeLayout(performLayout);
        }
    }
}
