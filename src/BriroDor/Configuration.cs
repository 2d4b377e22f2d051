using System.Drawing;

namespace BriroDor
{
    /// <summary>
    /// Theme and layout values of the main window, its menu and its dialogs. The colours are the
    /// ones MyResources defines, under the names the window code uses.
    /// </summary>
    internal static class Configuration
    {
        public static Color COLOR_MAINTEXT = MyResources.COLOR_TEXT;
        public static Color COLOR_BACK = MyResources.COLOR_CONTENTBACKGROUND;
        public static Color COLOR_ACTIVEPANEL = MyResources.COLOR_CONTENTBACKGROUND;
        public static Color COLOR_AQUABLUE = MyResources.COLOR_LINKS_HIGHLIGHT;
        public static Color COLOR_GRAYHIGHLIGHT = MyResources.COLOR_BORDERS;

        public static Font FONT_PANELTEXT = Designer.GetFont(MyResources.FONTNAME_PANELTEXT, MyResources.FONTSIZEPIXELS_FUTURALIGHT_STANDARDTEXT, FontStyle.Regular);
        public static Font FONT_MENUITEM = Designer.GetFont(MyResources.FONTNAME_PANELTEXT, MyResources.FONTSIZEPIXELS_FUTURAEBC_FORMLABELS, FontStyle.Bold);

        public static Icon ICON_TRAYICON_JALRIDEX = new Icon(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.trayicon.ico"));
        public static Icon ICON_TRAYICON_HEALTHY = ICON_TRAYICON_JALRIDEX;

        public static int MARGIN_PANEL_LEFT = 20;
        public static int MARGIN_DIALOGBOX_BOTTOM = 10;

        public static string CONTROL_ACTIVEPANEL_NAME = "panel_ActiveComponent";

        /// <summary>
        /// The assembly's version, e.g. "1.0.0.0".
        /// </summary>
        public static string ProductVersion()
        {
            return typeof(Configuration).Assembly.GetName().Version.ToString();
        }
    }
}
