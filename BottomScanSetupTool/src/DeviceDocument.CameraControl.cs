/*
 * Camera and reader plumbing for the device document: setters and getters forward exposure and
 * gain to the current camera, returning zero or doing nothing when none is attached. Reader events
 * are re-pointed at whichever waiting dialog is shown, and cleanup detaches every vision-tool
 * handler before closing the camera connection. Manual gap edits feed the calibrator and refresh
 * the overlay.
 */
using Cognex.VisionPro;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BottomScanSetupTool
{
	public partial class DeviceDocument : UserControl
	{
		private void OnGapLineChanged(object sender, CogChangedEventArgs e)
		{
			// Line edits are ignored outside manual gap mode; otherwise both boundaries go to the
			// calibrator and its success flag drives the overlay.
			if (!UsingManualGap)
			{
				return;
			}
			bool boundariesSet = Calibrator.ManualSetConveyorBoundaries(new List<CogLineSegment>
			{
				ConveyorBoundaryOne,
				ConveyorBoundaryTwo
			});
			UpdateOverlay(boundariesSet);
		}

		public void Cleanup()
		{
			// A null handler field yields an empty array, so nothing is removed; handlers are
			// detached before the camera connection closes.
			Delegate[] handlers = visionToolRanHandler?.GetInvocationList() ?? new Delegate[0];
			for (int i = 0; i < handlers.Length; i++)
			{
				VisionToolRan -= (EventHandler)handlers[i];
			}
			Camera?.CleanupConnection();
		}

		public void SetExposure(int exposure)
		{
			Camera?.SetExposure(exposure);
		}

		public int GetExposure()
		{
			// The property is read once so the null check and the call use the same camera.
			BottomScanCalibrator.BSCamera camera = Camera;
			if (camera == null)
			{
				return 0;
			}
			return camera.GetExposure();
		}

		public void SetGain(double gain)
		{
			BottomScanCalibrator.BSCamera camera = Camera;
			if (camera == null)
			{
				return;
			}
			camera.SetGain(gain);
		}

		public double GetGain()
		{
			BottomScanCalibrator.BSCamera camera = Camera;
			if (camera == null)
			{
				return 0.0;
			}
			return camera.GetGain();
		}

		public bool HasStaticBeenRun()
		{
			// Virtual documents always count as run; a real one needs a stitcher timeout, a static
			// timestamp and an encoder resolution above zero.
			if (DeviceDocumentType == DeviceDocumentType.Virtual)
			{
				return true;
			}
			double? stitcherTimeoutMs = Camera.Parameters.StitcherTimeoutMs;
			if (!stitcherTimeoutMs.HasValue)
			{
				return false;
			}
			if (Camera.Parameters.StaticTimestamp == null)
			{
				return false;
			}
			return Camera.GetEncoderResolution() > 0.0;
		}

		private void OnHelpLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			MessageBox.Show(ResourceStrings.StringLookup.GetString(8998));
		}

		public void AddReconnectionSubscriptions(WaitingDialog waitingDialog)
		{
			Delegate[] handlers = readerConnected?.GetInvocationList() ?? new Delegate[0];
			for (int i = 0; i < handlers.Length; i++)
			{
				Delegate handler = handlers[i];
				// Only handlers declared on WaitingDialog are removed, so an earlier dialog's
				// subscriptions are dropped while other subscribers stay attached.
				if (handler.Method.DeclaringType == typeof(WaitingDialog))
				{
					ReaderConnected -= (EventHandler)handler;
				}
			}

			handlers = readerConnectionFailed?.GetInvocationList() ?? new Delegate[0];
			for (int i = 0; i < handlers.Length; i++)
			{
				Delegate handler = handlers[i];
				if (handler.Method.DeclaringType == typeof(WaitingDialog))
				{
					ReaderConnectionfailed -= (EventHandler)handler;
				}
			}

			handlers = readerDisconnectedHandler?.GetInvocationList() ?? new Delegate[0];
			for (int i = 0; i < handlers.Length; i++)
			{
				Delegate handler = handlers[i];
				if (handler.Method.DeclaringType == typeof(WaitingDialog))
				{
					ReaderDisconnected -= (EventHandler)handler;
				}
			}

			// Each event gets exactly one dialog handler, even when this method is called again.
			ReaderConnected += new EventHandler(waitingDialog.OnDeviceCompleted);
			ReaderConnectionfailed += new EventHandler(waitingDialog.OnDeviceFailed);
			ReaderDisconnected += new EventHandler(waitingDialog.OnDeviceStarted);
		}

		private void SetClipLinesVisible(bool visible)
		{
			rightClipLine.Visible = visible;
			leftClipLine.Visible = visible;
		}

		private void SetGapButtonsVisible(bool visible)
		{
			perspectiveButton.Visible = visible;
			rollButton.Visible = visible;
		}

		internal void SetManualGapControlsVisible(bool usingManualGap)
		{
			SetClipLinesVisible(usingManualGap);
			SetGapButtonsVisible(usingManualGap);
			// Records which mode's controls are currently shown.
			manualGapControlsShown = usingManualGap;
		}

		private void OnSdsResultTextChanged(object sender, EventArgs e)
		{
			SdsResult = SdsResultBox.Text;
		}

		protected override void Dispose(bool disposing)
		{
			// Managed components are released only on an explicit dispose, not from a finalizer.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
