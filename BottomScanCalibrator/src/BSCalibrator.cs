using System;
using System.Collections.Generic;
using System.Linq;
using Cognex.VisionPro;
using Cognex.VisionPro.Implementation;
using Cognex.VisionPro.Blob;
using Cognex.VisionPro.CalibFix;
using Cognex.VisionPro.Caliper;
using Cognex.VisionPro.Exceptions;
using Cognex.VisionPro.ImageProcessing;
using Cognex.VisionPro.LineMax;
using Cognex.VisionPro3D;

using static System.Math;

namespace BottomScanCalibrator
{
    public class BSCalibrator
    {
        #region Camera and Equipment Constants

        // Focal length of lens in mm
        public const double f = 16.0;
        // Pixel size in mm for GigE camera
        public const double Ps = 0.00345;

        /// <summary>
        /// Horizontal image center in pixels
        ///         
        /// 1-23-2020        Changed Ox to 1224.  This is 2448/2.0 so we are now in the center of the FOV.
        ///                  
        /// </summary>
        public int Ox = 1224;
        /// <summary>
        /// Vertical image center in pixels
        /// </summary>
        public int Oy;

        #endregion

        #region Private Members

        private readonly Cog3DVect2Collection _vanishingPoints;
        public CogCalibCheckerboard CheckerboardTool;

        private string _eulerOrder = "XYZ";
        public double TargetGapCenterPosition = BSConstants.GetTargetGapCenterPosition(BSStaticConstants.DefaultDevice);
        private readonly List<CogFitLineResult> _xLineFits;
        private readonly List<CogFitLineResult> _yLineFits;
        private double _gridPitch = 5.0;
        private CogLineSegment _topGapLine;
        private int _leftClip;
        private int _rightClip;
        private CogLineSegment _bottomGapLine;
        private readonly Cog3DVect2Collection _pointsRaw2D;
        private readonly Cog3DVect3Collection _pointsModel3D;
        private double _pan;
        private double _tilt;
        private double _checkerRoll;
        private double _conveyorRoll;
        private double _dpi;
        private bool _isPerspectiveReady;
        private bool _isRollReady;
        private bool _panNearParallel;
        private bool _tiltNearParallel;
        private double _targetDPI = 211;
        private double _targetDPIThreshold = 11;

        /// <summary>
        /// Roll algorithm should be optimized for the next step. (Scanning or calibration)
        /// </summary>
        public BSConveyorRollAlgorithmConstants RollAlgorithmTarget;
        /// <summary>
        /// Search mode for roll algorithm should be optimized for the given use. (Dense or spaced text, for either Testing or Scanning)
        /// </summary>
        public BSConveyorRollAlgorithmSearchModeConstants RollSearchMode;
        #endregion

        #region Constructors and Initialization

        public BSCalibrator(string deviceType)
        {
            _vanishingPoints = new Cog3DVect2Collection();
            CheckerboardTool = new CogCalibCheckerboard
            {
                ComputationMode = CogCalibFixComputationModeConstants.PerspectiveAndRadialWarp,
                FiducialMark = CogCalibCheckerboardFiducialConstants.None,
                FeatureFinder = CogCalibCheckerboardFeatureFinderConstants.CheckerboardExhaustive
            };
            _pointsRaw2D = new Cog3DVect2Collection();
            _pointsModel3D = new Cog3DVect3Collection();
            _xLineFits = new List<CogFitLineResult>();
            _yLineFits = new List<CogFitLineResult>();

            SetDeviceType(deviceType);
        }
        #endregion

        #region Public Properties

        /// <value>
        /// The Y distance of the sequential points in the physical checkerboard calibration target,
        /// which must also correspond to X distance.
        /// </value>
        public double GridPitch
        {
            get => _gridPitch;
            set => _gridPitch = value;
        }

        /// <value>
        /// The X-direction grid pitch lines.
        /// </value>
        public List<CogFitLineResult> XLineFits => _xLineFits;

        /// <value>
        /// The Y-direction grid pitch lines.
        /// </value>
        public List<CogFitLineResult> YLineFits => _yLineFits;

        /// <summary>
        /// The top gap.
        /// </summary>
        public CogLineSegment TopGapLine
        {
            get => _topGapLine;
            private set => _topGapLine = value;
        }

        /// <summary>
        /// Far left bound of print sweep.
        /// </summary>
        public int LeftClip
        {
            get => _leftClip;
            // The clip is bounded at 0. RightClip is bounded at the last sensor column, so
            // SetDeviceType must run before it to set Ox.
            private set => _leftClip = Math.Max(value, 0);
        }

        /// <summary>
        /// Far right bound of print sweep.
        /// </summary>
        public int RightClip
        {
            get => _rightClip;
            private set => _rightClip = Math.Min(value, (Ox * 2) - 1);
        }

        /// <summary>
        /// The bottom gap.
        /// </summary>
        public CogLineSegment BottomGapLine
        {
            get => _bottomGapLine;
            private set => _bottomGapLine = value;
        }

        /// <value>
        /// The collection of all checkerboard feature points in image coordinates.
        /// </value>
        public Cog3DVect2Collection PointsRaw2D => _pointsRaw2D;

        /// <value>
        /// The collection of all checkerboard target coordinates, in millimeters, starting at zero.
        /// </value>
        public Cog3DVect3Collection PointsModel3D => _pointsModel3D;

        /// <value>
        /// The X vanishing point, the intersection of all lines parallel to the X-reticle, in image coordinates.
        /// </value>
        public Cog3DVect2 XVanishingPoint => _vanishingPoints.Count != 2 ? new Cog3DVect2(0, 0) : _vanishingPoints[0];

