// Stand-in for the vision library (Cognex.VisionPro.LineMax): straight edges of a polarity near an expected angle.
using System;
using System.Collections.Generic;

namespace Cognex.VisionPro.LineMax
{
    public enum CogLineMaxPolarityConstants { DarkToLight, LightToDark }
    public enum CogLineMaxFittingModeConstants { Strict }

    public class CogLineMaxEdgeDetectionParams
    {
        public double ContrastThreshold { get; set; } = 10;
        public int GradientKernelSizeInPixels { get; set; } = 2;
        public int ProjectionLengthInPixels { get; set; } = 2;
        public double NormalizedContrastThreshold { get; set; }
    }

    public class CogLineMaxResult
    {
        internal CogLineSegment Segment;
        public CogLineSegment GetLineSegment() => new CogLineSegment(Segment);
    }

    public class CogLineMaxResults : List<CogLineMaxResult> { }

    public class CogLineMax
    {
        public double CoverageThreshold { get; set; } = 0.5;
        public double LengthThreshold { get; set; } = 20;
        public double DistanceTolerance { get; set; } = 1;
        public double EdgeAngleTolerance { get; set; } = 0.35;
        public double LineAngleTolerance { get; set; } = 0.17;
        public CogCoordinateSpaceAngle ExpectedLineNormal { get; set; } = new CogCoordinateSpaceAngle(Math.PI / 2, ".");
        public CogLineMaxFittingModeConstants FittingMode { get; set; }
        public int MaxNumLines { get; set; } = 1;
        public CogLineMaxPolarityConstants Polarity { get; set; }
        public CogLineMaxEdgeDetectionParams EdgeDetectionParams { get; set; } = new CogLineMaxEdgeDetectionParams();

        public CogLineMaxResults Execute(ICogImage image, CogRectangle region)
        {
            throw new NotImplementedException();
        }
    }
}
