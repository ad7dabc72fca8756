// Stand-in for the vision library (Cognex.VisionPro): images, geometry, graphics, line fit, ruler, exceptions.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;

namespace Cognex.VisionPro
{
    public interface ICogImage
    {
        int Width { get; }
        int Height { get; }
        string SelectedSpaceName { get; set; }
        Bitmap ToBitmap();
    }

    /// <summary>8-bit grey image, row-major pixels.</summary>
    public class CogImage8Grey : ICogImage
    {
        internal readonly byte[] Pix;
        public int Width { get; }
        public int Height { get; }
        public string SelectedSpaceName { get; set; } = ".";

        public CogImage8Grey(int width, int height) { Width = width; Height = height; Pix = new byte[width * height]; }

        public CogImage8Grey(Bitmap bitmap) : this(bitmap.Width, bitmap.Height)
        {
            bool idx = bitmap.PixelFormat == PixelFormat.Format8bppIndexed;
            var d = bitmap.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, idx ? bitmap.PixelFormat : PixelFormat.Format32bppArgb);
            var pal = idx ? bitmap.Palette.Entries : null;
            var row = new byte[idx ? Width : Width * 4];
            for (int y = 0; y < Height; y++)
            {
                Marshal.Copy(d.Scan0 + y * d.Stride, row, 0, row.Length);
                for (int x = 0; x < Width; x++)
                {
                    Color c = idx ? (row[x] < pal.Length ? pal[row[x]] : Color.White) : Color.FromArgb(row[4 * x + 2], row[4 * x + 1], row[4 * x]);
                    Pix[y * Width + x] = (byte)((c.R * 299 + c.G * 587 + c.B * 114 + 500) / 1000);
                }
            }
            bitmap.UnlockBits(d);
        }

        public byte GetPixel(int x, int y) => Pix[y * Width + x];
        public void SetPixel(int x, int y, byte value) => Pix[y * Width + x] = value;

