// Stand-in for the vision library (Cognex.VisionPro3D): 2D/3D vectors and their collections.
using System;
using System.Collections.Generic;

namespace Cognex.VisionPro3D
{
    public class Cog3DVect2
    {
        public Cog3DVect2(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
        public double Length => Math.Sqrt(X * X + Y * Y);
        public static Cog3DVect2 operator -(Cog3DVect2 a, Cog3DVect2 b) => new Cog3DVect2(a.X - b.X, a.Y - b.Y);
    }

    public class Cog3DVect3
    {
        public Cog3DVect3(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public static Cog3DVect3 operator -(Cog3DVect3 a, Cog3DVect3 b) => new Cog3DVect3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    }

    public class Cog3DVect2Collection : List<Cog3DVect2>, IDisposable { public void Dispose() => Clear(); }
    public class Cog3DVect3Collection : List<Cog3DVect3>, IDisposable { public void Dispose() => Clear(); }
}
