// Stand-in for the vision library (Cognex.VisionPro.CalibFix): checkerboard calibration.
using System;
using System.Collections.Generic;
using System.Linq;
using Cognex.VisionPro.Exceptions;
using Cognex.VisionPro.Implementation;

namespace Cognex.VisionPro.CalibFix
{
    public enum CogCalibFixComputationModeConstants { PerspectiveAndRadialWarp }
    public enum CogCalibCheckerboardFiducialConstants { None = 0, DataMatrix = 3 }
    public enum CogCalibCheckerboardFeatureFinderConstants { LegacyHighAccuracy, LegacyFast, CheckerboardExhaustive, ExhaustiveMultiRegion, Fast, XldThreeLine, XldOneLine }

    public class CogCalibCheckerboard : IDisposable
    {
        double[] H;
        readonly List<double[]> pts = new List<double[]>(); // pixel x, y, grid mm X, Y

        /// <summary>
        /// ComputationMode, FiducialMark and FeatureFinder are stored but never read, and the fit
        /// is always one homography, whereas VisionPro uses them to choose the model, the origin
        /// mark and the corner finder.
        /// </summary>
        public CogCalibFixComputationModeConstants ComputationMode { get; set; }
        public CogCalibCheckerboardFiducialConstants FiducialMark { get; set; }
        public CogCalibCheckerboardFeatureFinderConstants FeatureFinder { get; set; }
        public double PhysicalTileSizeX { get; set; } = 1;
        public double PhysicalTileSizeY { get; set; } = 1;
        public ICogImage CalibrationImage { get; set; }
        public bool Calibrated => H != null;
        public double ComputedRMSError { get; private set; }
        public int NumPoints => pts.Count;

        /// <summary>Finds and numbers the corners in CalibrationImage and fits the grid (mm) to pixel perspective transform; points off the fit are dropped.</summary>
        public void Calibrate()
        {
            Uncalibrate();
            var im = CalibrationImage as CogImage8Grey ?? throw new CogException("The calibration image must be an 8-bit grey image.");
            var found = Checkerboard.Find(im).Select(q => new[] { q[0], q[1], q[2] * PhysicalTileSizeX, q[3] * PhysicalTileSizeY }).ToList();
            double[] h = null;
            double rms = 0;
            for (int it = 0; found.Count >= MinPoints; it++)
            {
                h = Matrix.Homography(found.Select(q => new[] { q[2], q[3], q[0], q[1] }).ToList());
                var err = found.Select(q => { Matrix.Map(h, q[2], q[3], out var x, out var y); return Math.Sqrt((x - q[0]) * (x - q[0]) + (y - q[1]) * (y - q[1])); }).ToList();
                rms = Math.Sqrt(err.Average(e => e * e));
                double lim = Math.Max(1, 4 * rms);
                if (it == 3 || err.All(e => e <= lim)) break;
                found = found.Where((q, i) => err[i] <= lim).ToList();
            }
            if (found.Count < MinPoints) throw new CogCalibFixTooFewVerticesException(string.Format("Found {0} checkerboard vertices, at least {1} are needed.", found.Count, MinPoints));
            pts.AddRange(found);
            ComputedRMSError = rms;
            H = h;
        }

        const int MinPoints = 9;

        public void Uncalibrate() { H = null; pts.Clear(); ComputedRMSError = 0; }

        public void GetUncalibratedPoint(int index, out double x, out double y) { x = pts[index][0]; y = pts[index][1]; }
        public double GetUncalibratedPointX(int index) => pts[index][0];
        public double GetUncalibratedPointY(int index) => pts[index][1];
        public double GetRawCalibratedPointX(int index) => pts[index][2];
        public double GetRawCalibratedPointY(int index) => pts[index][3];

        public ICogTransform2D GetComputedUncalibratedFromRawCalibratedTransform() =>
            H == null ? throw new CogException("The tool is not calibrated.") : new CogTransform2DPerspectiveAndRadial((double[])H.Clone());
        /// <summary>
        /// This gives the same transform as the raw one, whereas VisionPro applies a
        /// calibrated-origin adjustment between the two spaces.
        /// </summary>
        public ICogTransform2D GetComputedUncalibratedFromCalibratedTransform() => GetComputedUncalibratedFromRawCalibratedTransform();

        public void Dispose() => Uncalibrate();
    }
}
