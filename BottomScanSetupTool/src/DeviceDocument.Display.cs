/*
 * Loads or acquires an image, lays out the interactive overlay, keeps the region of interest
 * inside the image, and pushes the final reader settings to the camera. Images reach DisplayImage
 * from the image file tool's run event; DisplayImage resets the calibrator and, in Static mode
 * only, rebuilds the ROI, clip lines and boundary lines. MarkImageChanged and ClampRoiToImage work
 * as a pair through the shared imageChangePending flag: the first only sets it, and the second
 * does nothing until it is set. SetAdvancedToolSettings configures the checkerboard tool and
 * switches between manual and automatic gap mode, which shows or hides the boundary lines and
 * enables or disables the roll button. ApplyFinalizedReaderSettings queues a batch of camera
 * commands and, for non-virtual devices, returns how many ended up as errors or unsent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Cognex.VisionPro;
using Cognex.VisionPro.ImageFile;
using Cognex.VisionPro.CalibFix;
using Cognex.VisionPro3D;
using BottomScanCalibrator;
using BottomScanCalibrator.Parameters;
using BottomScanCalibrator.Resources;

namespace BottomScanSetupTool
{
    public partial class DeviceDocument : UserControl
    {
        /// <summary>
        /// The finder and fiducial values are cast from raw integers. SetAdvancedToolSettings pairs
        /// either of the two finder values with the fiducial-mark value, and every other finder
        /// with the no-mark value.
        /// </summary>
        private const CogCalibCheckerboardFeatureFinderConstants FiducialFeatureFinder = (CogCalibCheckerboardFeatureFinderConstants)3;
        private const CogCalibCheckerboardFeatureFinderConstants FiducialFeatureFinderAlternate = (CogCalibCheckerboardFeatureFinderConstants)5;
        private const CogCalibCheckerboardFiducialConstants FeatureFinderFiducialMark = (CogCalibCheckerboardFiducialConstants)3;
        private const CogCalibCheckerboardFiducialConstants NoFiducialMark = (CogCalibCheckerboardFiducialConstants)0;

        // ====== Methods ======
        private void OnImageToolRan(object sender, EventArgs e)
        {
            // The explicit cast requires the file tool's output to be an 8-bit grey image. Any
            // other non-null image type throws InvalidCastException here.
            DisplayImage((CogImage8Grey)imageFileTool.OutputImage);
        }

        private void DisplayImage(ICogImage newImage)
        {
            // Both graphic collections are cleared and the calibrator is reset before the image is
            // swapped. As a result, a new or null image never keeps markers or calibration results
            // from the previous one.
            display.InteractiveGraphics.Clear();
            display.StaticGraphics.Clear();
            Calibrator.ResetCalibrator();
            display.Image = newImage;

            // A null image leaves an empty display with no overlay. Non-Static modes show the
            // image without the ROI or any lines.
            if (newImage == null)
            {
                return;
            }
            if (Mode != DeviceDocumentMode.Static)
            {
                return;
            }

            // The ROI is stretched to cover the whole image. For a 1280x1024 image it becomes X 0,
            // Y 0, width 1280, height 1024.
            display.InteractiveGraphics.Add(Roi, "ROI", true);
            Roi.Y = 0;
            Roi.X = 0;
            Roi.Width = newImage.Width;
            Roi.Height = newImage.Height;

            // The clip lines take the calibrator's clip positions as they stand after the
            // ResetCalibrator call above.
            leftClipLine.X = Calibrator.LeftClip;
            rightClipLine.X = Calibrator.RightClip;

            ConveyorBoundaryTwo.StartX = 0;
            ConveyorBoundaryOne.StartX = 0;
            ConveyorBoundaryTwo.EndX = newImage.Width;
            ConveyorBoundaryOne.EndX = newImage.Width;

            // Start and end Y are equal, so each boundary is horizontal and spans the full width.
            // With integer division, a 1024-pixel-high image puts the first line at y 256 and the
            // second at y 512.
            ConveyorBoundaryOne.EndY = newImage.Height / 4;
            ConveyorBoundaryOne.StartY = ConveyorBoundaryOne.EndY;
            ConveyorBoundaryTwo.EndY = newImage.Height / 2;
            ConveyorBoundaryTwo.StartY = ConveyorBoundaryTwo.EndY;

            // All four lines go into the same ClassificationArea z-order group.
            display.InteractiveGraphics.Add(ConveyorBoundaryOne, "ClassificationArea", false);
            display.InteractiveGraphics.Add(ConveyorBoundaryTwo, "ClassificationArea", false);
            display.InteractiveGraphics.Add(leftClipLine, "ClassificationArea", false);
            display.InteractiveGraphics.Add(rightClipLine, "ClassificationArea", false);
        }

        private void AddCalibrationMarkers()
        {
            CogGraphicInteractiveCollection markers = new CogGraphicInteractiveCollection();
            try
            {
                // Removing the old ValidationZone group first stops markers from piling up when
                // this runs again. The index check skips removal when no such group exists yet.
                if (display.InteractiveGraphics.ZOrderGroups.IndexOf("ValidationZone") > -1)
                {
                    display.InteractiveGraphics.Remove("ValidationZone");
                }

                IEnumerable<Cog3DVect2> calibrationPoints = Calibrator.PointsRaw2D;
                // Markers are drawn only when the checkerboard tool reports calibrated and there
                // is at least one raw 2D point. Otherwise the group stays removed and nothing is
                // added.
                if (Calibrator.CheckerboardTool.Calibrated && calibrationPoints.Any())
                {
                    foreach (Cog3DVect2 point in calibrationPoints)
                    {
                        CogPointMarker marker = new CogPointMarker()
                        {
                            X = point.X
                        };
                        marker.Y = point.Y;
                        markers.Add(marker);
                    }
                    display.InteractiveGraphics.AddList(markers, "ValidationZone", false);
                }
            }
            finally
            {
                // The local collection is disposed on every path, including when no markers were
                // added.
                if (markers != null)
                {
                    markers.Dispose();
                }
            }
        }

        public int ApplyFinalizedReaderSettings(BSSystemParameters systemParameters, BSInstallationParameters installationParameters)
        {
            // The FoV list is derived from the system FoV height and the calibrator's usable FoV,
            // and is passed unchanged to the image settings below.
            List<int> scalableFov = Camera.GetSettableFov(systemParameters.FoVHeight_px, Calibrator.UsableFov);

            Status decoderInterleaveOverride;
            Status decoderSearchDrivenOverride;
            // Upstream and Downstream get opposite interleave and search-driven overrides; any other
            // direction sends NA for both.
            switch (Direction)
            {
                case BSDirection.Upstream:
                    decoderInterleaveOverride = BottomScanCalibrator.Status.On;
                    decoderSearchDrivenOverride = BottomScanCalibrator.Status.Off;
                    break;
                case BSDirection.Downstream:
                    decoderInterleaveOverride = BottomScanCalibrator.Status.Off;
                    decoderSearchDrivenOverride = BottomScanCalibrator.Status.On;
                    break;
                default:
                    decoderInterleaveOverride = BottomScanCalibrator.Status.NoChange;
                    decoderSearchDrivenOverride = BottomScanCalibrator.Status.NoChange;
                    break;
            }

            try
            {
                // Training is switched off and the queue is cleared before commands are added, so
                // SendAll sends only this batch.
                Camera.Parameters.DoTraining = false;
                Camera.Manager.ClearAll();
                Camera.Manager.AddTriggerSettings(TriggerType.Continuous, IntervalMode.Distance,
                    installationParameters.InputType,
                    systemParameters.AcqInterval_um,
                    systemParameters.EncoderResolution_um,
                    0,
                    systemParameters.Exposure_us,
                    systemParameters.GetDecoderTimeout_ms(Camera.Parameters.DecoderImageOverlap.GetValueOrDefault()),
                    DelayType.Distance,
                    systemParameters.TriggerStartDelay,
                    systemParameters.TriggerEndDelay,
                    BottomScanCalibrator.Status.Off, BottomScanCalibrator.Status.Off);
                Camera.Manager.AddImageSettings(BottomScanCalibrator.Status.On, scalableFov,
                      systemParameters.Gain,
                      HDRMode.Off, ImageFormat.NoChange, ImageSize.NoChange, decoderInterleaveOverride, decoderSearchDrivenOverride, BSConstants.ImageBufferSize_b);
                // Script settings carry the camera parameters as JSON bytes, plus the formatting
                // script read from the calibrator assembly's embedded resources.
                Camera.Manager.AddScriptSettings(
                            Camera.Parameters.GetJsonBytes(),
                            Assembly.GetAssembly(typeof(BSCalibrator)).GetResourceFileBytes("WrapperFormattingScript.dmscript"),
                            BottomScanCalibrator.Status.On);
                Camera.Manager.AddMSSettings(MSMode.On, installationParameters.MRSGroupName);
                Camera.Manager.AddPTPSettings(BottomScanCalibrator.Status.Off, BottomScanCalibrator.Status.Off, BottomScanCalibrator.Status.NoChange);
                Camera.Manager.SendAll();
            }
            catch (Exception e)
            {
                // The exception is only written to the console. The method carries on and still
                // returns a count below.
                Console.WriteLine("Error: " + e.Message);
            }

            // For non-virtual devices the result is the number of error commands plus unsent
            // commands, so 0 means every command went through.
            if (DeviceDocumentType != DeviceDocumentType.Virtual)
            {
                return Camera.Manager.ErrorCommands.Count + Camera.Manager.UnsentCommands.Count;
            }

            // Virtual devices skip the command counts, apply the stitching parameters, and always
            // return 0.
            Camera.SetStitchingParams();
            return 0;
        }

        private void MarkImageChanged(object sender, EventArgs e)
        {
            imageChangePending = true;
        }

        private void ClampRoiToImage(object sender, EventArgs e)
        {
            if (display.Image == null)
            {
                return;
            }
            // The flag is cleared before clamping, so each marked change is clamped once. Without
            // a pending change, this handler does nothing.
            if (!imageChangePending)
            {
                return;
            }
            imageChangePending = false;

            // If the ROI hangs off the left edge but still overlaps the image, its width shrinks
            // by the overhang: X -20 with width 100 becomes X 0 with width 80. If it lies wholly
            // off the left edge, only X moves to 0.
            if (Roi.X < 0)
            {
                if (Roi.X + Roi.Width > 0)
                {
                    Roi.Width = Roi.Width + Roi.X;
                }
                Roi.X = 0;
            }
            // An ROI starting past the right edge is pulled back so its right edge meets the image
            // edge. On a 640-wide image, X 700 with width 100 becomes X 540.
            if (Roi.X > display.Image.Width)
            {
                Roi.X = display.Image.Width - Roi.Width;
            }
            if (Roi.Y < 0)
            {
                if (Roi.Y + Roi.Height > 0)
                {
                    Roi.Height += Roi.Y;
                }
                Roi.Y = 0;
            }
            if (Roi.Y > display.Image.Height)
            {
                Roi.Y = display.Image.Height - Roi.Height;
            }
            // These trims run after the position fixes so the ROI never extends past the right or
            // bottom edge. For example, X 600 with width 100 on a 640-wide image becomes width 40.
            if (Roi.X + Roi.Width > display.Image.Width)
            {
                Roi.Width = display.Image.Width - Roi.X;
            }
            if (Roi.Y + Roi.Height > display.Image.Height)
            {
                Roi.Height = display.Image.Height - Roi.Y;
            }
        }

        private void OpenImageFile(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Image Files (*.bmp;*.png;*.jpg;*.tif;*.idb)|*.bmp;*.png;*.jpg;*.tif;*.idb";
            openFileDialog.RestoreDirectory = true;
            try
            {
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    imageFileTool.Operator.Open(openFileDialog.FileName,
                        CogImageFileModeConstants.Read);
                    // After Run, display.Image is read to build the bitmap for
                    // imageArrivedHandler. That event fires only when the dialog returns OK.
                    imageFileTool.Run();
                    display.DrawingEnabled = true;
                    imageArrivedHandler?.Invoke(sender, new ImageArrivedDeviceDocumentEventArgs(this, display.Image.ToBitmap()));
                }
            }
            finally
            {
                if (openFileDialog != null)
                {
                    openFileDialog.Dispose();
                }
            }
        }

        public void Acquire()
        {
            // The previous image is kept so it can be restored if triggering throws. On success
            // the display stays empty until another image is set.
            CogImage8Grey previousImage = (CogImage8Grey)display.Image;
            display.Image = null;
            try
            {
                Camera.TriggerOn();
                // The trigger stays on for 50 ms before it is turned off, and the calling thread
                // blocks for that time.
                Thread.Sleep(50);
                Camera.TriggerOff();
            }
            catch
            {
                display.Image = previousImage;
            }
        }

        public void SetAdvancedToolSettings(CogCalibCheckerboardFeatureFinderConstants checkerAlgorithm,
                                            BSConveyorRollAlgorithmConstants rollAlgorithm,
                                            BSConveyorRollAlgorithmSearchModeConstants rollSearchMode,
                                            bool roiEnabled)
        {
            // The finder is set first, then the fiducial mark chosen to match it.
            Calibrator.CheckerboardTool.FeatureFinder = checkerAlgorithm;
            Calibrator.RollAlgorithmTarget = rollAlgorithm;
            Calibrator.RollSearchMode = rollSearchMode;
            Roi.Visible = roiEnabled;
            if (checkerAlgorithm == FiducialFeatureFinder || checkerAlgorithm == FiducialFeatureFinderAlternate)
            {
                Calibrator.CheckerboardTool.FiducialMark = FeatureFinderFiducialMark;
            }
            else
            {
                Calibrator.CheckerboardTool.FiducialMark = NoFiducialMark;
            }
            // Only the Manual roll algorithm selects the manual gap. Every other value uses
            // automatic mode.
            if (rollAlgorithm == BSConveyorRollAlgorithmConstants.Manual)
            {
                ApplyManualGap();
            }
            else
            {
                ApplyAutoGap();
            }
        }

        /// <summary>
        /// Automatic mode hides the manual boundary lines and enables the roll button.
        /// </summary>
        private void ApplyAutoGap()
        {
            UsingManualGap = false;
            rollButton.Enabled = true;
            ConveyorBoundaryOne.Visible = false;
            ConveyorBoundaryTwo.Visible = false;
        }

        /// <summary>
        /// Manual mode shows both boundary lines for placement, disables the roll button, and
        /// clears the static graphics.
        /// </summary>
        private void ApplyManualGap()
        {
            UsingManualGap = true;
            rollButton.Enabled = false;
            ConveyorBoundaryOne.Visible = true;
            ConveyorBoundaryTwo.Visible = true;
            ClearStaticGraphics();
        }
    }
}
