// Stand-in for the vision library (Cognex.VisionPro.Display): a control that draws its image and graphics.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Cognex.VisionPro.Display
{
    public enum CogDisplayZOrderConstants { Front, Back }
    public enum CogDisplayMouseWheelModeConstants { None, Zoom }

    /// <summary>Graphics kept by a display, each under a group name, drawn in the order added.</summary>
    public class CogDisplayGraphics
    {
        readonly CogDisplay owner;
        readonly List<KeyValuePair<ICogGraphic, string>> items = new List<KeyValuePair<ICogGraphic, string>>();
        internal CogDisplayGraphics(CogDisplay owner) { this.owner = owner; }
        void Redraw(object s, CogChangedEventArgs e) => owner.Redraw();
        internal List<KeyValuePair<ICogGraphic, string>> Items { get { lock (items) return items.ToList(); } }
        public List<string> ZOrderGroups => Items.Select(i => i.Value).Distinct().ToList();

        public void Add(ICogGraphic graphic, string groupName, bool checkForDuplicates = false)
        {
            lock (items)
            {
                if (checkForDuplicates && items.Any(i => i.Key == graphic)) return;
                items.Add(new KeyValuePair<ICogGraphic, string>(graphic, groupName));
            }
            if (graphic is CogGraphic g) { g.Changed -= Redraw; g.Changed += Redraw; }
            owner.Redraw();
        }

        public void AddList(CogGraphicCollection graphics, string groupName, bool checkForDuplicates = false)
        {
            foreach (var g in graphics) Add(g, groupName, checkForDuplicates);
        }

        /// <summary>Index of the front-most (last drawn) or back-most item of the group, -1 when none.</summary>
        public int FindItem(string groupName, CogDisplayZOrderConstants zOrder)
        {
            var l = Items;
            return zOrder == CogDisplayZOrderConstants.Front ? l.FindLastIndex(i => i.Value == groupName) : l.FindIndex(i => i.Value == groupName);
        }

        public void Remove(string groupName) => RemoveWhere(i => i.Value == groupName);
        public void Clear() => RemoveWhere(i => true);

        void RemoveWhere(Func<KeyValuePair<ICogGraphic, string>, bool> match)
        {
            lock (items)
                foreach (var i in items.Where(match).ToList())
                {
                    items.Remove(i);
                    if (i.Key is CogGraphic g && items.All(o => o.Key != g)) g.Changed -= Redraw;
                }
            owner.Redraw();
        }
    }

    /// <summary>Shows Image fitted to the control (mouse wheel zooms when MouseWheelMode is Zoom) with the static and interactive graphics on top.</summary>
    public class CogDisplay : Control
    {
        ICogImage image;
        Bitmap bitmap;
        float zoom = 1;
        bool drawing = true;

        public CogDisplay()
        {
            DoubleBuffered = true;
            BackColor = Color.Black;
            StaticGraphics = new CogDisplayGraphics(this);
            InteractiveGraphics = new CogDisplayGraphics(this);
        }

        public CogDisplayGraphics StaticGraphics { get; }
        public CogDisplayGraphics InteractiveGraphics { get; }
        public bool DrawingEnabled { get => drawing; set { drawing = value; Redraw(); } }
        public CogDisplayMouseWheelModeConstants MouseWheelMode { get; set; } = CogDisplayMouseWheelModeConstants.Zoom;
        public double MouseWheelSensitivity { get; set; } = 1;

        public ICogImage Image
        {
            get => image;
            set
            {
                image = value;
                bitmap = value?.ToBitmap();
                zoom = 1;
                Redraw();
            }
        }

        /// <summary>Repaints later, from any thread.</summary>
        internal void Redraw()
        {
            if (InvokeRequired) BeginInvoke(new Action(Invalidate));
            else Invalidate();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (MouseWheelMode != CogDisplayMouseWheelModeConstants.Zoom) return;
            zoom = (float)Math.Max(1, zoom * Math.Pow(1.2, MouseWheelSensitivity * e.Delta / 120));
            Invalidate();
        }

        /// <summary>Screen pixels per image pixel; (ox, oy) is where the image's origin is drawn.</summary>
        float Scale(Bitmap b, out float ox, out float oy)
        {
            float s = Math.Min(Width / (float)b.Width, Height / (float)b.Height) * zoom;
            ox = (Width - b.Width * s) / 2;
            oy = (Height - b.Height * s) / 2;
            return s;
        }

        CogGraphic drag;
        int part;
        PointF last;

        PointF ToImage(Point p, out float s)
        {
            s = Scale(bitmap, out var ox, out var oy);
            return new PointF((p.X - ox) / s, (p.Y - oy) / s);
        }

        static double Dist(PointF p, double ax, double ay, double bx, double by)
        {
            double dx = bx - ax, dy = by - ay, l = dx * dx + dy * dy, t = l == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.X - ax) * dx + (p.Y - ay) * dy) / l));
            return Math.Sqrt(Math.Pow(p.X - ax - t * dx, 2) + Math.Pow(p.Y - ay - t * dy, 2));
        }

        /// <summary>Picks the front-most interactive graphic under the mouse: part 1/2 drags a segment's start/end or a rectangle's bottom-right corner, 3 moves it whole.</summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (bitmap == null || e.Button != MouseButtons.Left) return;
            last = ToImage(e.Location, out var s);
            double t = 6 / s;
            foreach (var i in InteractiveGraphics.Items.AsEnumerable().Reverse())
            {
                part = 0;
                if (!(i.Key is CogGraphic c) || !c.Interactive || !c.Visible) continue;
                if (c is CogLineSegment g)
                {
                    bool all = g.GraphicDOFEnable == CogLineSegmentDOFConstants.All;
                    part = all && Dist(last, g.StartX, g.StartY, g.StartX, g.StartY) < t ? 1 : all && Dist(last, g.EndX, g.EndY, g.EndX, g.EndY) < t ? 2
                        : (all || (g as CogLinearMeasureRuler)?.GraphicDOFEnable.HasFlag(CogRulerDOFConstants.Position) == true) && Dist(last, g.StartX, g.StartY, g.EndX, g.EndY) < t ? 3 : 0;
                }
                else if (c is CogLine l && l.GraphicDOFEnable == CogLineDOFConstants.Position && Math.Abs((last.X - l.X) * Math.Sin(l.Rotation) - (last.Y - l.Y) * Math.Cos(l.Rotation)) < t) part = 3;
                else if (c is CogRectangle r && r.GraphicDOFEnable == CogRectangleDOFConstants.All)
                    part = Dist(last, r.X + r.Width, r.Y + r.Height, r.X + r.Width, r.Y + r.Height) < t ? 2 : last.X >= r.X && last.Y >= r.Y && last.X <= r.X + r.Width && last.Y <= r.Y + r.Height ? 3 : 0;
                if (part > 0) { drag = c; return; }
            }
        }

        /// <summary>Moves the dragged part by the mouse's move in image pixels; each property set raises the graphic's Changed.</summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (drag == null || bitmap == null) return;
            var p = ToImage(e.Location, out _);
            double dx = p.X - last.X, dy = p.Y - last.Y;
            last = p;
            if (drag is CogLineSegment g)
            {
                if (part != 2) { g.StartX += dx; g.StartY += dy; }
                if (part != 1) { g.EndX += dx; g.EndY += dy; }
            }
            else if (drag is CogLine l)
            {
                if (Math.Abs(Math.Cos(l.Rotation)) < 0.7) l.X += dx; else l.Y += dy;
            }
            else if (drag is CogRectangle r && part == 2) { r.Width += dx; r.Height += dy; }
            else if (drag is CogRectangle m) { m.X += dx; m.Y += dy; }
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            var d = drag;
            drag = null;
            d?.StopDragging();
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var b = bitmap;
            if (b == null || !DrawingEnabled) return;
            float s = Scale(b, out var ox, out var oy);
            var g = e.Graphics;
            g.TranslateTransform(ox, oy);
            g.ScaleTransform(s, s);
            g.DrawImage(b, 0, 0, b.Width, b.Height);
            foreach (var i in StaticGraphics.Items.Concat(InteractiveGraphics.Items))
                if (i.Key is CogGraphic c && c.Visible) c.Draw(g, s, b.Size);
        }
    }
}
