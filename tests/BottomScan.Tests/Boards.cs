using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace BottomScan.Tests
{
    /// <summary>Draws test images: checkerboards seen through a pinhole camera, and conveyor gaps.</summary>
    public static class Boards
    {
        /// <summary>
        /// A checkerboard of tileMm tiles on a plane at the distance that gives dpmm at the image center,
        /// turned by pan (about the image's vertical axis) and tilt (about its horizontal axis).
        /// The camera is the calibrator's: f 16 mm, 3.45 um pixels, center at the middle of the image.
        /// </summary>
        public static Bitmap Checkerboard(int width, int height, double dpmm, double tileMm, double panDeg = 0, double tiltDeg = 0, bool fill = false)
        {
            double fpx = 16.0 / 0.00345, cx = width / 2.0, cy = height / 2.0, distance = fpx / dpmm;
            double p = panDeg * Math.PI / 180, t = tiltDeg * Math.PI / 180;
            // Board axes in camera space: R = Ry(pan) * Rx(tilt)
            double[] ex = { Math.Cos(p), 0, -Math.Sin(p) };
            double[] ey = { Math.Sin(p) * Math.Sin(t), Math.Cos(t), Math.Cos(p) * Math.Sin(t) };
            double[] n = { Math.Sin(p) * Math.Cos(t), -Math.Sin(t), Math.Cos(p) * Math.Cos(t) };
            double half = fill ? double.MaxValue : Math.Min(width, height) / dpmm * 0.42;
            return Paint(width, height, (u, v) =>
            {
                double dx = (u - cx) / fpx, dy = (v - cy) / fpx;
                double s = n[2] * distance / (n[0] * dx + n[1] * dy + n[2]);
                double px = s * dx, py = s * dy, pz = s - distance;
                double bx = px * ex[0] + py * ex[1] + pz * ex[2], by = px * ey[0] + py * ey[1] + pz * ey[2];
                if (Math.Abs(bx) > half || Math.Abs(by) > half) return 128;
                return ((int)Math.Floor(bx / tileMm) + (int)Math.Floor(by / tileMm)) % 2 == 0 ? 230 : 25;
            });
        }

        /// <summary>A bright gap between dark belts, its edges at rows top and bottom in the middle column, turned by angleDeg.</summary>
        public static Bitmap Gap(int width, int height, int top, int bottom, double angleDeg)
        {
            double slope = Math.Tan(angleDeg * Math.PI / 180);
            return Paint(width, height, (u, v) =>
            {
                double shift = (u - width / 2.0) * slope;
                return v >= top + shift && v < bottom + shift ? 220 : 30;
            });
        }

        static Bitmap Paint(int width, int height, Func<double, double, int> grey)
        {
            var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            var data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            var row = new byte[data.Stride];
            for (int v = 0; v < height; v++)
            {
                for (int u = 0; u < width; u++)
                    row[3 * u] = row[3 * u + 1] = row[3 * u + 2] = (byte)grey(u + 0.5, v + 0.5);
                Marshal.Copy(row, 0, data.Scan0 + v * data.Stride, data.Stride);
            }
            bitmap.UnlockBits(data);
            return bitmap;
        }
    }
}