        /// <value>
        /// The Y vanishing point, the intersection of all lines parallel to the Y-reticle, in image coordinates.
        /// </value>
        public Cog3DVect2 YVanishingPoint => _vanishingPoints.Count != 2 ? new Cog3DVect2(0, 0) : _vanishingPoints[1];

        /// <value>
        /// The Euler axes order used for converting a rotation matrix to Euler form.
        /// </value>
        public string EulerOrder
        {
            get => _eulerOrder;
            set
            {
                // The value is accepted only if it is a permutation of X, Y and Z. Anything else
                // is silently ignored. A null value throws here.
                char[] charArray = value.ToCharArray();
                Array.Sort(charArray);
                string sortedEulerOrder = new string(charArray);
                if (value.Length < 3 || sortedEulerOrder != "XYZ")
                    return;

                _eulerOrder = value;
                // Settings have changed, so need to update the angle calculations
                CalculateEulerAngles();
            }
        }

        /// <value>
        /// The pan (yaw) angle.
        /// </value>
        public double Pan
        {
            get => _pan;
            private set => _pan = value;
        }

        /// <value>
        /// The tilt (pitch) angle.
        /// </value>
        public double Tilt
        {
            get => _tilt;
            private set => _tilt = value;
        }

        public void SetHorizontalBoundaries(int leftClip, int rightClip)
        {
            LeftClip = leftClip;
            RightClip = rightClip;
        }

        /// <value>
        /// The checkerboard roll angle.
        /// </value>
        public double CheckerRoll
        {
            get => _checkerRoll;
            private set => _checkerRoll = value;
        }

        /// <value>
        /// The conveyor roll angle.
        /// </value>
        public double ConveyorRoll
        {
            get => _conveyorRoll;
            private set => _conveyorRoll = value;
        }

        /// <value>
        /// The result value of the calibration.
        /// </value>
        public double DPI
        {
            get => _dpi;
            private set => _dpi = value;
        }

        /// <summary>
        /// Check if the perspective angles and roll angles are validly calculated.
        /// </summary>
        /// <returns>
        /// Returns True when a target has been properly imaged, and the calibrator has found valid pan, tilt, and checkerboard roll angles.
        /// </returns>
        public bool IsReady
        {
            get { return IsPerspectiveReady && IsRollReady; }
        }

        /// <summary>
        /// Check if the perspective angles or roll angles are validly calculated.
        /// </summary>
        /// <returns>
        /// Returns True when a target has been properly imaged, or when the calibrator does has found valid pan, tilt, or checkerboard roll angles.
        /// </returns>
        public bool IsAnyReady
        {
            get { return IsPerspectiveReady || IsRollReady; }
        }

        /// <value>
        /// Returns True when an image target has been constructed and the perspective values have been calculated.
        /// </value>
        public bool IsPerspectiveReady
        {
            get => _isPerspectiveReady;
            private set => _isPerspectiveReady = value;
        }

        /// <value>
        /// Returns True when an image target has been constructed, or when the conveyor boundaries have been manually set.
        /// </value>
        public bool IsRollReady
        {
            get => _isRollReady;
            private set => _isRollReady = value;
        }

        /// <summary>
        /// Checks if the pan is so close to zero, that it will be set to zero, to avoid singularity.
        /// </summary>
        public bool PanNearParallel
        {
            get => _panNearParallel;
            private set => _panNearParallel = value;
        }

        /// <summary>
        /// Checks if the tilt is so close to zero, that it will be set to zero, to avoid singularity.
        /// </summary>
        public bool TiltNearParallel
        {
            get => _tiltNearParallel;
            private set => _tiltNearParallel = value;
        }

        /// <summary>
        /// The supposed-to-be-optimized DPI output results.
        /// </summary>
        public double TargetDPI
        {
            get => _targetDPI;
            set => _targetDPI = value;
        }

        /// <summary>
        /// The allowed difference between the camera DPI and the TargetDPI.
        /// </summary>
        public double TargetDPIThreshold
        {
            get => _targetDPIThreshold;
            set => _targetDPIThreshold = value;
        }

        /// <summary>
        /// The result value of the calibration, in Dots Per Millimeter.
        /// </summary>
        public double DPMM
        {
            get => DPI / BSConstants.ResolutionConversionParam;
            private set => DPI = value * BSConstants.ResolutionConversionParam;
        }

        /// <summary>
        /// The result value of the calibration, for the target result.
        /// </summary>
        public double TargetDPMM
        {
            get => TargetDPI / BSConstants.ResolutionConversionParam;
            set => TargetDPI = value * BSConstants.ResolutionConversionParam;
        }

        /// <summary>
        /// The allowed difference between the camera DPMM and the TargetDPMM.
        /// </summary>
        public double TargetDPMMThreshold
        {
            get => TargetDPIThreshold / BSConstants.ResolutionConversionParam;
            set => TargetDPIThreshold = value * BSConstants.ResolutionConversionParam;
        }

