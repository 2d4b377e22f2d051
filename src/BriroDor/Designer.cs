using System;
using System.Drawing;
using System.Windows.Forms;
using WelsaRex;

namespace BriroDor
{
    /// <summary>
    /// Builds the themed controls that every window and panel is made of. Font sizes are in
    /// pixels.
    /// </summary>
    internal static class Designer
    {
        /// <summary>
        /// Loads every shared bitmap up front, before the first window is laid out.
        /// </summary>
        public static void Initialize()
        {
            MyResources.InitializeResources();
        }

        public static Font GetFont(string sFontName, float fSizePixels, FontStyle style)
        {
            return new Font(sFontName, fSizePixels, style, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// A label in the panel colours that sizes itself to its text.
        /// </summary>
        public static void CreatePanelText(out AntiAliasedLabel aal, string sFontName, float fSize, FontStyle style, string sName, string sText, int x, int y)
        {
            aal = new AntiAliasedLabel();
            aal.Name = sName;
            aal.ForeColor = MyResources.COLOR_TEXT;
            aal.BackColor = MyResources.COLOR_CONTENTBACKGROUND;
            aal.Font = GetFont(sFontName, fSize, style);
            aal.Text = sText;
            aal.Location = new Point(x, y);
        }

        /// <summary>
        /// The same with a fixed width, within which the text wraps.
        /// </summary>
        public static void CreatePanelText(out AntiAliasedLabel aal, string sFontName, float fSize, FontStyle style, string sName, string sText, int x, int y, int iWidth)
        {
            CreatePanelText(out aal, sFontName, fSize, style, sName, sText, x, y);
            aal.OverrideWidth = iWidth;
        }

        /// <summary>
        /// A label in the link colour, underlined while the mouse rests on it.
        /// </summary>
        public static void CreatePanelLink(out AntiAliasedLabel aal, string sFontName, float fSize, FontStyle style, string sName, string sText, int x, int y)
        {
            CreatePanelText(out aal, sFontName, fSize, style, sName, sText, x, y);
            aal.ForeColor = MyResources.COLOR_LINKS_HIGHLIGHT;
            aal.Cursor = Cursors.Hand;
            aal.EnableUnderlineOnHover();
        }

        /// <summary>
        /// A dialog button: centred text on a rounded rectangle of the given size.
        /// </summary>
        public static void CreateButton(out AntiAliasedLabel aal, string sText, int iWidth, int iHeight)
        {
            aal = new AntiAliasedLabel();
            aal.ForeColor = Color.WhiteSmoke;
            aal.BackColor = MyResources.COLOR_CONTENTBACKGROUND;
            aal.RoundedRectangleBackground = true;
            aal.RoundedRectangleBackgroundColor = MyResources.COLOR_LINKS_HIGHLIGHT;
            aal.Font = GetFont(MyResources.FONTNAME_PANELTEXT, MyResources.FONTSIZEPIXELS_FUTURALIGHT_BUTTONS, FontStyle.Regular);
            aal.Text = sText;
            aal.CenteredX = true;
            aal.CenteredY = true;
            aal.OverrideWidth = iWidth;
            aal.OverrideHeight = iHeight;
            aal.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// A control as large as its image; it takes no focus, so a dialog's keys reach the dialog.
        /// </summary>
        public static void CreateImage(out TransparentControl tc, string sName, Image image, int x, int y)
        {
            tc = new TransparentControl();
            tc.Name = sName;
            tc.TabStop = false;
            tc.Image = image;
            tc.Location = new Point(x, y);
        }

        /// <summary>
        /// An image made of a left cap, iMiddleCount middle pieces and a right cap.
        /// </summary>
        public static void CreateThreePieceImage(out TransparentControl tc, string sName, Image imgLeft, Image imgRight, Image imgMiddle, int iMiddleCount, int x, int y)
        {
            int iWidth = imgLeft.Width + imgMiddle.Width * iMiddleCount + imgRight.Width;
            Bitmap bitmap = new Bitmap(iWidth, Math.Max(imgMiddle.Height, Math.Max(imgLeft.Height, imgRight.Height)));
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                draw(g, imgLeft, 0, 0);
                for (int i = 0; i < iMiddleCount; i++)
                {
                    draw(g, imgMiddle, imgLeft.Width + i * imgMiddle.Width, 0);
                }
                draw(g, imgRight, iWidth - imgRight.Width, 0);
            }
            CreateImage(out tc, sName, bitmap, x, y);
        }

        /// <summary>
        /// The same with a caption drawn over it, as the buttons of the panels have.
        /// </summary>
        public static void CreateThreePieceImage(out TransparentControl tc, string sName, string sText, string sFontName, float fSize, FontStyle style, Image imgLeft, Image imgRight, Image imgMiddle, int iMiddleCount, int x, int y)
        {
            CreateThreePieceImage(out tc, sName, imgLeft, imgRight, imgMiddle, iMiddleCount, x, y);
            tc.Font = GetFont(sFontName, fSize, style);
            tc.Text = sText;
        }

        /// <summary>
        /// A rounded box of nine pieces: corners, iColumns edge pieces across, iRows down, and the
        /// filler tiled between them.
        /// </summary>
        public static void CreateInsetBox(out TransparentControl tc, string sName, int iColumns, int iRows, int x, int y)
        {
            int iLeft = MyResources.IMG_ROUNDEDBOX_TOPLEFT.Width;
            int iTop = MyResources.IMG_ROUNDEDBOX_TOPLEFT.Height;
            int iColumnWidth = MyResources.IMG_ROUNDEDBOX_TOP.Width;
            int iRowHeight = MyResources.IMG_ROUNDEDBOX_LEFT.Height;
            int iRight = iLeft + iColumns * iColumnWidth;
            int iBottom = iTop + iRows * iRowHeight;
            Bitmap bitmap = new Bitmap(iRight + MyResources.IMG_ROUNDEDBOX_TOPRIGHT.Width, iBottom + MyResources.IMG_ROUNDEDBOX_BOTTOMLEFT.Height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                for (int i = 0; i < iColumns; i++)
                {
                    draw(g, MyResources.IMG_ROUNDEDBOX_TOP, iLeft + i * iColumnWidth, 0);
                    draw(g, MyResources.IMG_ROUNDEDBOX_BOTTOM, iLeft + i * iColumnWidth, iBottom);
                    for (int j = 0; j < iRows; j++)
                    {
                        draw(g, MyResources.IMG_ROUNDEDBOX_FILLER, iLeft + i * iColumnWidth, iTop + j * iRowHeight);
                    }
                }
                for (int j = 0; j < iRows; j++)
                {
                    draw(g, MyResources.IMG_ROUNDEDBOX_LEFT, 0, iTop + j * iRowHeight);
                    draw(g, MyResources.IMG_ROUNDEDBOX_RIGHT, iRight, iTop + j * iRowHeight);
                }
                draw(g, MyResources.IMG_ROUNDEDBOX_TOPLEFT, 0, 0);
                draw(g, MyResources.IMG_ROUNDEDBOX_TOPRIGHT, iRight, 0);
                draw(g, MyResources.IMG_ROUNDEDBOX_BOTTOMLEFT, 0, iBottom);
                draw(g, MyResources.IMG_ROUNDEDBOX_BOTTOMRIGHT, iRight, iBottom);
            }
            CreateImage(out tc, sName, bitmap, x, y);
        }

        public static void CreateTextBox(ref TextBox tb, string sFontName, int x, int y, string sName, int iWidth, int iHeight, int iTabIndex, int iMaxLength)
        {
            tb = new TextBox();
            tb.Name = sName;
            tb.Font = GetFont(sFontName, MyResources.FONTSIZEPIXELS_FUTURALIGHT_STANDARDTEXT, FontStyle.Regular);
            tb.ForeColor = MyResources.COLOR_TEXT;
            tb.Location = new Point(x, y);
            tb.Size = new Size(iWidth, iHeight);
            tb.TabIndex = iTabIndex;
            tb.MaxLength = iMaxLength;
        }

        /// <summary>
        /// A spinning circle iSize pixels across; it turns once started.
        /// </summary>
        public static void CreateProgressCircle(out ProgressIndicator.ProgressIndicator pi, string sName, int iSize, int x, int y)
        {
            pi = new ProgressIndicator.ProgressIndicator();
            pi.Name = sName;
            pi.Size = new Size(iSize, iSize);
            pi.Location = new Point(x, y);
        }

        public static void CreateProgressMediumCircle(out LoadingCircle lc, string sName, int x, int y)
        {
            lc = new LoadingCircle();
            lc.Name = sName;
            lc.Size = new Size(MyResources.PROGRESSCIRCLE_SIZE_MEDIUM, MyResources.PROGRESSCIRCLE_SIZE_MEDIUM);
            lc.Location = new Point(x, y);
        }

        private static void draw(Graphics g, Image image, int x, int y)
        {
            g.DrawImage(image, x, y, image.Width, image.Height);
        }
    }
}
