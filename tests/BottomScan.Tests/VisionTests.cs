/*
 * Checks BSCalibrator's perspective and roll tools and BSStitchingTrainer on images drawn by
 * Boards: pan and tilt from a seen board, resolution, usable field of view from gap edges, manual
 * conveyor lines and slice scoring. Each test builds its own calibrator, so none share state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BottomScanCalibrator;
using Cognex.VisionPro;
using Cognex.VisionPro.Exceptions;
using Xunit;

namespace BottomScan.Tests
{
    public class VisionTests
    {
        /// <summary>
        /// Perspective draws a 2448 by 2048 checkerboard at 8.24 px/mm with a 20 grid pitch at the
        /// given pan and tilt, and runs the perspective tool on it.
        /// </summary>
        static BSCalibrator Perspective(double panDeg, double tiltDeg)
        {
            var calibrator = new BSCalibrator(BSCommon.DM475_DEVICE_TYPE) { GridPitch = 20 };
            calibrator.RunPerspectiveTool(new CogImage8Grey(Boards.Checkerboard(2448, 2048, 8.24, 20, panDeg, tiltDeg)));
            return calibrator;
        }

        [Fact]
        public void StraightBoardGivesNoPanOrTiltAndItsResolution()
        {
            var calibrator = Perspective(0, 0);
            Assert.True(calibrator.IsPerspectiveReady);
            Assert.Equal(0, calibrator.Pan, 1);
            Assert.Equal(0, calibrator.Tilt, 1);
            Assert.Equal(8.24, calibrator.DPMM, 1);
            // 8.24 px/mm × 25.4 mm/in is about 209.3 DPI.
            Assert.Equal(209.3, calibrator.GetCalibratorResult().DPI, 0);
        }

        [Fact]
        public void BoardSeenWithPerspectiveGivesPanAndTilt()
        {
            var panned = Perspective(2, 0);
            // Pan and tilt are recovered within 0.15 degrees, and the other angle stays near zero.
            Assert.InRange(panned.Pan, 1.85, 2.15);
            Assert.Equal(0, panned.Tilt, 1);
            var tilted = Perspective(0, -3);
            Assert.InRange(tilted.Tilt, -3.15, -2.85);
            Assert.Equal(0, tilted.Pan, 1);
        }

        [Fact]
        public void BlankImageHasTooFewCorners()
        {
            var calibrator = new BSCalibrator(BSCommon.DM475_DEVICE_TYPE);
            // A plain grey image has no corners, so the tool throws and the perspective stays not
            // ready.
            Assert.Throws<CogCalibFixTooFewVerticesException>(() => calibrator.RunPerspectiveTool(new CogImage8Grey(ReaderList.Grey(640, 480))));
            Assert.False(calibrator.IsPerspectiveReady);
        }

        [Fact]
        public void GapEdgesGiveConveyorRollAndUsableFov()
        {
            var calibrator = new BSCalibrator(BSCommon.DM475_DEVICE_TYPE);
            // The gap edges lie near rows 700 and 1300 with a roll of 1 degree.
            Assert.True(calibrator.RunRollTool(new CogImage8Grey(Boards.Gap(2448, 2048, 700, 1300, 1.0))));
            Assert.True(calibrator.IsRollReady);
            Assert.Equal(1.0, calibrator.ConveyorRoll, 1);
            var fov = calibrator.UsableFov;
            // Each gap line is taken at the image edge where it lies furthest inward, less a 10 px margin.
            Assert.InRange(fov[0], 700 + 21 + 10 - 2, 700 + 21 + 10 + 2);
            Assert.InRange(fov[1], 1300 - 21 - 10 - 2, 1300 - 21 - 10 + 2);
            // The last two values are the horizontal bounds, the full width from 0 to 2447.
            Assert.Equal(new[] { 0, 2447 }, fov.Skip(2));
            Assert.True(calibrator.GetCalibratorResult().EnforcePosition);

            // A right boundary of 3000 lies beyond the image and is held at 2447, while the left
            // one takes 100.
            calibrator.SetHorizontalBoundaries(100, 3000);
            Assert.Equal(new[] { 100, 2447 }, calibrator.UsableFov.Skip(2));
        }

        [Fact]
        public void RollToolWithoutGapLinesFailsAndManualLinesReplaceThem()
        {
            var calibrator = new BSCalibrator(BSCommon.DM475_DEVICE_TYPE);
            Assert.False(calibrator.GetCalibratorResult().EnforcePosition);
            // Without gap lines the roll tool fails and the field of view stays all zeros.
            Assert.False(calibrator.RunRollTool(new CogImage8Grey(ReaderList.Grey(2448, 2048))));
            Assert.False(calibrator.IsRollReady);
            Assert.Equal(new[] { 0, 0, 0, 0 }, calibrator.UsableFov);
            Assert.False(calibrator.GetCalibratorResult().EnforcePosition);

            // Both lines rise by tan(0.01) per pixel, so the roll is -0.01 rad, about -0.573
            // degrees, negative because image y grows downward.
            var bottom = new CogLineSegment { StartX = 0, StartY = 1300, EndX = 2448, EndY = 1300 - 2448 * Math.Tan(0.01) };
            var top = new CogLineSegment { StartX = 0, StartY = 700, EndX = 2448, EndY = 700 - 2448 * Math.Tan(0.01) };
            // One line is rejected; two are needed.
            Assert.False(calibrator.ManualSetConveyorBoundaries(new List<CogLineSegment> { top }));
            Assert.True(calibrator.ManualSetConveyorBoundaries(new List<CogLineSegment> { bottom, top }));
            // The top line is recognised even though it comes second in the list.
            Assert.Same(top, calibrator.TopGapLine);
            Assert.Equal(-0.573, calibrator.ConveyorRoll, 2);
            // Lines set by hand leave EnforcePosition off.
            Assert.False(calibrator.GetCalibratorResult().EnforcePosition);
        }

        [Fact]
        public void StitchingTrainerScoresSlicesAndRecommendsTransY()
        {
            var image = new CogImage8Grey(Boards.Checkerboard(2448, 2048, 8.24, 20, 0, 0, fill: true));
            var board = new CalibrationCheckerBoard { GridPitch = 20 };
            // Slices at 2048, 1700 and 1352 are 348 rows apart, the recommended TransY.
            var result = new BSStitchingTrainer().CalculateStitcherCalibration(image, "Slices 2048,1700,1352", board);
            Assert.Equal(348, result.RecommendedTransY);
            Assert.Equal(new[] { 0, 1.0 }, result.SliceScores);
            Assert.True(result.Pass);
            Assert.Equal(1.0, result.FinalScore);
            // Some corners of the filled board fall outside the image.
            Assert.Contains(result.CalibrationPoints, p => p.Found == FoundStatus.OutsideImage);

            // A result text without a slice list is rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => new BSStitchingTrainer().CalculateStitcherCalibration(image, "no slice list", board));

            // Corners missed below the slice do not count against it.
            var cut = Boards.Checkerboard(2448, 2048, 8.24, 20, 0, 0, fill: true);
            using (var g = Graphics.FromImage(cut)) g.FillRectangle(Brushes.Gray, 0, 1800, 2448, 200);
            // The grey band hides rows 1800 to 2000, yet the slice scores stay 0 and 1.0.
            Assert.Equal(new[] { 0, 1.0 }, new BSStitchingTrainer().CalculateStitcherCalibration(new CogImage8Grey(cut), "Slices 2048,1700,1352", board).SliceScores);
        }
    }
}
