// Stand-in for the UI control library (DevComponents.DotNetBar StyleManager, Metro colour tables): holds the chosen style.
using System.ComponentModel;
using System.Drawing;
using DevComponents.DotNetBar.Metro.ColorTables;

namespace DevComponents.DotNetBar
{
    public enum eStyle { Office2007Blue, Office2007Silver, Office2007Black, Office2010Blue, Office2010Silver, Windows7Blue, Metro, Office2016 }

    public class StyleManager : Component
    {
        public StyleManager() { }
        public StyleManager(IContainer container) { container?.Add(this); }
        /// <summary>
        /// Both settings are only stored here, whereas DotNetBar applies them to the application's
        /// controls when they are set.
        /// </summary>
        public eStyle ManagerStyle { get; set; }
        public MetroColorGeneratorParameters MetroColorParameters { get; set; }
    }
}

namespace DevComponents.DotNetBar.Metro.ColorTables
{
    public struct MetroColorGeneratorParameters
    {
        public MetroColorGeneratorParameters(Color canvasColor, Color baseColor) { CanvasColor = canvasColor; BaseColor = baseColor; }
        public Color CanvasColor { get; set; }
        public Color BaseColor { get; set; }
    }
}
