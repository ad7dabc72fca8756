// Stand-in for the vision library (Cognex.VisionPro.ImageProcessing): Gaussian smoothing and sampling.
using System;
using Cognex.VisionPro.Exceptions;
using Cognex.VisionPro.Implementation;

namespace Cognex.VisionPro.ImageProcessing
{
    public class CogIPOneImageGaussSampler : IDisposable
    {
        public int SampleX { get; set; } = 1;
        public int SampleY { get; set; } = 1;
        public double SmoothnessX { get; set; }
        public double SmoothnessY { get; set; }

        /// <summary>Smooths the region (the pixel-aligned box around it, cut to the image) with a Gaussian of standard deviation SmoothnessX/Y pixels, then keeps every SampleX-th column and SampleY-th row.</summary>
        public ICogImage Execute(ICogImage image, CogRegionModeConstants mode, CogRectangle region)
        {
            var im = image as CogImage8Grey ?? throw new CogException("The input image must be an 8-bit grey image.");
            var a = Pixels.Crop(im, region, out int w, out int h);
            a = Pixels.Gauss(a, w, h, SmoothnessX, SmoothnessY);
            int sx = Math.Max(1, SampleX), sy = Math.Max(1, SampleY), ow = Math.Max(1, w / sx), oh = Math.Max(1, h / sy);
            var o = new CogImage8Grey(ow, oh) { SelectedSpaceName = im.SelectedSpaceName };
            for (int y = 0; y < oh; y++) for (int x = 0; x < ow; x++) o.Pix[y * ow + x] = (byte)Math.Round(a[y * sy * w + x * sx]);
            return o;
        }

        public void Dispose() { }
    }
}
