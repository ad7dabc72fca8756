/*
 * Stores a shift as two integers, rounding each given double with Math.Round's ties-to-even.
 */
using System;

namespace BottomScanCalibrator.Parameters
{
    public readonly struct ImageShift
    {
        public int X { get; }
        public int Y { get; }

        public ImageShift(double x, double y)
        {
            X = (int)Math.Round(x);
            Y = (int)Math.Round(y);
        }
    }
}
