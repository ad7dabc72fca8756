/*
 * Exercises the calibration rules directly, with no window. It covers how reader results combine
 * into system tolerance flags, leg and resolution corrections, DMCC command text, camera parameter
 * JSON, performance check severities and encoder tick choice. Each test builds its inputs inline
 * and checks exact results or flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BottomScanCalibrator;
using BottomScanCalibrator.Parameters;
using Xunit;

namespace BottomScan.Tests
{
    public class CalibratorRulesTests
    {
        /// <summary>
        /// The default dpi, 209.296, is 8.24 px/mm times 25.4, and it and the default FOV centre of
        /// 1024 equal the values passed after them. Only the arguments a test changes should move a
        /// flag.
        /// </summary>
        static BSCalibratorResult Reader(double pan, double tilt, double roll, double dpi = 209.296, int fovCenter = 1024) =>
            new BSCalibratorResult(new BSCalibratorAngleSet { Pan = pan, Tilt = tilt, ConveyorRoll = roll }, 0, dpi, 209.296, 2.54, 1024, fovCenter,
                new List<int> { 0, 0, 0, 0 }, true);

        [Fact]
        public void SystemToleranceCombinesReadersIntoFlags()
        {
            var pass = new BSCalibratorSystemResult(new List<BSCalibratorResult> { Reader(0.2, -0.1, 0.1), Reader(0.4, 0.1, 0.3) });
            // The system pan is the mean of the pans, (0.2 + 0.4) / 2 = 0.3. Positive rolls of 0.1
            // and 0.3 give CW.
            Assert.Equal(0.3, pass.SystemPan, 6);
            Assert.Equal(BSToleranceStatus.Pass, pass.SystemToleranceStatus);
            Assert.Equal(BSRollDirection.CW, pass.SystemRollDirection);

            // Pan spread 0..3 gives a system pan of 1.5 plus a 1.5 spread; one reader off by 1.5 from the mean is not critical.
            var fail = new BSCalibratorSystemResult(new List<BSCalibratorResult> { Reader(0, 0, 0, 200), Reader(3, 0, 0, 200, 1200) });
            var status = fail.SystemToleranceStatus;
            Assert.True(status.HasFlag(BSToleranceStatus.FailPan));
            Assert.True(status.HasFlag(BSToleranceStatus.FailResolution));
            Assert.True(status.HasFlag(BSToleranceStatus.FailPositionDown));
            Assert.False(status.HasFlag(BSToleranceStatus.FailTilt));
            Assert.False(status.HasFlag(BSToleranceStatus.Critical));

            // Tilts of -2 and 2 reach Critical, whereas the pan spread of 3 above does not.
            var critical = new BSCalibratorSystemResult(new List<BSCalibratorResult> { Reader(0, -2, 0), Reader(0, 2, 0) });
            Assert.True(critical.SystemToleranceStatus.HasFlag(BSToleranceStatus.Critical));
            // A single NaN pan makes the whole status Undefined rather than any pass or fail flag.
            Assert.Equal(BSToleranceStatus.Undefined, new BSCalibratorSystemResult(new List<BSCalibratorResult> { Reader(double.NaN, 0, 0) }).SystemToleranceStatus);
        }

        [Fact]
        public void LegCorrectionsAreRelativeToTheMeasuredLeg()
        {
            var pan = BSInstructionGenerator.CalculateCorrections(4, 1, 0, 0, BSConstants.SystemLegs.Leg4);
            // A 1 degree pan gives 760 * sin(1°) / 1.25, about 10.61, on the second and third
            // legs. The measured leg, Leg4, and the first leg stay at 0.
            double lift = 760 * Math.Sin(Math.PI / 180) / 1.25;
            Assert.Equal(0, pan[0]);
            Assert.Equal(lift, pan[1], 9);
            Assert.Equal(lift, pan[2], 9);
            Assert.Equal(0, pan[3]);
            var tilt = BSInstructionGenerator.CalculateCorrections(4, 0, 1, 0, BSConstants.SystemLegs.Leg1);
            // With the last argument false, a tilt measured at Leg4 moves the first leg and leaves
            // the fourth at 0. With Leg1 and the default, the third and fourth legs move and the
            // first stays at 0.
            var tiltNoMirror = BSInstructionGenerator.CalculateCorrections(4, 0, 1, 0, BSConstants.SystemLegs.Leg4, false);
            Assert.True(tilt[2] > 0 && tilt[3] > 0 && tilt[0] == 0);
            Assert.True(tiltNoMirror[0] > 0 && tiltNoMirror[3] == 0);
            // Assert.Throws needs the exact type, so a leg value of 0 must throw a plain
            // Exception, not a subclass.
            Assert.Throws<Exception>(() => BSInstructionGenerator.CalculateCorrections(4, 0, 0, 0, (BSConstants.SystemLegs)0));

            // The correction is positive when the first resolution, 8.0, is below the second,
            // 8.24, and exactly 0 when they match.
            Assert.True(BSInstructionGenerator.CalculateResolutionCorrections(8.0, 8.24, 2448, BSCalibrator.f, BSCalibrator.Ps) > 0);
            Assert.Equal(0, BSInstructionGenerator.CalculateResolutionCorrections(8.24, 8.24, 2448, BSCalibrator.f, BSCalibrator.Ps));
        }

        [Fact]
        public void DmccCommandText()
        {
            // With a null last argument the text still ends in a space after the value.
            Assert.Equal("SET>X 1 ", new BSDmccCommand(DmccType.Set, "X", 1, null).ToString());
            var script = new BSDmccCommand(DmccType.Set, DmccSettings.ScriptParams[0]);
            script.AddBinaryData(new byte[512]);
            // After binary data is added, the text ends with the byte count, 512.
            Assert.Equal("SET>{SET(1234)} 512", script.ToString());
            Assert.Equal("GET>TRIGGER.TYPE", new BSDmccCommand(DmccType.Get, DmccSettings.Trigger[0]).ToString());
        }

        [Fact]
        public void CameraParametersJsonRoundTripMapsDeprecatedUpload()
        {
#pragma warning disable 618
            var p = new BSCameraParameters("{\"enableUpload\":true,\"enableUploadResult\":false,\"transY\":120,\"custom\":5}");
            Assert.True(p.EnableUploadSlice);
            Assert.False(p.EnableUploadResult);
            Assert.False(p.EnableUpload);
            var back = new BSCameraParameters(p.GetJson());
            Assert.Equal(120, back.TransY);
            Assert.True(back.EnableUploadSlice);
            // The round trip keeps TransY and the slice flag, and it also keeps an unknown key,
            // written with a space after the colon.
            Assert.Contains("\"custom\": 5", back.GetJson());
#pragma warning restore 618
        }

        [Fact]
        public void PerformanceChecksRateEachLimit()
        {
            var system = new BSSystemParameters
            {
                DeviceType = BSCommon.DM475_DEVICE_TYPE, FoVHeight_px = 400, OpticalResolution_dpmm = 8.24,
                BeltSpeed_mps = 2.0, EncoderResolution_um = 30000, Exposure_us = 50
            };
            var camera = new BSCameraParameters { TransY = 300, DecoderImageOverlap = 100 };
            var checks = PerformanceInspector.InspectPerformance(system, camera);
            // Six checks come back, and with these values every one passes.
            Assert.Equal(6, checks.Count);
            Assert.All(checks, c => Assert.Equal(CalibrationCheckSeverity.Pass, c.Severity));

            // Finer encoder resolution, shorter exposure, a larger TransY and an overlap of 2600
            // move the checks to the Fail and Marginal severities asserted below.
            system.EncoderResolution_um = 14000; system.Exposure_us = 20; camera.TransY = 334; camera.DecoderImageOverlap = 2600;
            checks = PerformanceInspector.InspectPerformance(system, camera);
            Assert.Equal(CalibrationCheckSeverity.Fail, checks.Single(c => c.Type == CalibrationCheckType.AcquisitionTime).Severity);
            Assert.Equal(CalibrationCheckSeverity.Marginal, checks.Single(c => c.Type == CalibrationCheckType.StitcherTime).Severity);
            Assert.Equal(CalibrationCheckSeverity.Marginal, checks.Single(c => c.Type == CalibrationCheckType.MaxCodeSize).Severity);
            Assert.Equal(CalibrationCheckSeverity.Marginal, checks.Single(c => c.Type == CalibrationCheckType.ExposureTime).Severity);
            Assert.Equal(CalibrationCheckSeverity.Marginal, checks.Single(c => c.Type == CalibrationCheckType.SliceOverlap).Severity);
            Assert.Equal(CalibrationCheckSeverity.Fail, checks.Single(c => c.Type == CalibrationCheckType.DecoderTime).Severity);
            Assert.EndsWith("speed.", checks[0].GetCorrectiveAction());
        }

        [Fact]
        public void EncoderTickChoiceAndLabels()
        {
            Assert.Equal(EncoderUtilities.EncoderResolution.PPR_6, EncoderUtilities.GetNearestLargerEncoderTickSetting(60));
            // An input of 600 with a second argument of 10 gives the same PPR_6 as 60 alone.
            Assert.Equal(EncoderUtilities.EncoderResolution.PPR_6, EncoderUtilities.GetNearestLargerEncoderTickSetting(600, 10));
            Assert.Equal(EncoderUtilities.EncoderResolution.PPR_3, EncoderUtilities.ConvertMmToEncoderTicks(100));
            Assert.Equal("**Automatic**", EncoderUtilities.EncoderResolution.Automatic.GetLabel());
            // The label shows the pulse count and a distance with four decimals.
            Assert.Equal("12 PPR | 25.4000 mm", EncoderUtilities.EncoderResolution.PPR_12.GetLabel());
            // An input of 1 has no matching tick setting and throws a plain Exception.
            Assert.Throws<Exception>(() => EncoderUtilities.GetNearestLargerEncoderTickSetting(1));
        }
    }
}
