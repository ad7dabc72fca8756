/*
 * Shows a fixed, always-on-top waiting form with a marquee bar, which closes in one of several
 * ways: when a supplied task ends, when the last tracked device leaves the Running state, on
 * timeout, or after ShowResultAndClose. Device event handlers record per-device state in a
 * concurrent dictionary keyed by device name. Work from other threads reaches the form through the
 * synchronization context captured at construction.
 */
#region Using Directives

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using BottomScanCalibrator;
using BottomScanSetupTool.Properties;

#endregion

namespace BottomScanSetupTool
{
  public class WaitingDialog
    : Form
  {
    private enum DeviceStatus
    {
      None,
      Running,
      Completed,
      Failed
    }

    private Task setupTask;
    private SemaphoreSlim setupSemaphore;
    /// <summary>
    /// Keyed by DeviceName, so two devices reporting the same name share one entry.
    /// </summary>
    private ConcurrentDictionary<string, DeviceStatus> deviceStates;
    private SynchronizationContext syncContext;
    private IContainer components;
    private Label messageLabel;
    private ProgressBar setupProgressBar;

    public WaitingDialog(string message, int timeout = 60000)
    {
      this.InitializeComponent();
      this.deviceStates = new ConcurrentDictionary<string, DeviceStatus>();
      this.messageLabel.Text = message;
      // Captured on the creating (UI) thread, so the timeout and device events reach the dialog there.
      this.syncContext = SynchronizationContext.Current;
      // The timeout value is treated as seconds, so the default 60000 waits 60000 seconds. The
      // continuation runs off the UI thread and posts its changes to the dialog.
      Task.Delay(TimeSpan.FromSeconds(timeout)).ContinueWith(task => this.OnTimeout());
    }

    // Closes once the last reconnecting reader has finished, releasing the semaphore.
    public WaitingDialog(string message, SemaphoreSlim semaphore) : this(message)
    {
      this.setupSemaphore = semaphore;
    }

    // Closes when the task has ended.
    public WaitingDialog(string message, Task task) : this(message)
    {
      this.setupTask = task;
    }

    /// <summary>
    /// Runs on a thread-pool thread, so the sleep does not block the form; the timeout message
    /// stays visible for three seconds before Close is posted.
    /// </summary>
    private void OnTimeout()
    {
      this.syncContext.Post(state => this.messageLabel.Text = "Setup timed out - marking installation as failed", null);
      Thread.Sleep(3000);
      this.syncContext.Post(state => this.Close(), null);
    }

    /// <summary>
    /// Touches controls directly, so it must be called on the UI thread; statuses other than the
    /// two handled close without any message.
    /// </summary>
    public void ShowResultAndClose(StaticSetupStatus status, List<DeviceDocument> deviceDocuments)
    {
      this.setupProgressBar.Enabled = false;
      switch (status)
      {
        case StaticSetupStatus.DmccError:
          MessageBox.Show("An application error to the application has occured. Please close the application and proceed as described in the user manual." + Environment.NewLine + "The module coordinate calculation / camera calibration cannot be performed.");
          break;
        case StaticSetupStatus.PTPTimeout:
          using (PTPErrorDialog ptpErrorDialog = new PTPErrorDialog(deviceDocuments))
            ptpErrorDialog.ShowDialog();
          break;
      }
      this.Close();
    }

    /// <summary>
    /// Starts a task that was created but not yet started; a task that is already completed,
    /// faulted or canceled closes the dialog at once.
    /// </summary>
    private async void WaitingDialog_Load(object sender, EventArgs e)
    {
      // Without a task, closing is left to device events, the timeout or ShowResultAndClose.
      if (this.setupTask == null)
        return;
      switch (this.setupTask.Status)
      {
        case TaskStatus.Created:
          this.setupTask.Start();
          break;
        case TaskStatus.WaitingForActivation:
        case TaskStatus.Running:
          break;
        default:
          this.Close();
          return;
      }
      // The await resumes on the UI thread, so Close runs there.
      await this.setupTask;
      this.Close();
    }

    internal void OnDeviceCompleted(object sender, EventArgs e)
    {
      this.SetDeviceStatus(sender as DeviceDocument, DeviceStatus.Completed);
    }

    internal void OnDeviceFailed(object sender, EventArgs e)
    {
      this.SetDeviceStatus(sender as DeviceDocument, DeviceStatus.Failed);
    }

    private void SetDeviceStatus(DeviceDocument device, DeviceStatus status)
    {
      DeviceStatus previousStatus = DeviceStatus.None;
      this.deviceStates.TryGetValue(device.DeviceName, out previousStatus);
      this.deviceStates[device.DeviceName] = status;
      // Closes only when this update moved a device out of Running and no device is still Running.
      // Example: A and B are Running; A completes and B is still Running, so it returns; B then
      // fails, nothing is Running and B was Running, so it releases and closes. A repeated event
      // for B sees a previous state that is not Running and does nothing.
      if (this.deviceStates.Values.Contains(DeviceStatus.Running) || previousStatus != DeviceStatus.Running)
        return;
      if (this.setupSemaphore != null)
        this.setupSemaphore.Release();
      // Posted through the captured context so Close runs on the UI thread; device events may
      // arrive on other threads.
      this.syncContext.Post(state => this.Close(), null);
    }

    internal void OnDeviceStarted(object sender, EventArgs e)
    {
      // Overwrites any earlier state, so a device can be tracked again after finishing.
      this.deviceStates[(sender as DeviceDocument).DeviceName] = DeviceStatus.Running;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.messageLabel = new Label();
      this.setupProgressBar = new ProgressBar();
      this.SuspendLayout();
      this.messageLabel.AutoSize = true;
      this.messageLabel.BackColor = SystemColors.Control;
      this.messageLabel.Location = new Point(17, 24);
      this.messageLabel.Name = "messageLabel";
      this.messageLabel.Size = new Size(249, 17);
      this.messageLabel.TabIndex = 0;
      this.messageLabel.Text = "I\'m busy...";
      this.messageLabel.UseWaitCursor = true;
      this.setupProgressBar.Location = new Point(12, 56);
      this.setupProgressBar.Name = "setupProgressBar";
      this.setupProgressBar.Size = new Size(455, 23);
      this.setupProgressBar.Style = ProgressBarStyle.Marquee;
      this.setupProgressBar.TabIndex = 1;
      this.setupProgressBar.UseWaitCursor = true;
      this.AutoScaleDimensions = new SizeF(8f, 16f);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BackColor = SystemColors.Control;
      this.ClientSize = new Size(480, 133);
      this.ControlBox = false;
      this.Controls.Add(this.setupProgressBar);
      this.Controls.Add(this.messageLabel);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.Icon = Resources.Icon;
      this.Name = "MessageDialog";
      this.Padding = new Padding(5);
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = "Bottom scan gripper calibration";
      this.TopMost = true;
      this.UseWaitCursor = true;
      this.Load += new EventHandler(this.WaitingDialog_Load);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
