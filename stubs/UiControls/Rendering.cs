// Stand-in for the UI control library (DevComponents.DotNetBar.Rendering): the renderer's colour tables, holding their values.
using System.Collections.Generic;
using System.Drawing;
using DevComponents.DotNetBar.Rendering;

namespace DevComponents.DotNetBar
{
    public static class GlobalManager { public static Office2007Renderer Renderer { get; set; } = new Office2007Renderer(); }
}

namespace DevComponents.DotNetBar.Rendering
{
    public class Office2007Renderer { public Office2007ColorTable ColorTable { get; set; } = new Office2007ColorTable(); }

    public class Office2007ColorTable { public Office2007ButtonItemColorTableCollection ButtonItemColors { get; } = new Office2007ButtonItemColorTableCollection(); }

    // Tables by colour name; a name not seen before gets an empty table that is kept.
    public class Office2007ButtonItemColorTableCollection
    {
        readonly Dictionary<string, Office2007ButtonItemColorTable> tables = new Dictionary<string, Office2007ButtonItemColorTable>();
        public Office2007ButtonItemColorTable this[string name] => tables.TryGetValue(name, out var t) ? t : tables[name] = new Office2007ButtonItemColorTable();
    }

    public class Office2007ButtonItemColorTable
    {
        public Office2007ButtonItemStateColorTable Default { get; set; } = new Office2007ButtonItemStateColorTable();
        public Office2007ButtonItemStateColorTable MouseOver { get; set; } = new Office2007ButtonItemStateColorTable();
        public Office2007ButtonItemStateColorTable Pressed { get; set; } = new Office2007ButtonItemStateColorTable();
        public Office2007ButtonItemStateColorTable Disabled { get; set; } = new Office2007ButtonItemStateColorTable();
    }

    public class Office2007ButtonItemStateColorTable
    {
        public LinearGradientColorTable Background, TopBackground, BottomBackground, OuterBorder, InnerBorder;
        public Color Text;
        public int OuterBorderWidth;
    }

    public class LinearGradientColorTable
    {
        public LinearGradientColorTable(Color color) { Start = End = color; }
        public Color Start { get; set; }
        public Color End { get; set; }
    }
}
