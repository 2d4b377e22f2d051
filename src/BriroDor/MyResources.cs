/*
 * Holds the shared look of the GUI as static members: bitmaps read from resources embedded in the
 * assembly that contains SystemTray, font names, font and progress-circle sizes, margin spacing
 * and colors. Field initializers run once, when the type is first touched, so each field bitmap is
 * decoded then and the same instance goes to every reader. The six menu bar methods instead build
 * a fresh Bitmap on each call, taking the end of the resource name from LocalizedRM.Strings, so
 * the image chosen depends on that string table's entries.
 */
using System.Resources;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Windows.Forms;

namespace BriroDor {
    internal static class MyResources {
        /// <summary>
        /// Public and not readonly, like every field in this class, so an assignment anywhere
        /// changes what all later readers see.
        /// </summary>
        public static int MARGIN_SPACING_01 = 10;

        #region GUI images

        /// <summary>
        /// Each call opens the manifest stream and returns a new Bitmap that the caller owns; the
        /// stream is left open, which a Bitmap built from a stream needs for its lifetime. Index 88
        /// of LocalizedRM.Strings supplies the part of the name after the BraviFenGraphics prefix.
        /// </summary>
        public static Bitmap IMG_MENUBAR_ITEM_HOME() { return new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics." + LocalizedRM.Strings[88])); }
        /// <summary>
        /// The string indexes for the six menu images run downward from 88 to 83 in declaration
        /// order.
        /// </summary>
        public static Bitmap IMG_MENUBAR_ITEM_HOME_HOVER() { return new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics." + LocalizedRM.Strings[87])); }
        public static Bitmap IMG_MENUBAR_ITEM_UF() { return new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics." + LocalizedRM.Strings[86])); }
        public static Bitmap IMG_MENUBAR_ITEM_UF_HOVER() { return new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics." + LocalizedRM.Strings[85])); }
        public static Bitmap IMG_MENUBAR_SUBITEM_CONFIGURATION() { return new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics." + LocalizedRM.Strings[84])); }
        public static Bitmap IMG_MENUBAR_SUBITEM_ABOUT() { return new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics." + LocalizedRM.Strings[83])); }

        /// <summary>
        /// Has no body, so its only effect is the first-call type initialization, which decodes
        /// every field bitmap before a caller needs one.
        /// </summary>
        public static void InitializeResources() {
        }

        /// <summary>
        /// An explicit static constructor makes the field initializers run at the first call,
        /// InitializeResources included, not at some later field access.
        /// </summary>
        static MyResources() {
        }

        /// <summary>
        /// A field bitmap is one shared instance: disposing it, or drawing it from two threads at
        /// once, affects every other user. If a named resource is missing, the stream is null, the
        /// Bitmap constructor throws during type initialization, and every later access to
        /// MyResources throws TypeInitializationException.
        /// </summary>
        public static Bitmap IMG_BRAVIFENLOGO = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics.bravifen_logo.png"));

        /// <summary>
        /// These shadow and noise tiles load from fixed file names, unlike the menu item images, so
        /// they do not vary with the string table.
        /// </summary>
        public static Bitmap IMG_MENUBAR_EDGETOP = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics.noise_shadow_top.png"));
        public static Bitmap IMG_MENUBAR_EDGETOP_10x10 = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics.noise_shadow_top_10x10.png"));
        public static Bitmap IMG_MENUBAR_EDGECORNER = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics.noise_shadow_corner.png"));
        public static Bitmap IMG_MENUBAR_EDGESIDE = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics.noise_shadow_1.png"));
        public static Bitmap IMG_MENUBAR_FILLER = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics.noise.png"));

		/// <summary>
		/// A nine-part inset box, four edges, four corners and a filler, plus a smaller filler, all
		/// under the InsetBox resource name prefix.
		/// </summary>
		public static Bitmap IMG_ROUNDEDBOX_BOTTOM = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics.InsetBox.box_bottom.png"));
		public static Bitmap IMG_ROUNDEDBOX_BOTTOMLEFT = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics.InsetBox.box_bottom_left.png"));
		public static Bitmap IMG_ROUNDEDBOX_BOTTOMRIGHT = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics.InsetBox.box_bottom_right.png"));
		public static Bitmap IMG_ROUNDEDBOX_LEFT = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics.InsetBox.box_left.png"));
		public static Bitmap IMG_ROUNDEDBOX_FILLER = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics.InsetBox.box_middle.png"));
		public static Bitmap IMG_ROUNDEDBOX_MINIFILLER = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics.InsetBox.box_middle_mini.png"));
		public static Bitmap IMG_ROUNDEDBOX_RIGHT = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics.InsetBox.box_right.png"));
		public static Bitmap IMG_ROUNDEDBOX_TOP = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics.InsetBox.box_top.png"));
		public static Bitmap IMG_ROUNDEDBOX_TOPLEFT = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics.InsetBox.box_top_left.png"));
		public static Bitmap IMG_ROUNDEDBOX_TOPRIGHT = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics.InsetBox.box_top_right.png"));

		/// <summary>
		/// Three-slice pieces, a left cap, a middle and a right cap, for text boxes here and for
		/// buttons just below.
		/// </summary>
		public static Bitmap IMG_TEXTBOX_LEFTCAP = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics.TextBox.textbox_left.png"));
		public static Bitmap IMG_TEXTBOX_MIDDLE = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics.TextBox.textbox_middle.png"));
		public static Bitmap IMG_TEXTBOX_RIGHTCAP = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics.TextBox.textbox_right.png"));

		public static Bitmap IMG_BTN_LEFTCAP = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics.button_left_cap.png"));
		public static Bitmap IMG_BTN_MIDDLE = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics.button_middle.png"));
		public static Bitmap IMG_BTN_RIGHTCAP = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics.button_right_cap.png"));

		// fonts
		public static string FONTNAME_PANELTEXT = "Futura_Light_Normal";
		/// <summary>
		/// Both font names are plain strings; nothing in this class loads a font from them.
		/// </summary>
		public static string FONTNAME_PANELTITLE = "Futura_Extra_Black_Condensed_BT";

		// font sizes
		public static int FONTSIZEPIXELS_FUTURAEBC_TITLES = 20;
		/// <summary>
		/// Bare ints; the pixel unit rests only on the names, and nothing here builds a Font from
		/// them.
		/// </summary>
		public static int FONTSIZEPIXELS_FUTURAEBC_SECONDARYTITLES = 16;
		public static int FONTSIZEPIXELS_FUTURAEBC_FORMLABELS = 12;
		public static int FONTSIZEPIXELS_FUTURALIGHT_BUTTONS = 16;
		public static int FONTSIZEPIXELS_FUTURALIGHT_STANDARDTEXT = 14;

		// colors
		public static System.Drawing.Color COLOR_TEXT = System.Drawing.ColorTranslator.FromHtml("#4B5354");
		/// <summary>
		/// ColorTranslator.FromHtml reads each hex string as RGB with full alpha: #4B5354 above
		/// gives R 75, G 83, B 84, and #F2F2F2 gives 242 in all three channels.
		/// </summary>
		public static System.Drawing.Color COLOR_CONTENTBACKGROUND = System.Drawing.ColorTranslator.FromHtml("#F2F2F2");
		public static System.Drawing.Color COLOR_INSETCONTENTBACKGROUND = System.Drawing.ColorTranslator.FromHtml("#F7F7F7");
		public static System.Drawing.Color COLOR_BORDERS = System.Drawing.ColorTranslator.FromHtml("#D1D2D2");
		public static System.Drawing.Color COLOR_ERRORTEXT = System.Drawing.ColorTranslator.FromHtml("#EB813A");
		public static System.Drawing.Color COLOR_ALERT = System.Drawing.ColorTranslator.FromHtml("#FFBD0D");
		public static System.Drawing.Color COLOR_SUCCESS_GOODTEXT = System.Drawing.ColorTranslator.FromHtml("#7AB142");
		public static System.Drawing.Color COLOR_LINKS_HIGHLIGHT = System.Drawing.ColorTranslator.FromHtml("#00A3B3");

		/// <summary>
		/// The large and small sets hold the same three kinds of icon: error, check and alert.
		/// </summary>
		public static Bitmap IMG_LARGE_ERROR = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics.icon_large_error.png"));
		public static Bitmap IMG_LARGE_CHECK = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics.icon_large_check.png"));
		public static Bitmap IMG_LARGE_ALERT = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics.icon_large_alert.png"));

		public static Bitmap IMG_SMALL_ERROR = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics.icon_small_error.png"));
		public static Bitmap IMG_SMALL_CHECK = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics.icon_small_check.png"));
		public static Bitmap IMG_SMALL_ALERT = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.BraviFenGraphics.icon_small_alert.png"));

		/// <summary>
		/// Progress circle sizes step up by three: 12, 15, 18.
		/// </summary>
		public static int PROGRESSCIRCLE_SIZE_SMALL = 12;
		public static int PROGRESSCIRCLE_SIZE_MEDIUM = 15;
		public static int PROGRESSCIRCLE_SIZE_BIG = 18;

        #endregion

        #region ESE Module Images

        /// <summary>
        /// Each of the seven ModuleType members has a pair of fields here, an enabled image and a
        /// _DISABLED image, named by the same abbreviation.
        /// </summary>
        public static Bitmap IMG_ESEMODULE_AS = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.EseModules.Antispyware.png"));
        public static Bitmap IMG_ESEMODULE_AS_DISABLED = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.EseModules.Antispyware_Disabled.png"));
        public static Bitmap IMG_ESEMODULE_AV = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.EseModules.Antivirus.png"));
        public static Bitmap IMG_ESEMODULE_AV_DISABLED = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.EseModules.Antivirus_Disabled.png"));
        public static Bitmap IMG_ESEMODULE_P2P = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.EseModules.P2P.png"));
        public static Bitmap IMG_ESEMODULE_P2P_DISABLED = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.EseModules.P2P_Disabled.png"));
        public static Bitmap IMG_ESEMODULE_FW = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.EseModules.Firewall.png"));
        public static Bitmap IMG_ESEMODULE_FW_DISABLED = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.EseModules.Firewall_Disabled.png"));
        public static Bitmap IMG_ESEMODULE_WL = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.EseModules.Whitelist.png"));
        public static Bitmap IMG_ESEMODULE_WL_DISABLED = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.EseModules.Whitelist_Disabled.png"));
        public static Bitmap IMG_ESEMODULE_BL = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.EseModules.Blacklist.png"));
        public static Bitmap IMG_ESEMODULE_BL_DISABLED = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.EseModules.Blacklist_Disabled.png"));
        public static Bitmap IMG_ESEMODULE_ML = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.EseModules.Whitelist.png"));
        public static Bitmap IMG_ESEMODULE_ML_DISABLED = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.EseModules.Whitelist_Disabled.png"));

        #endregion
    }
}