        /// <value>
        /// The result usable field-of-view. Formatted following the {top, bottom, left, right} convention.
        /// </value>
        public List<int> UsableFov
        {
            get
            {
                if (TopGapLine == null || BottomGapLine == null) return new List<int> { 0, 0, 0, 0 };

                double t_slope = (TopGapLine.EndY - TopGapLine.StartY) / (TopGapLine.EndX - TopGapLine.StartX);
                double b_slope = (BottomGapLine.EndY - BottomGapLine.StartY) / (BottomGapLine.EndX - BottomGapLine.StartX);

                // Each gap line is extended to the image edge where it lies furthest inward. A top
                // line with positive slope is evaluated at the right edge (x = 2*Ox), and
                // otherwise at x = 0. The bottom line is the mirror case. A vertical segment
                // divides by zero here.
                double extrapolated_t_line = t_slope > 0 ? t_slope * ((Ox * 2) - TopGapLine.StartX) + TopGapLine.StartY : t_slope * -TopGapLine.StartX + TopGapLine.StartY;
                double extrapolated_b_line = b_slope > 0 ? b_slope * -BottomGapLine.StartX + BottomGapLine.StartY : b_slope * ((Ox * 2) - BottomGapLine.StartX) + BottomGapLine.StartY;

                double left_clip = Max(LeftClip, 0);
                double right_clip = Min(RightClip, (Ox * 2) - 1);

                // A 10 px margin is kept inside each gap line. Left and right are the horizontal
                // clips, already bounded by 0 and 2*Ox-1.
                return new List<int> { (int)Ceiling(extrapolated_t_line) + 10, (int)Floor(extrapolated_b_line) - 10, (int)Ceiling(left_clip), (int)Floor(right_clip) };
            }
        }

        /// <value>
        /// The result usable field-of-view center-point, using the midpoint of the UsableFov List.
        /// </value>
        public Tuple<int, int> UsableFovCenter
        {
            get
            {
                // Items 0 and 1 are top and bottom, so Item1 is the vertical midpoint. Items 2 and
                // 3 are left and right. GetCalibratorResult passes Item1 as the FovCenter.
                int vertical_midpoint = (int)UsableFov.GetRange(0, 2).Average();
                int horizontal_midpoint = (int)UsableFov.GetRange(2, 2).Average();

                return new Tuple<int, int>(vertical_midpoint, horizontal_midpoint);
            }
        }

        /// <summary>
        /// True when the conveyor roll exceeds the tolerance. A NaN roll is not out of tolerance.
        /// </summary>
        public bool IsRollOutOfTolerance => Abs(ConveyorRoll) > BSConstants.Rollmax;

        /// <summary>
        /// X (Item1) and Y (Item2) pixel positions of the points of the last
        /// GetGapCenterLinePoints.
        /// </summary>
        public Tuple<List<double>, List<double>> ExpectedEdgePixelPosition { get; private set; }
        #endregion

        #region Public Methods

        public BSCalibratorResult GetCalibratorResult()
        {
            return new BSCalibratorResult(
                new BSCalibratorAngleSet
                {
                    Tilt = Tilt,
                    Pan = Pan,
                    ConveyorRoll = ConveyorRoll
                },
                CheckerRoll,
                DPI,
                TargetDPI,
                TargetDPIThreshold,
                TargetGapCenterPosition,
                UsableFovCenter.Item1,
                UsableFov,
                IsRollReady && !_isManualSetConveyorBoundariesUsed
            );
        }

        /// <summary>
        /// Takes the string of the device's friendly name and uses the corresponding clipping values.
        /// </summary>
        /// <param name="deviceType"></param>
        public void SetDeviceType(string deviceType)
        {
            // RightClip uses the new Ox, so Ox must be set before it.
            Oy = BSConstants.GetSensorHeight(deviceType) / 2;
            Ox = BSConstants.GetSensorWidth(deviceType) / 2;
            LeftClip = 0;
            RightClip = (Ox * 2) - 1;
            TargetGapCenterPosition = BSConstants.GetTargetGapCenterPosition(deviceType);
        }

        /// <summary>
        /// Run the perspective decoupling tool, using a cached target image.
        /// </summary>
        /// <param name="checkerboardTargetImage"></param>
        /// <param name="timeout_ms">Not used by the calculation. Optional, defaults to 15000</param>
        public void RunPerspectiveTool(ICogImage checkerboardTargetImage, int timeout_ms = BSConstants.DefaultPerspectiveToolTimeout_ms)
        {
            // Uncalibrate for multiple uses in a row
            CheckerboardTool.Uncalibrate();
            IsPerspectiveReady = false;
            PointsModel3D.Clear();
            PointsRaw2D.Clear();

            // Set the physical tile size and the calibration image
            CheckerboardTool.PhysicalTileSizeX = GridPitch;
            CheckerboardTool.PhysicalTileSizeY = GridPitch;
            CheckerboardTool.CalibrationImage = checkerboardTargetImage;

            // Calibrate object to use calibrated image, this makes things easier
            CheckerboardTool.Calibrate();
            Console.WriteLine(string.Format("Checkerboard RMS error: {0}", CheckerboardTool.ComputedRMSError));

            // Get in pixels
            for (int pointNum = 0; pointNum < CheckerboardTool.NumPoints; pointNum++)
            {
                CheckerboardTool.GetUncalibratedPoint(pointNum, out double pixelX, out double pixelY);
                PointsModel3D.Add(
                    new Cog3DVect3(
                        CheckerboardTool.GetRawCalibratedPointX(pointNum),
                        CheckerboardTool.GetRawCalibratedPointY(pointNum),
                        0
                        )
                    );
                PointsRaw2D.Add(new Cog3DVect2(pixelX, pixelY));
            }

            // Convert detections to line fits
            CheckerboardVectorFit(checkerboardTargetImage.SelectedSpaceName);

            // The DPMM must come after the point collection is filled. The vanishing points must
            // come after the line fits, because they read XLineFits and YLineFits.
            CalculateDPMM();

            IsPerspectiveReady = CalculateVanishingPoints(checkerboardTargetImage);
        }

