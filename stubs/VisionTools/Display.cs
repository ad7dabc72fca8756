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

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var b = bitmap;
            if (b == null || !DrawingEnabled) return;
            float s = Math.Min(Width / (float)b.Width, Height / (float)b.Height) * zoom;
            var g = e.Graphics;
            g.TranslateTransform((Width - b.Width * s) / 2, (Height - b.Height * s) / 2);
            g.ScaleTransform(s, s);
            g.DrawImage(b, 0, 0, b.Width, b.Height);
            foreach (var i in StaticGraphics.Items.Concat(InteractiveGraphics.Items))
                if (i.Key is CogGraphic c && c.Visible) c.Draw(g, s, b.Size);
        }
    }
}
