/*
 * A WinForms label that sizes itself to its text and paints that text itself with GDI+, optionally
 * anti-aliased, centred, on a rounded background, or in highlight colours when selected. Setting
 * Text, Font, OverrideWidth or OverrideHeight calls getDimensions, which then assigns Width and
 * Height. Height comes from a character-range measurement. Width is the widest line, found by
 * drawing each line into a one-pixel-high bitmap and scanning its pixels. OnPaint runs the same
 * measurement on every repaint, and hover underlining swaps the Font through onMouseEvent, which
 * moves onto the control's thread when the handle exists and the caller is on another thread.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace WelsaRex
{
    public class AntiAliasedLabel : Label
    {
        private Color highlightedBackColor;
        private Color highlightedForeColor;
        private Color roundedRectangleBackgroundColor;

        private bool bSelected;
        private bool bHovering;

        private bool bCenteredY;
        private bool bCenteredX;
        private bool bRoundedRectangleBackground;

        private bool bForceAntiAliasing = true;

        /// <summary>
        /// -1 means no override, and every check in this class compares against -1, so any other
        /// value, including 0, is used as a fixed size in pixels.
        /// </summary>
        private int iOverrideWidth = -1;
        private int iOverrideHeight = -1;

        /// <summary>
        /// Backs Text instead of the base label text; starting empty makes getDimensions return 0×0
        /// until text is set.
        /// </summary>
        private string text = "";

        /// <summary>
        /// Kept so DisableUnderlineOnHover can detach the exact delegates that
        /// EnableUnderlineOnHover attached.
        /// </summary>
        private EventHandler underlineOnHoverHandler;
        private EventHandler underlineOnLeaveHandler;


        public AntiAliasedLabel()
        {

            InitializeComponent();

            BackColor = Color.White;
            ForeColor = Color.Black;

            HighlightedBackColor = Color.Gray;
            HighlightedForeColor = Color.Black;

            RoundedRectangleBackground = false;
            // Color is a value type, so this copies the white set above; a later BackColor change
            // does not carry over to the rounded background.
            RoundedRectangleBackgroundColor = BackColor;
        }        


        #region Properties

        public override string Text
        {
            get { return text; }
            set
            {
                // Turned off so the Width and Height computed below are not replaced by the base
                // label's automatic sizing.
                AutoSize = false;

                text = value;

                int height;
                int width;

                // The size is measured again with a temporary Graphics of this control; empty text
                // gives a 0×0 control.
                using (Graphics g = CreateGraphics()) getDimensions(g, out width, out height);

                Width = width;
                Height = height;
            }
        }


        public override Font Font
        {
            get { return base.Font; }
            set
            {
                // Stored before measuring because getDimensions and its helpers read the Font
                // property.
                base.Font = value;

                int height;
                int width;

                using (Graphics g = CreateGraphics()) getDimensions(g, out width, out height);

                Width = width;
                Height = height;
            }
        }


        public Color HighlightedBackColor
        {
            get { return highlightedBackColor; }
            set { highlightedBackColor = value; }
        }

        public Color HighlightedForeColor
        {
            get { return highlightedForeColor; }
            set { highlightedForeColor = value; }
        }

        public bool Selected
        {
            get { return bSelected; }
            set
            {
                bSelected = value;
                // Refresh repaints at once, so OnPaint switches between normal and highlight
                // colours without waiting for another invalidate.
                Refresh();
            }
        }
        
        public bool CenteredY
        {
            get { return bCenteredY; }
            set { bCenteredY = value; }
        }

        public bool CenteredX
        {
            get { return bCenteredX; }
            set { bCenteredX = value; }
        }

        public int OverrideWidth
        {
            get { return iOverrideWidth; }
            set
            {
                // Setting it back to -1 returns to the widest-line measurement; any other value
                // becomes the width and also the layout width used when measuring height.
                iOverrideWidth = value;

                int height;
                int width;
                using (Graphics g = CreateGraphics()) getDimensions(g, out width, out height);
                Width = width;
                Height = height;
            }
        }

        public int OverrideHeight
        {
            get { return iOverrideHeight; }
            set
            {
                // An explicit height replaces the measured one and is also what lets CenteredY
                // move the text in OnPaint.
                iOverrideHeight = value;

                int height;
                int width;
                using (Graphics g = CreateGraphics()) getDimensions(g, out width, out height);
                Width = width;
                Height = height;
            }
        }

        public bool ForceAntiAliasing
        {
            get{ return bForceAntiAliasing; }
            set { bForceAntiAliasing = value; }
        }
        
        public bool RoundedRectangleBackground
        {
            get{ return bRoundedRectangleBackground; }
            set{ bRoundedRectangleBackground = value; } 
        }

        public Color RoundedRectangleBackgroundColor
        {
            get { return roundedRectangleBackgroundColor; }
            set { roundedRectangleBackgroundColor = value; }
        }
        #endregion Properties

        #region Handlers and Dispatchers

        public void EnableUnderlineOnHover()
        {
            // Handlers of an earlier call are removed first, so they never pile up.
            DisableUnderlineOnHover();

            // Captured now and restored on every mouse leave, so a Font assigned after this call
            // is replaced by this one on the next leave.
            Font originalFont = Font;
            // Built once from that font, so hovering again and again makes no new fonts.
            Font underlinedFont = new Font(originalFont, originalFont.Style | FontStyle.Underline);

            underlineOnHoverHandler = delegate
                {
                    // Assigning it through onMouseEvent runs the Font setter, so the control
                    // resizes for the underlined text.
                    onMouseEvent(underlinedFont);
                };

            MouseHover += underlineOnHoverHandler;

            underlineOnLeaveHandler = delegate
                {
                    onMouseEvent(originalFont);
                };
            MouseLeave += underlineOnLeaveHandler;
        }

        public void DisableUnderlineOnHover()
        {
            // Removing a null handler from an event does nothing, so this also works before
            // EnableUnderlineOnHover was ever called.
            MouseHover -= underlineOnHoverHandler;
            MouseLeave -= underlineOnLeaveHandler;
            underlineOnHoverHandler = null;
            underlineOnLeaveHandler = null;
        }


        private delegate void DelegateFont(Font f);
        /// <summary>
        /// On another thread it calls itself through Invoke, which blocks until that call has run
        /// on the control's thread, where the check is false and Font is set.
        /// </summary>
        private void onMouseEvent(Font font)
        {
            if (isInvokeReadyAndNeeded(this))
            {
                Invoke(new DelegateFont(onMouseEvent), new object[]{font});
                return;
            }

            Font = font;
        }

        #endregion Handlers and Dispatchers

        #region Paint and drawing

        protected override void OnPaint(PaintEventArgs pe)
        {
            Color backColor;
            Color foreColor;
            StringFormat fmt = new StringFormat();
            TextFormatFlags format = TextFormatFlags.NoPrefix;
            int width, height;
            int x = 0;
            int y = 0;

            // Either flag selects the highlight colours for both the text and the cleared
            // background.
            if (bSelected || bHovering)
            {
                foreColor = HighlightedForeColor;
                backColor = HighlightedBackColor;
            }
            else
            {
                foreColor = ForeColor;
                backColor = BackColor;
            }

            // Measured again here rather than read from Width and Height, so the text rectangle
            // follows the current overrides and font.
            getDimensions(pe.Graphics, out width, out height);

            // The whole client area is cleared first; the optional rounded shape and then the text
            // are drawn over it.
            pe.Graphics.Clear(backColor);

            if (ForceAntiAliasing)
            {
                pe.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            }
            else
            {
                pe.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
            }

            if (iOverrideWidth != -1)
            {
                format = format | TextFormatFlags.WordBreak;
            }

            if (bCenteredX)
            {
                fmt.Alignment = StringAlignment.Center;
                format = format | TextFormatFlags.HorizontalCenter;
            }

            if (bCenteredY)
            {
                if (iOverrideHeight != -1)
                {
                    // Only with an override height is the text moved down. For example, Height 30
                    // and a measured text height of 17.6 give 15 - (int)8.8 + 1 = 8; without an
                    // override height y stays 0.
                    y = Height / 2 - (int)(measureDisplayStringDimensions(pe.Graphics).Height / 2) + 1;
                }
            }

            if (bRoundedRectangleBackground)
            {
                drawRoundedRectangle(pe.Graphics, RoundedRectangleBackgroundColor, width, height);
            }

            // With an override width this is a fixed box, and DrawString with a default
            // StringFormat wraps text within it.
            Rectangle rectangle = new Rectangle(x, y, width, height);
            SolidBrush solidBrush = new SolidBrush(foreColor);
            pe.Graphics.DrawString(Text, Font, solidBrush, rectangle, fmt);
            solidBrush.Dispose();
            fmt.Dispose();
        }



        private void drawRoundedRectangle(Graphics graphics, Color backColor, int width, int height)
        {
            // Smoothing stays switched on in the shared Graphics for the rest of OnPaint.
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            ExtendedGraphics extendedGraphics = new ExtendedGraphics(graphics);

            // Draw outline (otherwise low resolution jaggies)
            Pen pen = new Pen(backColor);
            // Outline and fill use the same colour and the same bounds, so the outline only
            // smooths the edge of the filled shape.
            extendedGraphics.DrawRoundRectangle(pen, 0, 0, width - 1, height - 1, 4);

            SolidBrush brush = new SolidBrush(backColor);
            extendedGraphics.FillRoundRectangle(brush, 0, 0, width - 1, height - 1, 4);
            pen.Dispose();
            brush.Dispose();
        }


        #region Calculations
        /// <summary>
        /// Get the width and height of the control
        /// </summary>
        /// <param name="width">Width</param>
        /// <param name="height">Height</param>
        public void GetDimensions(out int width, out int height)
        {
            using (Graphics g = CreateGraphics()) getDimensions(g, out width, out height);
        }


        /// <summary>
        /// Lines are split only on "\r\n" with blank entries dropped, so a lone "\n" stays within
        /// one line and "ab\r\n\r\nlonger" is measured as two lines, the wider giving the width.
        /// </summary>
        private void getDimensions(Graphics g, out int width, out int height)
        {
            // Null or empty text gives 0×0 without any measuring.
            if (String.IsNullOrEmpty(Text))
            {
                width = height = 0;
                return;
            }

            if (iOverrideHeight != -1)
            {
                height = iOverrideHeight;
            }
            else
            {
                height = (int)measureDisplayStringDimensions(g).Height;
            }

            if (iOverrideWidth != -1)
            {
                width = iOverrideWidth;

                if (iOverrideHeight == -1)
                {
                    // Measured with OverrideWidth as the layout width, so this height includes any
                    // wrapping at that width.
                    height = (int)measureDisplayStringDimensions(g).Height;
                }
            }
            else
            {
                string[] lines = Text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

                int maxWidth = 0;
                
                foreach(string line in lines)
                {
                    width = measureDisplayStringWidth(g, line);

                    if (maxWidth < width)
                    {
                        maxWidth = width;
                    }
                }
                
                width = maxWidth;
            }
        }
        #endregion Calculations

        #endregion Paint and drawing

        #region Useful functions
        /// <summary>
        /// Returns false while the handle is not yet created, so callers then act directly on the
        /// current thread.
        /// </summary>
        private bool isInvokeReadyAndNeeded(Control control)
        {
            if (control == null)
            {
                return false;
            }

            // InvokeRequired required compares the thread ID of the
            // calling thread to the thread ID of the creating thread.
            // If these threads are different, it returns true.
            return (control.IsHandleCreated && control.InvokeRequired);
        }

        /// <summary>
        /// This is an insane hack to measure string widths with high accuracy!
        /// </summary>
        /// <returns></returns>
        private int measureDisplayStringWidth(Graphics g, string line)
        {
            // The bitmap is three times MeasureString's width and one pixel high; the text is
            // drawn half a font height higher, so that single row crosses the glyphs.
            SizeF size = g.MeasureString(line, Font);
            int width = (int)(size.Width * 3);

            Bitmap bitmap = new Bitmap(width, 1, g);
            Graphics bufferGraphics = Graphics.FromImage(bitmap);
            int finalWidth = 0;

            if (bufferGraphics != null)
            {
                bufferGraphics.Clear(Color.White);
                bufferGraphics.DrawString(line + "U", Font, Brushes.Black, 0, -Font.Height / 2);

                int i;

                // Note that i is part of the for loop
                for (i = width - 1; i >= 0; i--) 
                {
                    width -= 1;

                    Color backgroundPixel = bitmap.GetPixel(i, 0);

                    if (backgroundPixel.R != 255)
                    {
                        break;
                    }
                }

                bufferGraphics.Clear(Color.White);
                bufferGraphics.DrawString("U" + line, Font, Brushes.Black, 0, -Font.Height / 2);

                // This counts columns up to and including the first drawn pixel of "U" + line, and
                // the count is added. Example: a measured width of 40.2 gives a 120-pixel bitmap;
                // a rightmost dark column of 47 and a first dark column of 1 return 47 + 2 = 49.
                for (int j = 0; j < width; j++)
                {
                    finalWidth += 1;

                    if (bitmap.GetPixel(j, 0).R != 255)
                    {
                        break;
                    }
                }

                width += finalWidth;
            }

            bufferGraphics.Dispose();
            bitmap.Dispose();
            return width;
        }


        /// <summary>
        /// Measures the character range covering all of Text inside a layout box of OverrideWidth
        /// by OverrideHeight, each 1000 when not overridden, and keeps the bounds with the greatest
        /// width. The loop runs once per non-empty "\r\n" line, and with none it returns an empty
        /// rectangle.
        /// </summary>
        private RectangleF measureDisplayStringDimensions(Graphics g)
        {
            StringFormat format = new StringFormat();
            CharacterRange[] characterRange = { new CharacterRange(0, Text.Length) };
            Region[] region = new Region[1];

            RectangleF rect;

            float width;
            float height;

            if (iOverrideWidth != -1)
            {
                width = iOverrideWidth; 
            }
            else
            {
                width = 1000;
            }

            if (iOverrideHeight != -1)
            {
                height = iOverrideHeight;
            }
            else
            {
                height = 1000;
            }

            rect = new RectangleF(0, 0, width, height);

            format.SetMeasurableCharacterRanges(characterRange);

            String[] lines = Text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            RectangleF widestBounds = new RectangleF(0,0,0,0);
            foreach (string line in lines)
            {
                region = g.MeasureCharacterRanges(Text, Font, rect, format);

                rect = region[0].GetBounds(g);
                // Each returned Region is disposed as soon as its bounds are read.
                region[0].Dispose();

                if (widestBounds.Width < rect.Width)
                {
                    widestBounds = rect;
                }
            }

            rect = widestBounds;
            format.Dispose();

            return rect;
        }
        #endregion Useful functions


        #region Component Designer code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // Disposes the designer container created in InitializeComponent.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }



        #endregion Component Designer generated code

        #endregion Component Designer code
    }
}
