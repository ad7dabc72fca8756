/*
 * Runs the vision steps on the stitched image in `display` and draws their results over it.
 * `RunRollTool` waits for the gap calculation, takes centre-line points from `Calibrator` and
 * measures their spacing with rulers. `ParseSliceDetailsAndTrain` computes a stitcher calibration
 * from the image and `SdsResult`, stores it in `StitcherCalibrationResult`, redraws the markers
 * through `UpdateTrainResults` and then applies the recommended TransY to the camera.
 * `UpdateOverlay` and `BuildGuideLines` redraw the gap lines and the centring brackets, and
 * `SaveReportImage` writes the displayed image to a BMP file. `UpdateTrainResults` and
 * `UpdateOverlay` re-invoke themselves on the UI thread when called from another thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Cognex.VisionPro;
using Cognex.VisionPro.Display;
using Cognex.VisionPro.Exceptions;
using Cognex.VisionPro.ImageFile;
using Newtonsoft.Json;
using BottomScanCalibrator;

namespace BottomScanSetupTool
{
    public partial class DeviceDocument : UserControl
    {
        private void RefreshOnUiThread()
        {
            // Marshals to the UI thread so that ApplyManualGapLines always runs where the display
            // can be touched.
            if (InvokeRequired)
            {
                // Invoke blocks the calling thread until ApplyManualGapLines has finished on the
                // UI thread.
                Invoke(new Action(ApplyManualGapLines));
                // Returning here keeps ApplyManualGapLines from running a second time on the
                // calling thread.
                return;
            }

            ApplyManualGapLines();
        }

        /// <summary>
        /// Reuses the gap-line change handler with null sender and arguments, so the manual lines
        /// are reapplied as if one had just been moved.
        /// </summary>
        private void ApplyManualGapLines() => OnGapLineChanged(null, null);

        /// <returns>Returns the exception if train error encountered, otherwise null</returns>
        public async Task<Exception> RunRollTool(object sender = null, EventArgs e = null)
        {
            // The gap lines are found (or taken from the manual lines) first; the rulers measure
            // between points on them.
            var gapError = await CalculateGapWithTimeout();
            // A gap error is returned unchanged and nothing is measured or drawn.
            if (gapError != null) return gapError;
            var combinedImage = display.Image;
            CogPointMarker[] points;
            try
            {
                points = Calibrator.GetGapCenterLinePoints(combinedImage as CogImage8Grey, 5);
            }
            catch (Exception exc)
            {
                // Clears the result group from the display and, if an older calibration result
                // exists, shows "Error" for TransY; the exception is returned rather than thrown,
                // as the method's contract states.
                UpdateTrainResults(false);
                return exc;
            }

            var graphicList = new CogGraphicInteractiveCollection();
            // Index 0 measures the whole span from the first to the last point, placed 20 px below
            // its expected edge; each later index measures from the previous point to this one, 20
            // px above. For points at X 100, 400 and 700 this gives 600, 300 and 300. With no
            // points, only an empty collection is added.
            for (var i = 0; i < points.Length; i++)
            {
                graphicList.Add(points[i]);
                var ruler = new CogLinearMeasureRuler();
                double a, b, dist;

                if (i == 0)
                {
                    a = points[i].X;
                    b = points[points.Length - 1].X;
                    // ExpectedEdgePixelPosition.Item2 is indexed by i, so it needs at least as
                    // many entries as there are points.
                    ruler.Y = Calibrator.ExpectedEdgePixelPosition.Item2[i] + 20;
                }
                else
                {
                    a = points[i - 1].X;
                    b = points[i].X;
                    ruler.Y = Calibrator.ExpectedEdgePixelPosition.Item2[i] - 20;
                }

                dist = b - a;
                ruler.MeasurementType = CogLinearMeasureTypeConstants.InternalDistance;
                ruler.StartX = a;
                ruler.StartY = ruler.Y;
                ruler.EndX = b;
                ruler.EndY = ruler.Y;
                ruler.Computed.MeasurementType = CogLinearMeasureTypeConstants.InternalDistance;

                // Lets the user drag the ruler and change its measurement type on the display.
                ruler.GraphicDOFEnable = CogRulerDOFConstants.MeasurementTypeVariable | CogRulerDOFConstants.Position;

                // The result's limits decide LengthOk; only the first entry of GetResults is
                // checked below.
                var measureResult = ruler.Measure(combinedImage) as CogLinearMeasureResult;
                var measureResults = measureResult.GetResults();

                CogGraphicLabel text = new CogGraphicLabel()
                {
                    X = points[i].X,
                    Y = points[i].Y + 20,
                };
                CogColorConstants measureColor;

                if (measureResults[0].LengthOk == false)
                {
                    // Produces text such as "Measure Fail,Above High,612.345" when dist exceeds
                    // LimitHigh; any other failure is reported as below low.
                    text.Text = string.Format(
                        "Measure Fail," +
                        (@dist > measureResult.LimitHigh ? "Above High," : "Below Low," )+ @"{0:N3}", @dist);

                    // Roughly 10 px per character, so a 25-character message is taken as 250 px
                    // wide.
                    var textWidth = text.Text.Length * 10;

                    // The failure label is moved left of the point so that it ends at the point.
                    // The exception is the first point when there are more than two points, where
                    // the label starts at the point.
                    if (!(i == 0 && points.Length > 2))
                    {
                        text.X = points[i].X - textWidth;
                    }
                    else
                    {
                        text.X = points[i].X;
                    }

                    text.Color = CogColorConstants.Red;

                    // The failure text goes into StaticGraphics, so RunRollTool does not remove it
                    // when it redraws.
                    Invoke(new Action(() =>
                    {
                        display.StaticGraphics.Add(text, "");
                    }));
                }

                measureColor = measureResults[0].LengthOk ? CogColorConstants.Green : CogColorConstants.Red;
                // The distance label sits 50 px below the failure label's position. When the
                // measurement passes, text keeps its defaults, so the label is at the point's X
                // and 70 px below it.
                graphicList.Add(new CogGraphicLabel() { Text = string.Format("{0:N3}", @dist), X = text.X, Y = text.Y + 50, Color = measureColor });
            }

            // Adding under the same group name that UpdateTrainResults removes means a later train
            // or error replaces these ruler graphics.
            Invoke(new Action(() =>
                display.InteractiveGraphics.AddList(graphicList, ResourceStrings.StringLookup.GetString(8118), true)));

            return null;
        }

        public async Task<Exception> ParseSliceDetailsAndTrain(object sender = null, EventArgs e = null)
        {
            // The do/while(false) block lets the break jump to the single error return after the
            // loop.
            do
            {
                var combinedImage = display.Image;
                var debugGraphics = new CogGraphicCollection();
                StitcherCalibrationResult result;
                try
                {
                    // The cast to CogImage8Grey is inside the try, so a non-grey image comes back
                    // as the returned exception.
                    result = StitchingTrainer.CalculateStitcherCalibration((CogImage8Grey)combinedImage, SdsResult, null);
                }
                catch (Exception exc)
                {
                    UpdateTrainResults(false);
                    return exc;
                }

                // Stored before UpdateTrainResults, because that method and
                // ApplyRecommendedTrainerSettings both read this property.
                StitcherCalibrationResult = result;
                UpdateTrainResults(true);

                display.StaticGraphics.AddList(debugGraphics, "");

                // A failure to apply TransY turns an otherwise successful train into the returned
                // error.
                if (ApplyRecommendedTrainerSettings() == false)
                {
                    break;
                }
                return null;
            }
            while (false);

            return new Exception("Apply Trainer Recommended Setting Error");
        }

        public void UpdateTrainResults(bool success)
        {
            if (InvokeRequired)
            {
                // Runs the whole method again on the UI thread and waits for it to finish.
                Invoke(new MethodInvoker(() => UpdateTrainResults(success)));
                return;
            }

            // Removing the old group first keeps markers and rulers from stacking up over repeated
            // runs.
            if (display.InteractiveGraphics.FindItem(ResourceStrings.StringLookup.GetString(8118), CogDisplayZOrderConstants.Front) >= 0)
            {
                display.InteractiveGraphics.Remove(ResourceStrings.StringLookup.GetString(8118));
            }

            // With no stored result, the old group is still removed, but nothing is redrawn and
            // the label keeps its text.
            if (StitcherCalibrationResult != null)
            {
                display.InteractiveGraphics.AddList(BuildCalibrationMarkers(), ResourceStrings.StringLookup.GetString(8118), true);

                // On failure the markers of the stored result are still drawn, while the label
                // reads "Error".
                trainedTransYLabel.Text = success
                    ? StitcherCalibrationResult.RecommendedTransY.ToString()
                    : "Error";
            }
        }

        private CogGraphicInteractiveCollection BuildCalibrationMarkers()
        {
            var collection = new CogGraphicInteractiveCollection();
            // Returns an empty collection when no calibration result is stored.
            if (StitcherCalibrationResult == null)
            {
                return collection;
            }

            // In manual gap mode the Expected points are kept as well, so they show as yellow
            // crosses; otherwise they are hidden.
            IEnumerable<CalibrationPoint> calibrationPoints = manualGapControlsShown
                ? StitcherCalibrationResult.CalibrationPoints
                : StitcherCalibrationResult.CalibrationPoints.Where(d => d.Found != FoundStatus.Expected);

            foreach (var d in calibrationPoints)
            {
                var p = new CogPointMarker
                {
                    X = d.X_pixel,
                    Y = d.Y_pixel
                };

                CogColorConstants color;
                switch (d.Found)
                {
                    case FoundStatus.Found:
                        color = CogColorConstants.Green;
                        break;
                    case FoundStatus.NearFovEdge:
                        color = CogColorConstants.Red;
                        break;
                    case FoundStatus.NearDataMatrix:
                        color = CogColorConstants.Blue;
                        break;
                    case FoundStatus.Expected:
                        color = CogColorConstants.Yellow;
                        break;
                    case FoundStatus.OutsideImage:
                        color = CogColorConstants.Purple;
                        break;
                    // Any status not listed above throws, so each new FoundStatus value needs its
                    // own case here.
                    default:
                        throw new Exception(ResourceStrings.StringLookup.GetString(8136));
                }

                p.Color = color;
                p.GraphicType = CogPointMarkerGraphicTypeConstants.Cross;
                collection.Add(p);
            }

            // Both labels sit 400 px left of the image's right edge and below its bottom edge. For
            // a 2000×1000 image the TransY label is at (1600, 1200) and the result label at (1600,
            // 1100).
            var recommendedTransYLabel = new CogGraphicLabel
            {
                Text = string.Format("Recommended TransY:{0}", StitcherCalibrationResult.RecommendedTransY),
                X = display.Image.Width - 400,
                Y = display.Image.Height + 200,
            };
            collection.Add(recommendedTransYLabel);

            // FinalScore is multiplied by 100, so a passing score of 0.875 reads "PASS,87.5%".
            var resultLabel = new CogGraphicLabel()
            {
                Text = string.Format("{0},{1}%",
                    StitcherCalibrationResult.Pass ? "PASS" : "FAIL",
                    StitcherCalibrationResult.FinalScore * 100d),
                X = display.Image.Width - 400,
                Y = display.Image.Height + 100,
                Color = StitcherCalibrationResult.Pass ? CogColorConstants.Green : CogColorConstants.Red
            };
            collection.Add(resultLabel);

            return collection;
        }

        internal void UnsubscribeCameraUpdates()
        {
            // Undoes SubscribeCameraUpdates; removing a handler that was never added leaves the
            // event unchanged.
            Camera.ImageUpdated -= OnCameraImageReady;
        }

        /// <summary>
        /// Returns false when no calibration result is stored or the camera call throws; in the
        /// second case a message naming DeviceName is shown instead of rethrowing.
        /// </summary>
        public bool ApplyRecommendedTrainerSettings()
        {
            bool applied = false;
            if (StitcherCalibrationResult != null)
            {
                try
                {
                    // TransY is assigned before SetStitchingParams is called, and transYLabel
                    // changes only after both succeed.
                    Camera.Parameters.TransY = StitcherCalibrationResult.RecommendedTransY;
                    Camera.SetStitchingParams();
                    applied = true;
                    transYLabel.Text = Camera.Parameters.TransY.ToString();
                }
                catch (Exception e)
                {
                    MessageBox.Show(ResourceStrings.StringLookup.GetString(8292) + DeviceName + ResourceStrings.StringLookup.GetString(8372));
                }
            }

            return applied;
        }

        internal void SaveReportImage(ReportData reportData, bool uploadSucceed)
        {
            // Each report gets a folder named after its timestamp inside FolderPath;
            // CreateDirectory also creates any missing parent folders.
            var folder = Path.Combine(reportData.FolderPath, reportData.Timestamp);
            if (Directory.Exists(folder) == false)
            {
                Directory.CreateDirectory(folder);
            }

            // The file name prefix depends on whether the upload succeeded. It is followed by the
            // camera serial, a lookup string, the timestamp and a closing lookup string.
            var filename = ResourceStrings.StringLookup.GetString(8418);
            if (uploadSucceed)
            {
                filename = ResourceStrings.StringLookup.GetString(8438);
            }

            var fullname = filename
                           + Camera.GetSerialNumber()
                           + ResourceStrings.StringLookup.GetString(8456)
                           + reportData.Timestamp
                           + ResourceStrings.StringLookup.GetString(8462);
            var imagePath = Path.Combine(folder, fullname);
            // Writes the current display image to a new BMP file opened in write mode.
            var imageFile = new CogImageFileBMP();
            imageFile.Open(imagePath, CogImageFileModeConstants.Write);
            imageFile.Append(display.Image);
            imageFile.Close();
        }

        #region Data Uploader

        internal void SubscribeCameraUpdates()
        {
            // Each call adds another handler, so subscribing twice makes OnCameraImageReady run
            // twice per image update.
            Camera.ImageUpdated += OnCameraImageReady;
        }

        #endregion

        private void UpdateOverlay(bool success)
        {
            if (InvokeRequired)
            {
                // Runs the whole method again on the UI thread and waits for it to finish.
                Invoke(new MethodInvoker(() => UpdateOverlay(success)));
                return;
            }

            // With no image, no labels or graphics change, but OnVisionToolRan is still raised at
            // the end.
            if (display.Image != null)
            {
                // The three groups are cleared before redrawing, so repeated runs do not stack
                // lines.
                ClearStaticGraphics();

                if (success)
                {
                    // The magenta gap lines are drawn only when no conveyor boundary is showing.
                    if (ConveyorBoundaryOne == null || !ConveyorBoundaryOne.Visible)
                    {
                        Calibrator.TopGapLine.Color = CogColorConstants.Magenta;
                        Calibrator.BottomGapLine.Color = CogColorConstants.Magenta;
                        display.StaticGraphics.Add(Calibrator.TopGapLine, ResourceStrings.StringLookup.GetString(8474));
                        display.StaticGraphics.Add(Calibrator.BottomGapLine, ResourceStrings.StringLookup.GetString(8474));
                    }

                    if (!UsingManualGap)
                    {
                        // The gap counts as centred when it is off target by less than
                        // GapCenterPositionDevMax. With a centre of 1010, a target of 1000 and a
                        // maximum of 20, it is centred and the brackets are green.
                        var centered = Math.Abs(Calibrator.UsableFovCenter.Item1 - Calibrator.TargetGapCenterPosition) < BSConstants.GapCenterPositionDevMax;
                        display.StaticGraphics.AddList(BuildGuideLines(centered), ResourceStrings.StringLookup.GetString(8504));
                    }

                    conveyorRollLabel.Text = Calibrator.ConveyorRoll.ToString(ResourceStrings.StringLookup.GetString(8034));
                    List<int> usableFov = Calibrator.UsableFov;
                    // UsableFov must hold at least two entries, its start and end.
                    sliceLabel.Text = string.Format("Slice Location: {0} - {1}", usableFov[0], usableFov[1]);
                }
                else
                {
                    sliceLabel.Text = "Error";
                    conveyorRollLabel.Text = "Error";
                }
            }

            // Raised on both success and failure, so listeners learn that the tool ran either way.
            OnVisionToolRan(EventArgs.Empty);
        }

        private void ClearStaticGraphics()
        {
            // Each group is removed only when it is present among the display's z-order groups.
            if (display.StaticGraphics.ZOrderGroups.IndexOf(ResourceStrings.StringLookup.GetString(8474)) > -1)
            {
                display.StaticGraphics.Remove(ResourceStrings.StringLookup.GetString(8474));
            }

            if (display.StaticGraphics.ZOrderGroups.IndexOf(ResourceStrings.StringLookup.GetString(8564)) > -1)
            {
                display.StaticGraphics.Remove(ResourceStrings.StringLookup.GetString(8564));
            }

            if (display.StaticGraphics.ZOrderGroups.IndexOf(ResourceStrings.StringLookup.GetString(8504)) > -1)
            {
                display.StaticGraphics.Remove(ResourceStrings.StringLookup.GetString(8504));
            }
        }

        private CogGraphicCollection BuildGuideLines(bool centered)
        {
            // Builds a "[" bracket at x = 0 and a "]" bracket at the sensor width, each 400 px
            // tall and centred vertically, with 200 px arms. For a sensor 1000 px high the
            // vertical lines run from y 300 to 700.
            double center = GetSensorHeight() / 2;

            var leftLine = new CogLineSegment
            {
                Color = centered ? CogColorConstants.Green : CogColorConstants.Yellow,
                Interactive = false,
                StartX = 0d,
                EndX = 0d,
                StartY = center - 200d,
                EndY = center + 200d,
                LineWidthInScreenPixels = 2
            };

            // Copies leftLine and keeps its start at (0, center-200), giving a top arm to (200,
            // center-200).
            var leftTop = new CogLineSegment(leftLine)
            {
                EndY = center - 200d,
                EndX = 200d
            };

            // Keeps leftLine's end at (0, center+200) and moves the start there, giving a bottom
            // arm from there to (200, center+200).
            var leftBottom = new CogLineSegment(leftLine)
            {
                StartY = center + 200d,
                EndX = 200d
            };

            var rightLine = new CogLineSegment(leftLine)
            {
                StartX = GetSensorWidth(),
                EndX = GetSensorWidth()
            };

            // The right arms point inward, ending 200 px left of the sensor width.
            var rightTop = new CogLineSegment(rightLine)
            {
                EndY = center - 200d,
                EndX = GetSensorWidth() - 200d
            };

            var rightBottom = new CogLineSegment(rightLine)
            {
                StartY = center + 200d,
                EndX = GetSensorWidth() - 200d
            };

            var guideLines = new CogGraphicCollection();
            guideLines.Add(leftLine);
            guideLines.Add(leftBottom);
            guideLines.Add(leftTop);
            guideLines.Add(rightLine);
            guideLines.Add(rightBottom);
            guideLines.Add(rightTop);

            // When the gap is off centre, a yellow hint label is added at x = 100, 100 px above
            // the top of the brackets.
            if (!centered)
            {
                guideLines.Add(new CogGraphicLabel()
                {
                    Text = ResourceStrings.StringLookup.GetString(8596),
                    X = 100d,
                    Y = leftLine.StartY - 100d,
                    Color = CogColorConstants.Yellow,
                    Alignment = CogGraphicLabelAlignmentConstants.BaselineLeft,
                });
            }

            return guideLines;
        }
    }
}
