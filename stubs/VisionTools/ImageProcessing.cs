// Stand-in for the vision library (Cognex.VisionPro.ImageProcessing): Gaussian smoothing and sampling.
using System;

namespace Cognex.VisionPro.ImageProcessing
{
    public class CogIPOneImageGaussSampler : IDisposable
    {
        public int SampleX { get; set; } = 1;
        public int SampleY { get; set; } = 1;
        public double SmoothnessX { get; set; }
        public double SmoothnessY { get; set; }

        public ICogImage Execute(ICogImage image, CogRegionModeConstants mode, CogRectangle region)
        {
            throw new NotImplementedException();
        }

        public void Dispose() { }
    }
}