        /// <summary>
        /// Runs the conveyor rotation algorithm using a cached target image.
        /// </summary>
        /// <param name="targetImage"></param>
        /// <returns>
        /// Returns False when no boundaries were found and the Conveyor Roll value remains unchanged.
        /// Returns True when the boundaries were located.
        /// </returns>
        public bool RunRollTool(CogImage8Grey targetImage, CogRectangle roi = null)
        {
            // Uncalibrate for faster calibrate multiple uses in a row
            IsRollReady = false;

            int detectionResult = DetectConveyorBoundaries(targetImage, roi);

            // Gap locations found
            IsRollReady = detectionResult == 0;
            // Automatic detection clears the manual flag even when it fails. GetCalibratorResult
            // reports roll success only when this detection found the gap lines.
            _isManualSetConveyorBoundariesUsed = false;

            if (IsRollReady)
                return CalculateConveyorRoll();

            return false;
        }

        /// <summary>
        /// Places count points on the centre line between the two gap lines, evenly spaced from
        /// LeftClip to RightClip within the image. Throws when the gap lines are not set.
        /// </summary>
        public CogPointMarker[] GetGapCenterLinePoints(CogImage8Grey image, int count)
        {
            if (TopGapLine == null || BottomGapLine == null)
                throw new InvalidOperationException("No gap lines");
            double left = Max(LeftClip, 0), right = Min(RightClip, image.Width - 1);
            var xs = Enumerable.Range(0, count).Select(i => left + (right - left) * i / (count - 1d)).ToList();
            double LineY(CogLineSegment l, double x) => l.StartY + (x - l.StartX) * (l.EndY - l.StartY) / (l.EndX - l.StartX);
            ExpectedEdgePixelPosition = Tuple.Create(xs, xs.Select(x => (LineY(TopGapLine, x) + LineY(BottomGapLine, x)) / 2).ToList());
            return xs.Select((x, i) => new CogPointMarker { X = x, Y = ExpectedEdgePixelPosition.Item2[i] }).ToArray();
        }
        #endregion

        #region Algorithm methods

        /// <summary>
        /// Creates an ROI around the largest bright blob in the image.
        /// </summary>
        /// <param name="inputImage"></param>
        /// <returns></returns>
        static CogRectangle DetectROI(CogImage8Grey inputImage)
        {
            CogRectangle roi = new CogRectangle
            {
                X = 0,
                Y = 0,
            };
            roi.Height = inputImage.Height;
            roi.Width = inputImage.Width;

            var gaussSampler = new CogIPOneImageGaussSampler
            {
                SampleX = 1,
                SampleY = 1,
                SmoothnessX = 40,
                SmoothnessY = 40,
            };
            try
            {
                CogImage8Grey subSampledImage = (CogImage8Grey)gaussSampler.Execute(inputImage, CogRegionModeConstants.PixelAlignedBoundingBox, roi);

                using (CogBlobTool blobTool = new CogBlobTool())
                {
                    blobTool.InputImage = subSampledImage;

                    blobTool.RunParams.SegmentationParams.Polarity = CogBlobSegmentationPolarityConstants.LightBlobs;
                    blobTool.RunParams.SortEnabled = true;
                    blobTool.RunParams.SortMeasure = CogBlobMeasureConstants.Area;
                    blobTool.RunParams.SortAscending = false;
                    blobTool.Run();

                    // A null Results is treated as a licensing failure.
                    if (blobTool.Results == null)
                        throw new CogSecurityViolationException();

                    var results = blobTool.Results.GetBlobs();

                    if (results.Count > 0)
                    {
                        var boundingBox = results[0].GetBoundingBox(CogBlobAxisConstants.Principal).EnclosingRectangle(CogCopyShapeConstants.All);

                        // The largest blob's box is padded by 150 px on each side. The padding is
                        // not clipped to the image, so the region can extend past the edges.
                        boundingBox.X -= 150;
                        boundingBox.Y -= 150;
                        boundingBox.Width += 300;
                        boundingBox.Height += 300;

                        roi = boundingBox;
                    }
                }
            }
            finally
            {
                gaussSampler?.Dispose();
            }

            return roi;
        }

        /// <summary>
        /// Locates the top and bottom conveyor gap lines in the target image.
        /// </summary>
        /// <param name="targetImage"></param>
        /// <param name="roi"></param>
        /// <returns>0 when both gap lines were found, -1 otherwise.</returns>
        int DetectConveyorBoundaries(CogImage8Grey targetImage, CogRectangle roi = null)
        {
            if (roi == null)
            {
                roi = DetectROI(targetImage);
            }

            CogLineMax lineMaxTool = new CogLineMax
            {
                CoverageThreshold = 0.5,
                LengthThreshold = 50,
                DistanceTolerance = 1,
                EdgeAngleTolerance = 0.3490658503988659,
                // The expected line normal is at 90 degrees
                ExpectedLineNormal = new CogCoordinateSpaceAngle(Math.PI / 2, targetImage.SelectedSpaceName),
                FittingMode = CogLineMaxFittingModeConstants.Strict,
                MaxNumLines = 10
            };

            if (RollSearchMode == BSConveyorRollAlgorithmSearchModeConstants.Coarse)
            {
                // Coarse mode uses a 10-degree line tolerance and a wide gradient kernel for soft
                // edges. The strict mode uses 5 degrees and a 2 px kernel.
                lineMaxTool.LineAngleTolerance = 0.17453292519943295;
                lineMaxTool.EdgeDetectionParams = new CogLineMaxEdgeDetectionParams
                {
                    ContrastThreshold = 25,
                    GradientKernelSizeInPixels = 30,
                    ProjectionLengthInPixels = 50,
                    NormalizedContrastThreshold = 0
                };
            }
            else // use the stricter algorithm
            {
                lineMaxTool.LineAngleTolerance = 5 * Math.PI / 180;
                lineMaxTool.EdgeDetectionParams = new CogLineMaxEdgeDetectionParams
                {
                    ContrastThreshold = 25,
                    GradientKernelSizeInPixels = 2,
                    ProjectionLengthInPixels = 50,
                    NormalizedContrastThreshold = 0
                };
            }

            lineMaxTool.Polarity = CogLineMaxPolarityConstants.DarkToLight;
            CogLineMaxResults fwdResults = lineMaxTool.Execute(targetImage, roi);

            // The top gap is the highest dark-to-light line. The bottom gap is the lowest
            // light-to-dark line.
            TopGapLine = fwdResults.Select(res => res.GetLineSegment()).OrderBy(seg => seg.MidpointY).FirstOrDefault();

            lineMaxTool.Polarity = CogLineMaxPolarityConstants.LightToDark;
            CogLineMaxResults revResults = lineMaxTool.Execute(targetImage, roi);

            BottomGapLine = revResults.Select(res => res.GetLineSegment()).OrderByDescending(seg => seg.MidpointY).FirstOrDefault();

            // Both lines must be found, and the bottom line must lie below the top line. Otherwise
            // both are cleared, so UsableFov falls back to zeros.
            if (TopGapLine == null || BottomGapLine == null || BottomGapLine.MidpointY < TopGapLine.MidpointY)
            {
                TopGapLine = null;
                BottomGapLine = null;
                return -1;
            }

            return 0;
        }

