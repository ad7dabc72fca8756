// Stand-in for the vision library (Cognex.VisionPro.Implementation): shared pixel and matrix helpers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cognex.VisionPro.Implementation
{
    internal static class Pixels
    {
        public static float[] ToFloat(CogImage8Grey im) => Array.ConvertAll(im.Pix, b => (float)b);

        /// <summary>Pixels of the pixel-aligned box around the region (whole image when null), cut to the image.</summary>
        public static float[] Crop(CogImage8Grey im, CogRectangle r, out int w, out int h) => Crop(im, r, out w, out h, out _, out _);
        public static float[] Crop(CogImage8Grey im, CogRectangle r, out int w, out int h, out int x0, out int y0)
        {
            x0 = r == null ? 0 : Math.Max(0, (int)Math.Floor(r.X));
            y0 = r == null ? 0 : Math.Max(0, (int)Math.Floor(r.Y));
            int x1 = r == null ? im.Width : Math.Min(im.Width, (int)Math.Ceiling(r.X + r.Width)), y1 = r == null ? im.Height : Math.Min(im.Height, (int)Math.Ceiling(r.Y + r.Height));
            w = x1 - x0; h = y1 - y0;
            if (w < 1 || h < 1) throw new Exceptions.CogException("The region lies outside the image.");
            var a = new float[w * h];
            for (int y = 0; y < h; y++) for (int x = 0; x < w; x++) a[y * w + x] = im.Pix[(y + y0) * im.Width + x + x0];
            return a;
        }

        /// <summary>Mean over a (2r+1) window along rows or columns, edges repeated.</summary>
        public static float[] Box(float[] a, int w, int h, int r, bool alongX)
        {
            if (r < 1) return a;
            var o = new float[a.Length];
            int n = alongX ? w : h, m = alongX ? h : w, step = alongX ? 1 : w;
            var p = new double[n + 1];
            for (int k = 0; k < m; k++)
            {
                int b = alongX ? k * w : k;
                for (int i = 0; i < n; i++) p[i + 1] = p[i] + a[b + i * step];
                float first = a[b], last = a[b + (n - 1) * step];
                for (int i = 0; i < n; i++)
                {
                    int lo = i - r, hi = i + r;
                    double s = p[Math.Min(hi, n - 1) + 1] - p[Math.Max(lo, 0)];
                    if (lo < 0) s -= lo * first;
                    if (hi > n - 1) s += (hi - n + 1) * last;
                    o[b + i * step] = (float)(s / (2 * r + 1));
                }
            }
            return o;
        }

        /// <summary>Gaussian smoothing of standard deviation sx, sy approximated by three box passes.</summary>
        public static float[] Gauss(float[] a, int w, int h, double sx, double sy)
        {
            int rx = (int)Math.Round((Math.Sqrt(4 * sx * sx + 1) - 1) / 2), ry = (int)Math.Round((Math.Sqrt(4 * sy * sy + 1) - 1) / 2);
            for (int i = 0; i < 3; i++) a = Box(Box(a, w, h, rx, true), w, h, ry, false);
            return a;
        }

        /// <summary>Otsu threshold of an 8-bit image: values above it are light.</summary>
        public static int Otsu(byte[] pix)
        {
            var hist = new double[256];
            foreach (var p in pix) hist[p]++;
            double total = pix.Length, sum = Enumerable.Range(0, 256).Sum(i => i * hist[i]), wb = 0, sb = 0, best = -1;
            int t = 0;
            for (int i = 0; i < 256; i++)
            {
                wb += hist[i]; sb += i * hist[i];
                if (wb == 0 || wb == total) continue;
                double mb = sb / wb, mf = (sum - sb) / (total - wb), v = wb * (total - wb) * (mb - mf) * (mb - mf);
                if (v > best) { best = v; t = i; }
            }
            return t;
        }

        /// <summary>Total least squares line through points: centroid, direction angle.</summary>
        public static void FitLine(IList<PointD> pts, out double mx, out double my, out double angle)
        {
            mx = pts.Average(p => p.X); my = pts.Average(p => p.Y);
            double sxx = 0, syy = 0, sxy = 0;
            foreach (var p in pts) { sxx += (p.X - mx) * (p.X - mx); syy += (p.Y - my) * (p.Y - my); sxy += (p.X - mx) * (p.Y - my); }
            angle = 0.5 * Math.Atan2(2 * sxy, sxx - syy);
        }
    }

    internal static class Matrix
    {
        /// <summary>Solves a x = b by Gaussian elimination with partial pivoting.</summary>
        public static double[] Solve(double[,] a, double[] b)
        {
            int n = b.Length;
            for (int c = 0; c < n; c++)
            {
                int piv = c;
                for (int r = c + 1; r < n; r++) if (Math.Abs(a[r, c]) > Math.Abs(a[piv, c])) piv = r;
                if (Math.Abs(a[piv, c]) < 1e-300) throw new Exceptions.CogException("Singular system.");
                for (int k = 0; k < n; k++) { var t = a[c, k]; a[c, k] = a[piv, k]; a[piv, k] = t; }
                { var t = b[c]; b[c] = b[piv]; b[piv] = t; }
                for (int r = c + 1; r < n; r++)
                {
                    double f = a[r, c] / a[c, c];
                    for (int k = c; k < n; k++) a[r, k] -= f * a[c, k];
                    b[r] -= f * b[c];
                }
            }
            var x = new double[n];
            for (int r = n - 1; r >= 0; r--)
            {
                double s = b[r];
                for (int k = r + 1; k < n; k++) s -= a[r, k] * x[k];
                x[r] = s / a[r, r];
            }
            return x;
        }

        public static double[] Mul(double[] a, double[] b)
        {
            var c = new double[9];
            for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) for (int k = 0; k < 3; k++) c[3 * i + j] += a[3 * i + k] * b[3 * k + j];
            return c;
        }

        public static void Map(double[] h, double x, double y, out double mx, out double my)
        {
            double w = h[6] * x + h[7] * y + h[8];
            mx = (h[0] * x + h[1] * y + h[2]) / w; my = (h[3] * x + h[4] * y + h[5]) / w;
        }

        /// <summary>Homography mapping (p[0], p[1]) to (p[2], p[3]) over all p, normalized DLT reweighted towards the image-space error; h[8] = 1.</summary>
        public static double[] Homography(IList<double[]> pts)
        {
            double[] Norm(int o, out double[] inv)
            {
                double mx = pts.Average(p => p[o]), my = pts.Average(p => p[o + 1]);
                double s = Math.Sqrt(2) / Math.Max(1e-12, pts.Average(p => Math.Sqrt((p[o] - mx) * (p[o] - mx) + (p[o + 1] - my) * (p[o + 1] - my))));
                inv = new[] { 1 / s, 0, mx, 0, 1 / s, my, 0, 0, 1 };
                return new[] { s, 0, -s * mx, 0, s, -s * my, 0, 0, 1 };
            }
            var ts = Norm(0, out _);
            Norm(2, out var tdInv);
            var td = Norm(2, out _);
            double[] hn = { 1, 0, 0, 0, 1, 0, 0, 0, 1 };
            for (int it = 0; it < 3; it++)
            {
                var a = new double[8, 8];
                var b = new double[8];
                foreach (var p in pts)
                {
                    Map(ts, p[0], p[1], out var X, out var Y);
                    Map(td, p[2], p[3], out var x, out var y);
                    double wt = 1 / Math.Pow(hn[6] * X + hn[7] * Y + 1, 2);
                    var r1 = new[] { X, Y, 1, 0, 0, 0, -X * x, -Y * x };
                    var r2 = new[] { 0, 0, 0, X, Y, 1, -X * y, -Y * y };
                    for (int i = 0; i < 8; i++)
                    {
                        for (int j = 0; j < 8; j++) a[i, j] += wt * (r1[i] * r1[j] + r2[i] * r2[j]);
                        b[i] += wt * (r1[i] * x + r2[i] * y);
                    }
                }
                var s = Solve(a, b);
                hn = new[] { s[0], s[1], s[2], s[3], s[4], s[5], s[6], s[7], 1 };
            }
            var h = Mul(tdInv, Mul(hn, ts));
            return h.Select(v => v / h[8]).ToArray();
        }
    }
}
