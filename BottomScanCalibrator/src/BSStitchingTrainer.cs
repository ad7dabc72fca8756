/*
 * Calibrates bottom-scan stitching from one checkerboard image and a slice list in a result text.
 * CalculateStitcherCalibration parses the slice heights, calibrates a Cognex checkerboard on the
 * image, then lists each detected corner plus each interior grid corner with no detected match,
 * tagged with why it may be absent. Corners are counted per slice band to score slices, and those
 * scores weight the row offsets into a recommended Y translation. The parsed lists and the grid
 * pitch in pixels live in fields that later steps read, so the steps rely on the order
 * CalculateStitcherCalibration runs them in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cognex.VisionPro;
using Cognex.VisionPro.CalibFix;
using Cognex.VisionPro3D;

namespace BottomScanCalibrator
{
    public class BSStitchingTrainer
    {
        #region Private members

        /// <summary>
        /// Physical grid pitch converted to pixels for the current image; set in
        /// CalculateStitcherCalibration before any point is classified, and read by the
        /// field-of-view edge test.
        /// </summary>
        private double _gridPitchPixels;
        private CalibrationCheckerBoard _physicalCheckerBoard;
        /// <summary>
        /// Filled by ParseSlices; both lists always have the same length, one less than the number
        /// of parsed slice values.
        /// </summary>
        private readonly List<int> _heightsPixels = new List<int>();
        private readonly List<int> _scanRowOffsets = new List<int>();

        #endregion
        public CalibrationCheckerBoard PhysicalCheckerBoard
        {
            get => _physicalCheckerBoard;
            set => _physicalCheckerBoard = value;
        }

        public StitcherCalibrationResult CalculateStitcherCalibration(CogImage8Grey calibrationImage,
            string sdsResult, CalibrationCheckerBoard checkerBoard = null)
        {
            // An explicit board wins, then one already assigned, then a default board, so a board
            // given once is reused by later calls that pass none.
            PhysicalCheckerBoard = checkerBoard ?? PhysicalCheckerBoard ?? new CalibrationCheckerBoard();

            ParseSlices(sdsResult);

            using (var calibCheckerboard = FindCalibrationCheckerboard(calibrationImage))
            {
                // Must run before GetPointInfo, because GetFoundStatus uses this value for the
                // edge margin.
                _gridPitchPixels = GetAveragePixelsPerUnit(calibCheckerboard) * PhysicalCheckerBoard.GridPitch;

                var points = GetPointInfo(calibrationImage, calibCheckerboard);
                var scores = GetScoreForOffset(points);
                // FinalScore is the share of countable corners actually detected; corners tagged
                // as outside, near an edge or near a code are left out of the denominator.
                return new StitcherCalibrationResult
                {
                    CalibrationPoints = points,
                    FinalScore = (double) points.Count(point => point.Found == FoundStatus.Found) /
                                 points.Count(point => point.Found == FoundStatus.Found ||
                                                       point.Found == FoundStatus.Expected),
                    RecommendedTransY = (int) Math.Round(GetWeightedScore(scores)),
                    SliceScores = scores
                };
            }
        }

        private int ScanRowOffsetCount() =>
            _scanRowOffsets == null ? 0 : _scanRowOffsets.Count;

        /// <summary>
        /// Only the text after the first "Slices" is parsed, as comma-separated integers.
        /// </summary>
        private void ParseSlices(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml) || !xml.Contains("Slices"))
            {
                throw new ArgumentException("Invalid SDS Result file");
            }

            // Everything after the first occurrence of the marker is kept, including any later
            // text.
            var slicesString = xml.Substring(xml.IndexOf("Slices", StringComparison.Ordinal) + "Slices".Length);

            _scanRowOffsets.Clear();
            _heightsPixels.Clear();

            try
            {
                // The list is reversed before pairing, so the last value in the string becomes the
                // first entry. Any token that is not an integer throws. The catch then leaves both
                // lists empty and rejects the result, as when it names no slices.
                var slices = slicesString.Split(',').Reverse().Select(int.Parse).ToList();

                _heightsPixels.AddRange(slices.Skip(1));
                // Each offset is the difference between neighbouring reversed values:
                // "100,300,600" reverses to 600,300,100, giving heights 300,100 and offsets
                // 300-600=-300 and 100-300=-200. A single value leaves both lists empty without
                // throwing.
                _scanRowOffsets.AddRange(_heightsPixels.Select((sliceHeight, index) => sliceHeight - slices.ElementAt(index)));
            }
            catch
            {
                Console.WriteLine("Unable to parse slices from SDS Result: " + xml);
                _heightsPixels.Clear();
                _scanRowOffsets.Clear();
                throw new ArgumentException("Invalid SDS Result file");
            }
        }

        /// <summary>
        /// Returns detected corners first, then synthetic corners for interior grid positions the
        /// calibration did not report, mapped into pixels through the fitted transform.
        /// </summary>
        private List<CalibrationPoint> GetPointInfo(ICogImage inputImage,
            CogCalibCheckerboard checkerboard)
        {
            var points = new List<CalibrationPoint>();

            for (var index = 0; index < checkerboard.NumPoints; index++)
            {
                points.Add(new CalibrationPoint
                {
                    X_mm = checkerboard.GetRawCalibratedPointX(index),
                    Y_mm = checkerboard.GetRawCalibratedPointY(index),
                    X_pixel = checkerboard.GetUncalibratedPointX(index),
                    Y_pixel = checkerboard.GetUncalibratedPointY(index),
                    Found = FoundStatus.Found
                });
            }

            // Only positions at least one pitch in from every board edge are checked, so the outer
            // ring of corners never becomes a synthetic point.
            var rightXBoundary = PhysicalCheckerBoard.Width - PhysicalCheckerBoard.GridPitch;
            var bottomYBoundary = PhysicalCheckerBoard.Height - PhysicalCheckerBoard.GridPitch;
            var transform2D = checkerboard.GetComputedUncalibratedFromCalibratedTransform();

            for (var yPosition = PhysicalCheckerBoard.GridPitch;
                    yPosition <= bottomYBoundary;
                    yPosition += PhysicalCheckerBoard.GridPitch)
            {
                for (var xPosition = PhysicalCheckerBoard.GridPitch;
                    xPosition <= rightXBoundary;
                    xPosition += PhysicalCheckerBoard.GridPitch)
                {
                    // Matching is exact equality on millimetre coordinates, so a detected corner
                    // blocks a synthetic one only when its raw calibrated position equals the grid
                    // step value.
                    if (!points.Any(expectedPoint => expectedPoint.X_mm == xPosition &&
                                                    expectedPoint.Y_mm == yPosition))
                    {
                        transform2D.MapPoint(xPosition, yPosition, out var xPixel, out var yPixel);
                        points.Add(new CalibrationPoint
                        {
                            X_pixel = xPixel,
                            Y_pixel = yPixel,
                            X_mm = xPosition,
                            Y_mm = yPosition,
                            Found = GetFoundStatus(inputImage, xPixel, yPixel, xPosition, yPosition)
                        });
                    }
                }
            }

            // Splits the image into three horizontal bands: with a height of 1200, a point at y
            // 500 gets floor(1.25) = 1; mapped points above or below the image fall outside 0 to
            // 2.
            points.ForEach(p => p.GridPositionY = (int)Math.Floor(p.Y_pixel * 3 / inputImage.Height));
            return points;
        }

        /// <summary>
        /// Checks run in order of precedence, so a point both off the image and near a code is
        /// reported only as OutsideImage.
        /// </summary>
        private FoundStatus GetFoundStatus(ICogImage image, double xPixel, double yPixel,
            double xPosition, double yPosition)
        {
            if (OutsideImage(xPixel, yPixel, image.Width, image.Height))
            {
                return FoundStatus.OutsideImage;
            }

            if (GridPointIsNearFovEdge(xPixel, yPixel, image.Width, image.Height))
            {
                return FoundStatus.NearFovEdge;
            }

            if (BoardLocationOverlapsDataMatrixWithTolerance(xPosition, yPosition))
            {
                return FoundStatus.NearDataMatrix;
            }

            return FoundStatus.Expected;
        }
        
        private CogCalibCheckerboard FindCalibrationCheckerboard(ICogImage inputImage)
        {
            var newCheckerBoard = new CogCalibCheckerboard
            {
                ComputationMode = CogCalibFixComputationModeConstants.PerspectiveAndRadialWarp
            };
            newCheckerBoard.PhysicalTileSizeX = PhysicalCheckerBoard.GridPitch;
            newCheckerBoard.PhysicalTileSizeY = PhysicalCheckerBoard.GridPitch;

            newCheckerBoard.FiducialMark = CogCalibCheckerboardFiducialConstants.DataMatrix;
            newCheckerBoard.CalibrationImage = inputImage;
            newCheckerBoard.FeatureFinder = CogCalibCheckerboardFeatureFinderConstants.ExhaustiveMultiRegion;

            // The first attempt uses the DataMatrix fiducial with multi-region search; if
            // Calibrate throws, a second attempt drops the fiducial and uses plain exhaustive
            // search, and a second failure rethrows to the caller.
            var tries = 0;
            while (tries < 2)
            {
                tries++;

                try
                {
                    newCheckerBoard.Calibrate();
                    return newCheckerBoard;
                }
                catch
                {
                    if (tries == 2)
                    {
                        throw;
                    }

                    newCheckerBoard.FiducialMark = CogCalibCheckerboardFiducialConstants.None;
                    newCheckerBoard.FeatureFinder = CogCalibCheckerboardFeatureFinderConstants.CheckerboardExhaustive;
                }
            }

            return newCheckerBoard;
        }

        /// <summary>
        /// Weighted mean of the row offsets, weighting each slice by its score and ignoring slices
        /// under the squared threshold, since scores are already squared ratios. With a threshold
        /// of 0.8, only scores of at least 0.64 count; if none do, the result is 0.
        /// </summary>
        private double GetWeightedScore(IReadOnlyList<double> sliceScores)
        {
            var sumOfSquares = sliceScores.Where(s => s >= Math.Pow(BSConstants.TrainingThreshold, 2)).Sum();
            var score = 0.0;

            for (var i = 0; i < _scanRowOffsets.Count; i++)
            {
                if (sliceScores[i] >= Math.Pow(BSConstants.TrainingThreshold, 2))
                {
                    score += sliceScores[i] * _scanRowOffsets[i] / sumOfSquares;
                }
            }
            return score;
        }
        
        /// <summary>
        /// Returns one score per offset; index 0 is never scored and stays 0.
        /// </summary>
        private List<double> GetScoreForOffset(IReadOnlyCollection<CalibrationPoint> points)
        {
            var scores = Enumerable.Repeat(0.0, ScanRowOffsetCount()).ToList();

            // Slice s counts points whose pixel Y lies in [heights[s] - heights[0], heights[s-1]).
            for (var slice = 1; slice < _heightsPixels.Count; slice++)
            {
                var nFoundPoints = points.Count(point => point.Found == FoundStatus.Found &&
                                                         point.Y_pixel < _heightsPixels[slice - 1] &&
                                                         point.Y_pixel >= (_heightsPixels[slice] -
                                                                           _heightsPixels[0]));

                var nExpectedPoints = points.Count(point => (point.Found == FoundStatus.Expected ||
                                                             point.Found == FoundStatus.Found) &&
                                                            point.Y_pixel < _heightsPixels[slice - 1] &&
                                                            point.Y_pixel >= _heightsPixels[slice] -
                                                            _heightsPixels[0]);

                if (nExpectedPoints != 0)
                {
                    // Squaring sharpens the contrast: 9 of 10 corners found gives 0.81, while 5 of
                    // 10 gives 0.25. A band with no countable corners keeps a score of 0.
                    scores[slice] = Math.Pow((double) nFoundPoints / nExpectedPoints, 2);
                }
            }

            return scores;
        }

        private bool BoardLocationOverlapsDataMatrixWithTolerance(double xPosition, double yPosition)
        {
            // Indices are truncated, so a position of 2.5 pitches falls in tile 2.
            var xTileIndex = (int) (xPosition / PhysicalCheckerBoard.GridPitch);
            var yTileIndex = (int) (yPosition / PhysicalCheckerBoard.GridPitch);

            // Tiles in the first two rows or columns are never treated as near a code.
            if (xTileIndex <= 1 || yTileIndex <= 1)
            {
                return false;
            }

            var xTileDist = xTileIndex % PhysicalCheckerBoard.CodePitch;

            // With a CodePitch of 10 and CodeBlockSize of 3, x tile 5 gives 5, between 3 and 7, so
            // the point is clear of any code column; x tile 12 gives 2 and goes on to the row
            // test.
            if (xTileDist != 0 && xTileDist >= PhysicalCheckerBoard.CodeBlockSize &&
                xTileDist <= PhysicalCheckerBoard.CodePitch - PhysicalCheckerBoard.CodeBlockSize)
            {
                return false;
            }

            var yTileDist = yTileIndex % PhysicalCheckerBoard.CodePitch;

            // The row test uses strict comparisons where the column test uses inclusive ones: with
            // the same sizes, y tile 21 (remainder 1) is near a code and y tile 25 (remainder 5)
            // is not.
            return yTileDist == 0 || yTileDist < PhysicalCheckerBoard.CodeBlockSize ||
                   yTileDist > PhysicalCheckerBoard.CodePitch - PhysicalCheckerBoard.CodeBlockSize;
        }

        private bool GridPointIsNearFovEdge(double xPixel, double yPixel,
            int imageWidth, int imageHeight)
        {
            // The margin is three quarters of a grid cell, so a 40-pixel pitch flags points within
            // 30 pixels of any border.
            var nearEdge = 0.75 * _gridPitchPixels;

            if (xPixel < nearEdge || xPixel > imageWidth - nearEdge ||
                yPixel < nearEdge || yPixel > imageHeight - nearEdge)
            {
                return true;
            }

            return false;
        }

        private static bool OutsideImage(double xPixel, double yPixel, int width, int height)
        {
            // Coordinates exactly on the width or height still count as inside.
            if (xPixel < 0 || xPixel > width || yPixel < 0 || yPixel > height)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Averages pixels per physical unit over every unordered pair of detected corners,
        /// n(n-1)/2 ratios in all; corners 5 units apart and 100 pixels apart give 20. No corners
        /// returns 0.
        /// </summary>
        private static double GetAveragePixelsPerUnit(CogCalibCheckerboard checkerboard)
        {
            var pointCount = checkerboard.NumPoints;
            if (pointCount == 0)
            { 
                return 0;
            }

            var pixelDistanceRatios = new List<double>();

            for (int i = 0; i < pointCount; i++)
            {
                for (int j = pointCount - 1; j > i; j--)
                {
                    var rawPoint = new Cog3DVect2(checkerboard.GetRawCalibratedPointX(i),
                        checkerboard.GetRawCalibratedPointY(i));

                    var otherRawPoint = new Cog3DVect2(checkerboard.GetRawCalibratedPointX(j),
                        checkerboard.GetRawCalibratedPointY(j));

                    var uncalibratedPoint = new Cog3DVect2(checkerboard.GetUncalibratedPointX(i),
                        checkerboard.GetUncalibratedPointY(i));
                    var otherUncalibratedPoint = new Cog3DVect2(checkerboard.GetUncalibratedPointX(j),
                        checkerboard.GetUncalibratedPointY(j));

                    var physicalDistance = (rawPoint - otherRawPoint).Length;
                    var pixelDistance = (uncalibratedPoint - otherUncalibratedPoint).Length;

                    pixelDistanceRatios.Add(pixelDistance / physicalDistance);
                }
            }
            return pixelDistanceRatios.Average();
        }
    }
}