        bool _isManualSetConveyorBoundariesUsed = false;

        /// <summary>
        /// Used to override the conveyor roll algorithm with preset boundary lines.
        /// </summary>
        /// <param name="boundaryLineSegments"></param>
        /// <returns></returns>
        public bool ManualSetConveyorBoundaries(List<CogLineSegment> boundaryLineSegments)
        {
            IsRollReady = false;
            bool success = false;

            // Exactly two segments are required, at different heights. Their order in the list
            // does not matter. A null list fails without changing the current lines.
            if (boundaryLineSegments?.Count == 2 && boundaryLineSegments[0].MidpointY != boundaryLineSegments[1].MidpointY)
            {
                if (boundaryLineSegments[0].MidpointY < boundaryLineSegments[1].MidpointY)
                {
                    TopGapLine = boundaryLineSegments[0];
                    BottomGapLine = boundaryLineSegments[1];
                }
                else
                {
                    TopGapLine = boundaryLineSegments[1];
                    BottomGapLine = boundaryLineSegments[0];
                }

                _isManualSetConveyorBoundariesUsed = true;

                success = CalculateConveyorRoll();

                IsRollReady = success;
            }

            return success;
        }

        /// <summary>
        /// Used not by the public, to run the calculations for the conveyor roll algorithm.
        /// </summary>
        /// <returns></returns>
        bool CalculateConveyorRoll()
        {
            // Cannot calculate the angle without both boundaries
            if (BottomGapLine == null || TopGapLine == null)
            {
                ConveyorRoll = 0;
                return false;
            }

            double top_gap_line_angle = TopGapLine.Rotation;
            double bottom_gap_line_angle = BottomGapLine.Rotation;

            // Simple average of the reference lines
            ConveyorRoll = (top_gap_line_angle + bottom_gap_line_angle) * 180 / (2 * PI);
            return true;
        }

        /// <summary>
        /// Averages the contrast of the first caliper edge over the found and used points of a line search.
        /// </summary>
        /// <param name="findLineResults"></param>
        /// <returns></returns>
        static double GetAverageContrastFromCaliper(CogFindLineResults findLineResults)
        {
            // The sum of the edge contrasts is divided by NumPointsUsed. If no points were used,
            // this gives NaN or infinity.
            return findLineResults.Cast<CogFindLineResult>().Where(res => res.Found && res.Used).Select(res => res.CaliperResults.Edges[0].Contrast).Sum() / findLineResults.NumPointsUsed;
        }

        static double NormalizePerspectiveCoefficient(double value)
        {
            // The value is scaled by the perspective unit of 3e-05.
            return value / 3e-05;
        }

        void CalculateDPMM()
        {
            DPMM = 0;

            if (!CheckerboardTool.Calibrated) return;

            List<double> dpmm_list = new List<double>();

            // Use the checkerboard derived model points, and their distances in the perspective-decoupled field of view in pixels
            // The reason the model points are used is that the spacing between checkboard dots is a round number in millimeters, and can be more accurately converted into pixels
            // Distances are taken from the first checkerboard point
            for (int i = 1; i < PointsRaw2D.Count; i++)
            {
                var raw_points_sep_px = PointsRaw2D[i] - PointsRaw2D[0];
                var raw_points_sep_mm = PointsModel3D[i] - PointsModel3D[0];

                dpmm_list.Add(raw_points_sep_px.Length / raw_points_sep_mm.Length);
            }

            // With a single point the list is empty and Average throws. DPMM has already been set
            // to 0 before this, so an uncalibrated tool leaves 0.
            DPMM = dpmm_list.Average();
        }

