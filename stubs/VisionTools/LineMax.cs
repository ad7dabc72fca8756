// Stand-in for the vision library (Cognex.VisionPro.LineMax): straight edges of a polarity near an expected angle.
using System;
using System.Collections.Generic;
using System.Linq;
using Cognex.VisionPro.Exceptions;
using Cognex.VisionPro.Implementation;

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

        /// <summary>
        /// Finds up to MaxNumLines straight edges in the region: edge points of the asked polarity (seen going along
        /// ExpectedLineNormal) whose gradient lies within EdgeAngleTolerance of it, gathered by a Hough vote over normals
        /// within LineAngleTolerance, fitted by least squares, and kept when long and covered enough.
        /// </summary>
        public CogLineMaxResults Execute(ICogImage image, CogRectangle region)
        {
            var im = image as CogImage8Grey ?? throw new CogException("The input image must be an 8-bit grey image.");
            var a = Pixels.Crop(im, region, out int w, out int h, out int x0, out int y0);
            var ep = EdgeDetectionParams;
            int r = Math.Max(1, ep.GradientKernelSizeInPixels / 2);
            a = Pixels.Box(Pixels.Box(a, w, h, r, true), w, h, r, false);
            double n0 = ExpectedLineNormal.Angle, nx = Math.Cos(n0), ny = Math.Sin(n0), sign = Polarity == CogLineMaxPolarityConstants.DarkToLight ? 1 : -1, cosTol = Math.Cos(EdgeAngleTolerance);
            var mag = new float[w * h];
            for (int y = r; y < h - r; y++)
                for (int x = r; x < w - r; x++)
                {
                    int i = y * w + x;
                    double gx = a[i + r] - a[i - r], gy = a[i + r * w] - a[i - r * w], g = Math.Sqrt(gx * gx + gy * gy);
                    if (g >= ep.ContrastThreshold && sign * (gx * nx + gy * ny) >= g * cosTol) mag[i] = (float)g;
                }
            // Edge points: maxima of the contrast along the normal, to a fraction of a pixel.
            int ox = (int)Math.Round(nx), oy = (int)Math.Round(ny), o = oy * w + ox;
            var pts = new List<PointD>();
            for (int y = 1; y < h - 1; y++)
                for (int x = 1; x < w - 1; x++)
                {
                    int i = y * w + x;
                    float m = mag[i], mb = mag[i - o], mf = mag[i + o];
                    if (m == 0 || mb > m || mf >= m) continue;
                    double t = 0.5 * (mb - mf) / (mb - 2 * m + mf);
                    pts.Add(new PointD(x + t * ox, y + t * oy));
                }
            // Hough vote over the allowed normals.
            int na = Math.Max(1, (int)Math.Ceiling(2 * LineAngleTolerance / 0.004)) + 1;
            double bin = Math.Max(1, DistanceTolerance), rmax = Math.Sqrt(w * w + h * h);
            int nr = (int)(2 * rmax / bin) + 2;
            var cs = new double[na]; var sn = new double[na];
            for (int k = 0; k < na; k++) { double th = n0 - LineAngleTolerance + (na == 1 ? LineAngleTolerance : k * 2 * LineAngleTolerance / (na - 1)); cs[k] = Math.Cos(th); sn[k] = Math.Sin(th); }
            var acc = new int[na * nr];
            void Vote(PointD p, int d) { for (int k = 0; k < na; k++) acc[k * nr + (int)((p.X * cs[k] + p.Y * sn[k] + rmax) / bin)] += d; }
            foreach (var p in pts) Vote(p, 1);
            var used = new bool[pts.Count];
            var res = new CogLineMaxResults();
            for (int iter = 0; iter < 200 && res.Count < MaxNumLines; iter++)
            {
                int best = 0;
                for (int k = 1; k < acc.Length; k++) if (acc[k] > acc[best]) best = k;
                if (acc[best] < Math.Max(3, CoverageThreshold * LengthThreshold / 2)) break;
                acc[best] = 0;
                double c = cs[best / nr], s = sn[best / nr], rho = (best % nr + 0.5) * bin - rmax, tol = bin;
                List<int> inl = null;
                double mx = 0, my = 0, ang = 0;
                for (int fit = 0; fit < 3; fit++)
                {
                    inl = Enumerable.Range(0, pts.Count).Where(k => !used[k] && Math.Abs(pts[k].X * c + pts[k].Y * s - rho) <= tol).ToList();
                    if (inl.Count < 3) break;
                    Pixels.FitLine(inl.Select(k => pts[k]).ToList(), out mx, out my, out ang);
                    c = -Math.Sin(ang); s = Math.Cos(ang); rho = mx * c + my * s; tol = DistanceTolerance;
                }
                if (inl.Count < 3 || Math.Abs(Math.Sin(Math.Atan2(s, c) - n0)) > Math.Sin(LineAngleTolerance) + 1e-9) continue;
                // Longest run of points along the line without a gap over the projection length.
                double dx = Math.Cos(ang), dy = Math.Sin(ang), gap = Math.Max(2, ep.ProjectionLengthInPixels);
                var run = inl.OrderBy(k => pts[k].X * dx + pts[k].Y * dy).ToList();
                int bs = 0, be = 0;
                for (int st = 0, k = 1; k <= run.Count; k++)
                {
                    if (k < run.Count && Proj(run[k]) - Proj(run[k - 1]) <= gap) continue;
                    if (k - st > be - bs) { bs = st; be = k; }
                    st = k;
                }
                double t0 = Proj(run[bs]), t1 = Proj(run[be - 1]), len = t1 - t0;
                double Proj(int k) => pts[k].X * dx + pts[k].Y * dy;
                if (len < LengthThreshold || (be - bs) / (len * Math.Max(Math.Abs(dx), Math.Abs(dy)) + 1) < CoverageThreshold) continue;
                for (int k = bs; k < be; k++) { used[run[k]] = true; Vote(pts[run[k]], -1); }
                double m0 = mx * dx + my * dy;
                res.Add(new CogLineMaxResult { Segment = new CogLineSegment { StartX = mx + (t0 - m0) * dx + x0, StartY = my + (t0 - m0) * dy + y0, EndX = mx + (t1 - m0) * dx + x0, EndY = my + (t1 - m0) * dy + y0 } });
            }
            return res;
        }
    }
}
