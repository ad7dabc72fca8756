// Stand-in for the UI control library (DevComponents.DotNetBar): WinForms controls that hold the library's settings.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar.Rendering;

namespace DevComponents.DotNetBar
{
    public enum eButtonColor { Blue, BlueWithBackground, Orange, OrangeWithBackground, Magenta, MagentaWithBackground, Office2007WithBackground, Flat }
    public enum eMenuVisibility { VisibleAlways, VisibleIfRecentlyUsed }
    public enum eTooltipColor { Default, Blue, Yellow, Green, Red, Gray }

    public class BaseItem : Component { public string Name { get; set; } }

    public class ControlContainerItem : BaseItem
    {
        public Control Control { get; set; }
        /// <summary>
        /// MenuVisibility is stored but has no effect here, whereas in DotNetBar
        /// VisibleIfRecentlyUsed hides the item on a menu until the menu is expanded.
        /// </summary>
        public eMenuVisibility MenuVisibility { get; set; }
    }

    public class SubItemsCollection : List<BaseItem> { }

    // Button painted from the shared colour table of its ColorTable; with sub items it drops them down
    // (a split button only from its arrow part).
    public class ButtonX : Button
    {
        eButtonColor color; bool over, down; ToolStripDropDown drop;
        public eButtonColor ColorTable { get => color; set { color = value; Restyle(); } }
        /// <summary>
        /// FadeEffect is stored but never read here, whereas DotNetBar fades between the state
        /// colours when it is on.
        /// </summary>
        public bool FadeEffect { get; set; }
        public bool SplitButton { get; set; }
        public SubItemsCollection SubItems { get; } = new SubItemsCollection();

        void Restyle()
        {
            var t = GlobalManager.Renderer.ColorTable.ButtonItemColors[color.ToString()];
            var s = !Enabled ? t.Disabled : down ? t.Pressed : over ? t.MouseOver : t.Default;
            // Only Background.Start and Text of the state's table are used, as a flat BackColor
            // and ForeColor, whereas DotNetBar paints the gradients and borders from the table.
            if (s.Background != null) BackColor = s.Background.Start;
            if (!s.Text.IsEmpty) ForeColor = s.Text;
        }
        protected override void OnHandleCreated(EventArgs e) { base.OnHandleCreated(e); Restyle(); }
        protected override void OnEnabledChanged(EventArgs e) { base.OnEnabledChanged(e); Restyle(); }
        protected override void OnMouseEnter(EventArgs e) { over = true; Restyle(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { over = false; Restyle(); base.OnMouseLeave(e); }
        protected override void OnMouseDown(MouseEventArgs e) { down = true; Restyle(); base.OnMouseDown(e); }
        protected override void OnMouseUp(MouseEventArgs e) { down = false; Restyle(); base.OnMouseUp(e); }

        protected override void OnClick(EventArgs e)
        {
            if (SubItems.Count == 0 || SplitButton && PointToClient(MousePosition).X < Width - 16) { base.OnClick(e); return; }
            if (drop == null)
            {
                drop = new ToolStripDropDown();
                foreach (var i in SubItems)
                    if (i is ControlContainerItem c && c.Control != null) drop.Items.Add(new ToolStripControlHost(c.Control));
            }
            drop.Show(this, 0, Height);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (SplitButton && SubItems.Count > 0)
                e.Graphics.FillPolygon(SystemBrushes.ControlText, new[] { new Point(Width - 12, Height / 2 - 2), new Point(Width - 6, Height / 2 - 2), new Point(Width - 9, Height / 2 + 2) });
        }
    }

    public class SuperTooltipInfo
    {
        string h, b, f; internal Action Changed;
        public string HeaderText { get => h; set { h = value; Changed?.Invoke(); } }
        public string BodyText { get => b; set { b = value; Changed?.Invoke(); } }
        public string FooterText { get => f; set { f = value; Changed?.Invoke(); } }
        /// <summary>
        /// Color is stored but the plain tooltip never uses it, whereas DotNetBar draws the super
        /// tooltip in the chosen colour scheme.
        /// </summary>
        public eTooltipColor Color { get; set; }
        public override string ToString() => string.Join("\n", new[] { h, b, f }.Where(s => !string.IsNullOrEmpty(s)));
    }

    // One info per control, shown as a plain tooltip that follows later edits of the info.
    public class SuperTooltip : Component
    {
        readonly ToolTip tip = new ToolTip();
        readonly Dictionary<Control, SuperTooltipInfo> infos = new Dictionary<Control, SuperTooltipInfo>();
        public void SetSuperTooltip(Control control, SuperTooltipInfo info)
        {
            infos[control] = info;
            if (info != null) info.Changed = () => tip.SetToolTip(control, info.ToString());
            tip.SetToolTip(control, info?.ToString());
        }
        public SuperTooltipInfo GetSuperTooltip(Control control) => infos.TryGetValue(control, out var i) ? i : null;
    }
}