        void CheckerboardVectorFit(string selectedSpaceName)
        {
            if (!CheckerboardTool.Calibrated)
                return;

            if (PointsRaw2D.Count == 0) return;

            XLineFits.Clear();
            YLineFits.Clear();

            // Pair each model point with its image point
            var point_pairs = PointsModel3D.Zip(PointsRaw2D, (v3, v2) => (v3, v2));

            // Points in the same checkerboard row lie on an X-direction line
            var x_point_groups = from set in point_pairs
                                 group set.v2 by Floor(set.v3.Y) into p
                                 where p.Count<Cog3DVect2>() > 3
                                 select p;

            // Points in the same checkerboard column lie on a Y-direction line
            var y_point_groups = from set in point_pairs
                                 group set.v2 by Floor(set.v3.X) into p
                                 where p.Count<Cog3DVect2>() > 3
                                 select p;

            FitLines(x_point_groups, XLineFits);
            FitLines(y_point_groups, YLineFits);

            void FitLines(IEnumerable<IGrouping<double, Cog3DVect2>> groups, List<CogFitLineResult> lineFits)
            {
                foreach (var group in groups)
                {
                    CogFitLine fit_tool = new CogFitLine();

                    foreach (var point in group)
                        fit_tool.AddPoint(point.X, point.Y);

                    lineFits.Add(fit_tool.Execute(selectedSpaceName));
                }
            }
        }

        bool CalculateVanishingPoints(ICogImage checkerboardTargetImage)
        {
            _vanishingPoints.Clear();

            _vanishingPoints.Add(CalculateVanishingPoint("X", XLineFits, checkerboardTargetImage, out bool panNearParallel));
            PanNearParallel = panNearParallel;

            _vanishingPoints.Add(CalculateVanishingPoint("Y", YLineFits, checkerboardTargetImage, out bool tiltNearParallel));
            TiltNearParallel = tiltNearParallel;

            // Swap the vanishing points when the first one lies closer to the vertical axis
            if (Abs(_vanishingPoints[0].X) < Abs(_vanishingPoints[0].Y))
            {
                _vanishingPoints.Add(_vanishingPoints[0]);
                _vanishingPoints.RemoveAt(0);
            }

            // _vanishingPoints must hold exactly two entries here, or the angles are left
            // unchanged and false is returned.
            bool success = CalculateEulerAngles();
            NormalizeEulerAngles();
            return success;
        }

        /// <summary>
        /// Calculates the vanishing point of a set of fitted lines, removing outlying line intersections.
        /// </summary>
        /// <param name="panTiltDimension">The axis of the line set.</param>
        /// <param name="lineSet">The fitted lines.</param>
        /// <param name="image">The checkerboard image.</param>
        /// <param name="nearParallel">Set when the lines are nearly parallel.</param>
        /// <returns>The vanishing point in image coordinates.</returns>
        Cog3DVect2 CalculateVanishingPoint(string panTiltDimension, List<CogFitLineResult> lineSet, ICogImage image, out bool nearParallel)
        {
            nearParallel = false;
            
            // calculate vanishing points from line intersections within each axis set of lines
            double cumulativeX = 0d;
            double cumulativeY = 0d;

            Cog3DVect2Collection intersections = new Cog3DVect2Collection();

            // Each line in the first half is intersected with the lines in the second half, from
            // its own index plus Count / 2 onward. This pairs lines that are far apart, where
            // intersections are better conditioned. With fewer than two lines there are no
            // intersections, and the averages below divide by zero.
            for (int firstLine = 0; firstLine < lineSet.Count / 2; firstLine++)
            {
                for (int secondLine = firstLine + (lineSet.Count / 2); secondLine < lineSet.Count; secondLine++)
                {
                    if (
                        CogMath.IntersectLineLine(
                            lineSet[firstLine].GetLine(),
                            lineSet[secondLine].GetLine(),
                            image,
                            out int numPoints,
                            out double intersectionX,
                            out double intersectionY,
                            out double angle
                            )
                        )
                    {
                        cumulativeX += intersectionX;
                        cumulativeY += intersectionY;
                        intersections.Add(new Cog3DVect2(intersectionX, intersectionY));
                    }
                    else
                        Console.WriteLine("Error calculating {0} vanishing point", panTiltDimension);
                }
            }            

            // Take average of all vanishing points
            Cog3DVect2 averageIntersection = new Cog3DVect2(cumulativeX / intersections.Count, cumulativeY / intersections.Count);

            // calculate the distance of each intersection from the average, in order to remove outliers from vanishing point set
            List<double> intersectionDistances = intersections.Select(vp => (vp - averageIntersection).Length).ToList();
            // Take the average distance
            double distanceAverage = intersectionDistances.Average();
            // Find standard deviation
            double distanceStdDev = Math.Sqrt(intersectionDistances.Average(distance => { return Pow(distance - distanceAverage, 2); }));

            // Log how much of an effect the standard deviation is having on the tilt tool output
            Console.WriteLine(string.Format("{0} VanishingPointVectorLenSquareDeviation stddev: {1}", panTiltDimension, distanceStdDev));
            Console.WriteLine(string.Format("{0} VanishingPointVectorLenSquareDeviation Average: {1}", panTiltDimension, distanceAverage));

            // Remove vectors lying more than three standard deviations above the average
            int removedCount = 0;
            // Removal is one value at a time, always the largest distance, and the two lists stay
            // index-aligned. The mean and standard deviation are not recomputed, so the loop only
            // removes values above the original threshold.
            while (intersectionDistances.Any(distance => { return distance - distanceAverage > distanceStdDev * 3; }))
            {
                int deviatingVectorIndex = intersectionDistances.IndexOf(intersectionDistances.Max());
                intersectionDistances.RemoveAt(deviatingVectorIndex);
                intersections.RemoveAt(deviatingVectorIndex);
                ++removedCount;
            }

            CogTransform2DPerspectiveAndRadial perspectiveTransform =
                (CogTransform2DPerspectiveAndRadial)CheckerboardTool.GetComputedUncalibratedFromRawCalibratedTransform();

            // Intersections on both sides of the image origin mean the lines are nearly parallel
            if (panTiltDimension == "X")
            {
                // The test is true only when the intersections fall on both sides of 0, meaning
                // neither side holds all of them. The lines are treated as near parallel only when
                // the perspective coefficient is also below 4.5e-05.
                if (intersections.Count(vp => vp.X < 0) != intersections.Count && intersections.Count(vp => vp.X >= 0) != intersections.Count)
                {
                    Console.WriteLine("X vanishing points lie on both sides of the image origin.");
                    Console.WriteLine(string.Format("Perspective DX: {0}", perspectiveTransform.PerspectiveDX));
                    if (Abs(perspectiveTransform.PerspectiveDX) < BSConstants.PDThreshold) { nearParallel = true; }
                }
            }
            else if (panTiltDimension == "Y")
            {
                if (intersections.Count(vp => vp.Y < 0) != intersections.Count && intersections.Count(vp => vp.Y >= 0) != intersections.Count)
                {
                    Console.WriteLine("Y vanishing points lie on both sides of the image origin.");
                    Console.WriteLine(string.Format("Perspective DY: {0}", perspectiveTransform.PerspectiveDY));
                    if (Abs(perspectiveTransform.PerspectiveDY) < BSConstants.PDThreshold) { nearParallel = true; }
                }
            }

            // Log output
            Console.WriteLine("Removed {0} outliers for vanishing point {1}", removedCount, panTiltDimension);
            // The result is the mean of the remaining intersections, not a fitted estimate. An
            // empty set gives NaN.
            return AveragePoint(intersections);
        }

