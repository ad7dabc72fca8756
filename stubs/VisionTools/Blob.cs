// Stand-in for the vision library (Cognex.VisionPro.Blob): connected light or dark regions.
using System;
using System.Collections.Generic;
using System.Linq;
using Cognex.VisionPro.Exceptions;
using Cognex.VisionPro.Implementation;

namespace Cognex.VisionPro.Blob
{
    public enum CogBlobSegmentationPolarityConstants { LightBlobs, DarkBlobs }
    public enum CogBlobMeasureConstants { Area }
    public enum CogBlobAxisConstants { Principal }

    public class CogBlobSegmentation { public CogBlobSegmentationPolarityConstants Polarity { get; set; } }

    public class CogBlob
    {
        public CogBlobSegmentation SegmentationParams { get; } = new CogBlobSegmentation();
        public bool SortEnabled { get; set; }
        public CogBlobMeasureConstants SortMeasure { get; set; }
        public bool SortAscending { get; set; } = true;
    }

    public class CogBlobResult
    {
        internal double Area;
        internal CogRectangleAffine Box;
        /// <summary>
        /// The axis argument is ignored and the box is always about the principal axis, whereas
        /// VisionPro returns the box for the axis asked for.
        /// </summary>
        public CogRectangleAffine GetBoundingBox(CogBlobAxisConstants axis) => Box;
    }

    public class CogBlobResults
    {
        internal List<CogBlobResult> Blobs = new List<CogBlobResult>();
        /// <summary>
        /// This returns a copied List, whereas VisionPro returns a CogBlobResultCollection.
        /// </summary>
        public List<CogBlobResult> GetBlobs() => new List<CogBlobResult>(Blobs);
    }

    public class CogBlobTool : IDisposable
    {
        public ICogImage InputImage { get; set; }
        public CogBlob RunParams { get; } = new CogBlob();
        public CogBlobResults Results { get; private set; }

        /// <summary>Splits the image at its Otsu threshold and measures each 4-connected light (or dark) region.</summary>
        public void Run()
        {
            var im = InputImage as CogImage8Grey ?? throw new CogException("The input image must be an 8-bit grey image.");
            // The threshold here always comes from Otsu, whereas VisionPro's segmentation
            // parameters offer several threshold modes.
            int W = im.Width, H = im.Height, t = Pixels.Otsu(im.Pix);
            bool light = RunParams.SegmentationParams.Polarity == CogBlobSegmentationPolarityConstants.LightBlobs;
            var lab = new int[W * H];
            var m = new List<double[]> { null }; // per label: n, sx, sy, sxx, syy, sxy, angle, umin, umax, vmin, vmax
            var stack = new Stack<int>();
            for (int p0 = 0; p0 < lab.Length; p0++)
            {
                if (lab[p0] != 0 || (im.Pix[p0] > t) != light) continue;
                var s = new double[11];
                lab[p0] = m.Count; stack.Push(p0);
                while (stack.Count > 0)
                {
                    int p = stack.Pop(), x = p % W, y = p / W;
                    s[0]++; s[1] += x; s[2] += y; s[3] += (double)x * x; s[4] += (double)y * y; s[5] += (double)x * y;
                    foreach (int q in new[] { x > 0 ? p - 1 : -1, x < W - 1 ? p + 1 : -1, y > 0 ? p - W : -1, y < H - 1 ? p + W : -1 })
                        if (q >= 0 && lab[q] == 0 && (im.Pix[q] > t) == light) { lab[q] = m.Count; stack.Push(q); }
                }
                double mx = s[1] / s[0], my = s[2] / s[0];
                s[6] = 0.5 * Math.Atan2(2 * (s[5] / s[0] - mx * my), s[3] / s[0] - mx * mx - (s[4] / s[0] - my * my));
                s[7] = s[9] = double.MaxValue; s[8] = s[10] = double.MinValue;
                m.Add(s);
            }
            for (int p = 0; p < lab.Length; p++)
            {
                if (lab[p] == 0) continue;
                var s = m[lab[p]];
                double x = p % W, y = p / W, c = Math.Cos(s[6]), n = Math.Sin(s[6]), u = x * c + y * n, v = -x * n + y * c;
                s[7] = Math.Min(s[7], u); s[8] = Math.Max(s[8], u); s[9] = Math.Min(s[9], v); s[10] = Math.Max(s[10], v);
            }
            var blobs = m.Skip(1).Select(s =>
            {
                double c = Math.Cos(s[6]), n = Math.Sin(s[6]), u = s[7] - 0.5, v = s[9] - 0.5;
                return new CogBlobResult { Area = s[0], Box = new CogRectangleAffine { X = u * c - v * n, Y = u * n + v * c, SideX = s[8] - s[7] + 1, SideY = s[10] - s[9] + 1, Rotation = s[6] } };
            }).ToList();
            if (RunParams.SortEnabled) blobs = (RunParams.SortAscending ? blobs.OrderBy(b => b.Area) : blobs.OrderByDescending(b => b.Area)).ToList();
            Results = new CogBlobResults { Blobs = blobs };
        }

        public void Dispose() => Results = null;
    }
}