        public Bitmap ToBitmap()
        {
            var b = new Bitmap(Width, Height, PixelFormat.Format8bppIndexed);
            var p = b.Palette;
            for (int i = 0; i < 256; i++) p.Entries[i] = Color.FromArgb(i, i, i);
            b.Palette = p;
            var d = b.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
            for (int y = 0; y < Height; y++) Marshal.Copy(Pix, y * Width, d.Scan0 + y * d.Stride, Width);
            b.UnlockBits(d);
            return b;
        }
    }

    public enum CogColorConstants { Green, Red, Blue, Yellow, Magenta, Purple }
    public enum CogLineSegmentDOFConstants { None, All }
    public enum CogLineDOFConstants { None, Position }
    public enum CogRectangleDOFConstants { None, All }
    [Flags] public enum CogRulerDOFConstants { None = 0, Position = 1, MeasurementTypeVariable = 2 }
    public enum CogPointMarkerGraphicTypeConstants { Cross }
    public enum CogGraphicLabelAlignmentConstants { TopLeft, BaselineLeft }
    public enum CogLinearMeasureTypeConstants { InternalDistance }
    public enum CogCopyShapeConstants { All }
    public enum CogRegionModeConstants { PixelAlignedBoundingBox }

    public class CogChangedEventArgs : EventArgs { }
    public delegate void CogChangedEventHandler(object sender, CogChangedEventArgs e);

    public interface ICogGraphic
    {
        CogColorConstants Color { get; set; }
        bool Visible { get; set; }
    }

    /// <summary>Shape drawn by CogDisplay; every property change raises Changed.</summary>
    public abstract class CogGraphic : ICogGraphic
    {
        CogColorConstants color;
        bool visible = true;
        protected CogGraphic() { }
        protected CogGraphic(CogGraphic o) { color = o.color; visible = o.visible; Interactive = o.Interactive; LineWidthInScreenPixels = o.LineWidthInScreenPixels; }
        public CogColorConstants Color { get => color; set => Set(ref color, value); }
        public bool Visible { get => visible; set => Set(ref visible, value); }
        public bool Interactive { get; set; }
        public int LineWidthInScreenPixels { get; set; } = 1;
        public event CogChangedEventHandler Changed;
        public event EventHandler DraggingStopped;
        internal void StopDragging() => DraggingStopped?.Invoke(this, EventArgs.Empty);
        protected void Set<T>(ref T field, T value) { field = value; Changed?.Invoke(this, new CogChangedEventArgs()); }
        internal Pen Pen(float scale) => new Pen(System.Drawing.Color.FromName(color.ToString()), LineWidthInScreenPixels / scale);
        /// <summary>Draws in image coordinates; scale is screen pixels per image pixel.</summary>
        internal abstract void Draw(Graphics g, float scale, SizeF image);
    }

    public class CogLineSegment : CogGraphic
    {
        double sx, sy, ex, ey;
        public CogLineSegment() { }
        public CogLineSegment(CogLineSegment o) : base(o) { sx = o.sx; sy = o.sy; ex = o.ex; ey = o.ey; GraphicDOFEnable = o.GraphicDOFEnable; }
        public double StartX { get => sx; set => Set(ref sx, value); }
        public double StartY { get => sy; set => Set(ref sy, value); }
        public double EndX { get => ex; set => Set(ref ex, value); }
        public double EndY { get => ey; set => Set(ref ey, value); }
        public double MidpointY => (sy + ey) / 2;
        public double Rotation => Math.Atan2(ey - sy, ex - sx);
        public CogLineSegmentDOFConstants GraphicDOFEnable { get; set; }
        internal override void Draw(Graphics g, float s, SizeF im) { using (var p = Pen(s)) g.DrawLine(p, (float)sx, (float)sy, (float)ex, (float)ey); }
    }

    /// <summary>Infinite line through (X, Y) with direction Rotation.</summary>
    public class CogLine : CogGraphic
    {
        double x, y, rot;
        public double X { get => x; set => Set(ref x, value); }
        public double Y { get => y; set => Set(ref y, value); }
        public double Rotation { get => rot; set => Set(ref rot, value); }
        public CogLineDOFConstants GraphicDOFEnable { get; set; }
        internal override void Draw(Graphics g, float s, SizeF im)
        {
            double l = im.Width + im.Height + Math.Abs(x) + Math.Abs(y), c = Math.Cos(rot) * l, n = Math.Sin(rot) * l;
            using (var p = Pen(s)) g.DrawLine(p, (float)(x - c), (float)(y - n), (float)(x + c), (float)(y + n));
        }
    }

    public class CogRectangle : CogGraphic
    {
        double x, y, w, h;
        public double X { get => x; set => Set(ref x, value); }
        public double Y { get => y; set => Set(ref y, value); }
        public double Width { get => w; set => Set(ref w, value); }
        public double Height { get => h; set => Set(ref h, value); }
        public CogRectangleDOFConstants GraphicDOFEnable { get; set; }
        internal override void Draw(Graphics g, float s, SizeF im) { using (var p = Pen(s)) g.DrawRectangle(p, (float)x, (float)y, (float)w, (float)h); }
    }

    /// <summary>Rectangle turned by Rotation about its corner (X, Y).</summary>
    public class CogRectangleAffine
    {
        internal double X, Y, SideX, SideY, Rotation;
        public CogRectangle EnclosingRectangle(CogCopyShapeConstants copy)
        {
            double c = Math.Cos(Rotation), s = Math.Sin(Rotation);
            var xs = new[] { X, X + c * SideX, X - s * SideY, X + c * SideX - s * SideY };
            var ys = new[] { Y, Y + s * SideX, Y + c * SideY, Y + s * SideX + c * SideY };
            return new CogRectangle { X = xs.Min(), Y = ys.Min(), Width = xs.Max() - xs.Min(), Height = ys.Max() - ys.Min() };
        }
    }

    public class CogPointMarker : CogGraphic
    {
        double x, y;
        public double X { get => x; set => Set(ref x, value); }
        public double Y { get => y; set => Set(ref y, value); }
        public CogPointMarkerGraphicTypeConstants GraphicType { get; set; }
        internal override void Draw(Graphics g, float s, SizeF im)
        {
            float r = 5 / s;
            using (var p = Pen(s)) { g.DrawLine(p, (float)x - r, (float)y, (float)x + r, (float)y); g.DrawLine(p, (float)x, (float)y - r, (float)x, (float)y + r); }
        }
    }

    public class CogGraphicLabel : CogGraphic
    {
        double x, y;
        string text = "";
        public double X { get => x; set => Set(ref x, value); }
        public double Y { get => y; set => Set(ref y, value); }
        public string Text { get => text; set => Set(ref text, value); }
        public CogGraphicLabelAlignmentConstants Alignment { get; set; }
        internal override void Draw(Graphics g, float s, SizeF im)
        {
            using (var f = new Font(FontFamily.GenericSansSerif, 9 / s))
            using (var b = new SolidBrush(System.Drawing.Color.FromName(Color.ToString())))
                g.DrawString(text, f, b, (float)x, (float)y - (Alignment == CogGraphicLabelAlignmentConstants.BaselineLeft ? f.GetHeight(g) * 0.8f : 0));
        }
    }

    public class CogGraphicCollection : List<ICogGraphic>, IDisposable { public void Dispose() => Clear(); }
    public class CogGraphicInteractiveCollection : CogGraphicCollection { }

    /// <summary>Measures the length between Start and End against LimitLow..LimitHigh.</summary>
    public class CogLinearMeasureRuler : CogLineSegment
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double LimitLow { get; set; }
        public double LimitHigh { get; set; } = double.MaxValue;
        public CogLinearMeasureTypeConstants MeasurementType { get; set; }
        public new CogRulerDOFConstants GraphicDOFEnable { get; set; }
        public CogLinearMeasureRuler Computed => this;
        public object Measure(ICogImage image)
        {
            double len = Math.Sqrt((EndX - StartX) * (EndX - StartX) + (EndY - StartY) * (EndY - StartY));
            return new CogLinearMeasureResult { Length = len, LimitLow = LimitLow, LimitHigh = LimitHigh };
        }
    }

    public class CogLinearMeasureResult
    {
        public double Length { get; internal set; }
        public double LimitLow { get; internal set; }
        public double LimitHigh { get; internal set; }
        public bool LengthOk => Length >= LimitLow && Length <= LimitHigh;
        public CogLinearMeasureResult[] GetResults() => new[] { this };
    }

    public class CogCoordinateSpaceAngle
    {
        internal readonly double Angle;
        internal readonly string Space;
        public CogCoordinateSpaceAngle(double angle, string spaceName) { Angle = angle; Space = spaceName; }
    }

    public class CogFitLineResult
    {
        internal double X, Y, Rotation;
        public CogLine GetLine() => new CogLine { X = X, Y = Y, Rotation = Rotation };
    }

    /// <summary>Least squares (orthogonal) line through the added points.</summary>
    public class CogFitLine
    {
        readonly List<PointD> pts = new List<PointD>();
        public void AddPoint(double x, double y) => pts.Add(new PointD(x, y));
        public CogFitLineResult Execute(string spaceName)
        {
            if (pts.Count < 2) throw new Exceptions.CogException("At least two points are needed to fit a line.");
            Implementation.Pixels.FitLine(pts, out var x, out var y, out var a);
            return new CogFitLineResult { X = x, Y = y, Rotation = a };
        }
    }

    internal struct PointD { public double X, Y; public PointD(double x, double y) { X = x; Y = y; } }

    public static class CogMath
    {
        /// <summary>Intersection of two infinite lines; false (no point) when parallel. angle is from line1 to line2.</summary>
        public static bool IntersectLineLine(CogLine line1, CogLine line2, ICogImage image, out int numPoints, out double x, out double y, out double angle)
        {
            double c1 = Math.Cos(line1.Rotation), s1 = Math.Sin(line1.Rotation), c2 = Math.Cos(line2.Rotation), s2 = Math.Sin(line2.Rotation);
            double det = c1 * s2 - s1 * c2;
            angle = line2.Rotation - line1.Rotation;
            numPoints = 0; x = y = 0;
            if (det == 0) return false;
            double t = ((line2.X - line1.X) * s2 - (line2.Y - line1.Y) * c2) / det;
            x = line1.X + t * c1; y = line1.Y + t * s1; numPoints = 1;
            return true;
        }
    }

    public interface ICogTransform2D { void MapPoint(double x, double y, out double mappedX, out double mappedY); }

    /// <summary>Plane projective transform x' = (h0 x + h1 y + h2) / (h6 x + h7 y + 1), likewise y'.</summary>
    public class CogTransform2DPerspectiveAndRadial : ICogTransform2D
    {
        internal readonly double[] H;
        internal CogTransform2DPerspectiveAndRadial(double[] h) { H = h; }
        public double PerspectiveDX => H[6];
        public double PerspectiveDY => H[7];
        /// <summary>
        /// Only the plane projective mapping is applied here, with no radial distortion term,
        /// whereas the vision library's transform of this name also models radial lens distortion.
        /// </summary>
        public void MapPoint(double x, double y, out double mappedX, out double mappedY) => Implementation.Matrix.Map(H, x, y, out mappedX, out mappedY);
    }
}

namespace Cognex.VisionPro.Exceptions
{
    public class CogException : Exception { public CogException() { } public CogException(string message) : base(message) { } }
    public class CogSecurityViolationException : CogException { public CogSecurityViolationException() { } public CogSecurityViolationException(string message) : base(message) { } }
    public class CogCalibFixTooFewVerticesException : CogException { public CogCalibFixTooFewVerticesException(string message) : base(message) { } }
    public class CogCalibFixDotCorrespondenceFailedException : CogException { public CogCalibFixDotCorrespondenceFailedException(string message) : base(message) { } }
}

namespace Cognex.VisionPro.Caliper
{
    public class CogCaliperEdge { public double Contrast { get; internal set; } }
    public class CogCaliperResults { public List<CogCaliperEdge> Edges { get; } = new List<CogCaliperEdge>(); }
    public class CogFindLineResult
    {
        public bool Found { get; internal set; }
        public bool Used { get; internal set; }
        public CogCaliperResults CaliperResults { get; } = new CogCaliperResults();
    }
    public class CogFindLineResults : List<CogFindLineResult> { public int NumPointsUsed => this.Count(r => r.Used); }
}