        /// <summary>
        /// Resets the Pan, Tilt, Conveyor, and Checkerboard angles, as well as DPI calculation to NaN.
        /// Used in the case where sufficient valid data could not be acquired to run the algorithms.
        /// </summary>
        public void ResetCalibrator()
        {
            ConveyorRoll = double.NaN;
            CheckerRoll = double.NaN;
            Pan = double.NaN;
            Tilt = double.NaN;
            DPI = double.NaN;
            IsRollReady = false;
            IsPerspectiveReady = false;
        }

        /// <summary>
        /// Mean average of the 3d vanishing point intersections is here
        /// </summary>
        /// <param name="vps"></param>
        /// <returns></returns>
        static Cog3DVect2 AveragePoint(Cog3DVect2Collection vps)
        {
            double cumulativeX = 0, cumulativeY = 0;
            foreach (var vp in vps)
            {
                cumulativeX += vp.X;
                cumulativeY += vp.Y;
            }
            Console.WriteLine(string.Format("Vanishing point: ({0}, {1})", cumulativeX / vps.Count, cumulativeY / vps.Count) + Environment.NewLine);
            return new Cog3DVect2(cumulativeX / vps.Count, cumulativeY / vps.Count);
        }

        /// <summary>
        /// Decomposes the rotation formed from the X and Y vanishing points to find the pan, tilt and checkerboard roll of the camera, following the EulerOrder.
        /// </summary>
        /// <returns>False when the vanishing points are not available.</returns>
        bool CalculateEulerAngles()
        {
            // Validate that the perspective fit was a success
            if (_vanishingPoints.Count != 2) return false;
            // Ox and Oy are half the sensor width and height, so the vanishing points are measured
            // from the image center. Ps and f are in mm, so Ps / f turns a pixel offset into a ray
            // slope on a unit-depth image plane.
            // A = K^-1 * _vanishingPoints[0]
            Cog3DVect3 xVanishingPointModel = new Cog3DVect3(
                // I solved the algebra myself rather than relying on the intrinsic matrices from VPP to do the reprojection
                Ps * (_vanishingPoints[0].X - Ox) / f,
                // This uses cached X and Y vanishing points
                Ps * (_vanishingPoints[0].Y - Oy) / f,
                // Initialize z-line in unit form, z-vector is calculated after isolating zero
                1
            );

            // B = K^-1 * _vanishingPoints[1]
            Cog3DVect3 yVanishingPointModel = new Cog3DVect3(
                // I solved the algebra myself rather than relying on the intrinsic matrices from VPP to do the reprojection
                Ps * (_vanishingPoints[1].X - Ox) / f,
                // This uses cached X and Y vanishing points
                Ps * (_vanishingPoints[1].Y - Oy) / f,
                // Initialize z-line in unit form, z-vector is calculated after isolating zero
                1
            );

            // C = A x B
            // Isolate row vectors and last row for unit vector calculation
            Cog3DVect3 zVanishingPointModel = new Cog3DVect3(
                    (xVanishingPointModel.Y - yVanishingPointModel.Y) / (xVanishingPointModel.Length * yVanishingPointModel.Length),
                    (yVanishingPointModel.X - xVanishingPointModel.X) / (xVanishingPointModel.Length * yVanishingPointModel.Length),
                    (xVanishingPointModel.X * yVanishingPointModel.Y - yVanishingPointModel.X * xVanishingPointModel.Y) / (xVanishingPointModel.Length * yVanishingPointModel.Length)
            );

            // Rotation matrix columns
            using (Cog3DVect3Collection rotationColumns = new Cog3DVect3Collection()
            {
                new Cog3DVect3(xVanishingPointModel.X / xVanishingPointModel.Length, xVanishingPointModel.Y / xVanishingPointModel.Length, 1 / xVanishingPointModel.Length),
                new Cog3DVect3(yVanishingPointModel.X / yVanishingPointModel.Length, yVanishingPointModel.Y / yVanishingPointModel.Length, 1 / yVanishingPointModel.Length)
            })
            {
                rotationColumns.Add(zVanishingPointModel);

                // Each supported order reads the angles from different matrix entries. An order
                // not listed here sets all three angles to 0 rather than failing, even though the
                // method still returns true.
                if (_eulerOrder == "ZXY")
                {
                    Pan = Atan2(rotationColumns[2].X, rotationColumns[2].Z) * 180 / PI;
                    Tilt = Asin(-1 * rotationColumns[2].Y) * 180 / PI;
                    CheckerRoll = Atan2(rotationColumns[0].Y, rotationColumns[1].Y) * 180 / PI;
                }
                else if (_eulerOrder == "YXZ")
                {
                    Pan = Atan2(-1 * rotationColumns[0].Z, rotationColumns[2].Z) * 180 / PI;
                    Tilt = Asin(rotationColumns[1].Z) * 180 / PI;
                    CheckerRoll = Atan2(-1 * rotationColumns[1].X, rotationColumns[1].Y) * 180 / PI;
                }
                else if (_eulerOrder == "XYZ")
                {
                    // Asin is used for the middle axis of the order, so that angle comes out in
                    // -90..90. The Atan2 angles can span -180..180 and are folded later by
                    // NormalizeEulerAngles.
                    Pan = Asin(-1 * rotationColumns[0].Z) * 180 / PI;
                    Tilt = Atan2(rotationColumns[1].Z, rotationColumns[2].Z) * 180 / PI;
                    CheckerRoll = Atan2(rotationColumns[0].Y, rotationColumns[0].X) * 180 / PI;
                }
                else if (_eulerOrder == "ZYX")
                {
                    Pan = Asin(rotationColumns[2].X) * 180 / PI;
                    Tilt = Atan2(-1 * rotationColumns[2].Y, rotationColumns[2].Z) * 180 / PI;
                    CheckerRoll = Atan2(-1 * rotationColumns[1].X, rotationColumns[0].X) * 180 / PI;
                }
                else if (_eulerOrder == "XZY")
                {
                    Pan = Atan2(-1 * rotationColumns[0].Z, rotationColumns[0].X) * 180 / PI;
                    Tilt = Atan2(-1 * rotationColumns[2].Y, rotationColumns[1].Y) * 180 / PI;
                    CheckerRoll = Asin(rotationColumns[0].Y) * 180 / PI;
                }
                else if (_eulerOrder == "YZX")
                {
                    Pan = Atan2(rotationColumns[2].X, rotationColumns[0].X) * 180 / PI;
                    Tilt = Atan2(rotationColumns[1].Z, rotationColumns[1].Y) * 180 / PI;
                    CheckerRoll = Asin(-1 * rotationColumns[1].X) * 180 / PI;
                }
                else
                {
                    Pan = 0;
                    Tilt = 0;
                    CheckerRoll = 0;
                }
            }

            // This is also called after CalculateVanishingPoints, so normalization can run twice.
            // The folding is meant to be idempotent once the angles are inside the range.
            NormalizeEulerAngles();
            return true;
        }

        /// <summary>
        /// Brings the angles into the -90 to 90 degree range following the EulerOrder, and zeroes angles near singularity.
        /// </summary>
        void NormalizeEulerAngles()
        {
            // The entries are the first axis alone, the first two axes reversed, and the full
            // order reversed. Each entry starts with the axis whose angle is folded. The rest of
            // the entry lists the axes whose angles change sign when that fold happens.
            var foldGroups = new List<string>
            {
                EulerOrder.Substring(0, 1),
                new string(EulerOrder.Substring(0, 2).Reverse().ToArray()),
                new string(EulerOrder.Reverse().ToArray())
            };

            foreach (string axisGroup in foldGroups)
            {
                char foldedAxis = axisGroup[0];

                switch (foldedAxis)
                {
                    case 'X':
                        // Flip the other angles when the tilt lies outside the range
                        if (Tilt <= -90 || Tilt > 90)
                        {
                            foreach (char axis in axisGroup)
                            {
                                if (axis == 'Y')
                                    Pan *= -1;
                                else if (axis == 'Z')
                                    CheckerRoll *= -1;
                            }
                        }

                        // This is a 180-degree fold, paired with the sign flips above. For
                        // example, a tilt of 170 becomes -10. An angle of exactly 90 is folded to
                        // -90 but flips no other angle, because the flip test uses > 90.
                        if (Tilt <= -90)
                            Tilt += 180;
                        if (Tilt >= 90)
                            Tilt -= 180;
                        break;
                    case 'Y':
                        // Flip the other angles when the pan lies outside the range
                        if (Pan <= -90 || Pan > 90)
                        {
                            foreach (char axis in axisGroup)
                            {
                                if (axis == 'X')
                                    Tilt *= -1;
                                else if (axis == 'Z')
                                    CheckerRoll *= -1;
                            }
                        }

                        if (Pan <= -90)
                            Pan += 180;
                        if (Pan >= 90)
                            Pan -= 180;
                        break;
                    case 'Z':
                        // Flip the other angles when the checkerboard roll lies outside the range
                        if (CheckerRoll <= -90 || CheckerRoll > 90)
                        {
                            foreach (char axis in axisGroup)
                            {
                                if (axis == 'X')
                                    Tilt *= -1;
                                else if (axis == 'Y')
                                    Pan *= -1;
                            }
                        }

                        if (CheckerRoll <= -90)
                            CheckerRoll += 180;
                        if (CheckerRoll >= 90)
                            CheckerRoll -= 180;
                        break;
                }
            }

            // Pan is too close to zero for Euler angle calculations
            if (PanNearParallel)
                Pan = 0;

            // Tilt is too close to zero for Euler angle calculations
            if (TiltNearParallel)
                Tilt = 0;
        }

        #endregion
    }
}
