/*
 * An owner-drawn tooltip that sizes and paints its own popup: a rounded frame filled with a
 * vertical gradient, with an optional bold title above the tip text. The Popup handler measures
 * title and text to set the window size. The Draw handler measures them again on the tooltip's
 * Graphics, builds the frame with roundedRectangle and draws the strings. Text width comes from
 * drawing each line into a one-pixel-high bitmap and scanning its pixels, and height from a
 * character-range measurement, as in AntiAliasedLabel.
 */
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Windows.Forms;
using System;
namespace WelsaRex
{
    class CustomToolTip : ToolTip
    {
        /// <summary>
        /// Public fields, so callers may replace either font; both are used for measuring in
        /// OnPopup and for drawing in OnDraw, which keeps size and painting in step.
        /// </summary>
        public System.Drawing.Font TitleFont = new System.Drawing.Font("Segoe UI", 8, System.Drawing.FontStyle.Bold);
        public System.Drawing.Font TextFont = new System.Drawing.Font("Segoe UI", 8, System.Drawing.FontStyle.Regular);
        /// <summary>
        /// Alpha for every colour drawn; 255 is fully opaque.
        /// </summary>
        private int Opacity = 255;

        /// <summary>
        /// Constructor
        /// </summary>
        public CustomToolTip()
        {
            // OwnerDraw makes the tooltip raise Draw, so OnDraw paints the popup in place of the
            // default rendering.
            this.OwnerDraw = true;
            this.UseFading = true;

            this.Popup += new PopupEventHandler(this.OnPopup);
            this.Draw += new DrawToolTipEventHandler(this.OnDraw);

        }

        /// <summary>
        /// Gets the tooltip text brush
        /// </summary>
        private System.Drawing.Brush TextBrush
        {
            get
            {
                // A new brush on every read; the caller owns it and disposes it, as OnDraw does.
                return new System.Drawing.SolidBrush(Color.FromArgb(Opacity, 118, 118, 118));
            }
        }

        /// <summary>
        /// Called when [popup].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.PopupEventArgs"/> instance containing the event data.</param>
        private void OnPopup(object sender, PopupEventArgs e)
        {
            // The tip window takes the size of what OnDraw paints: the measured frame, with the
            // text 4 px in from its left edge.
            using (Graphics g = e.AssociatedControl.CreateGraphics())
            {
                Size sTextTip = GetDimensions(g, GetToolTip(e.AssociatedControl), TextFont);
                Size sTextTitle = GetDimensions(g, this.ToolTipTitle, TitleFont);
                // For example, a 120×15 text and an 80×14 title give 124 by (int)(29 × 1.4) = 40.
                e.ToolTipSize = new Size(Math.Max(sTextTip.Width, sTextTitle.Width) + 4, (int)((sTextTip.Height + sTextTitle.Height) * 1.4));
            }
        }

        /// <summary>
        /// Called when [draw].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.DrawToolTipEventArgs"/> instance containing the event data.</param>
        private void OnDraw(object sender, DrawToolTipEventArgs e)
        {
            Graphics g = e.Graphics;
            Size sTextTip = new System.Drawing.Size(0, 0);
            Size sTextTitle = new System.Drawing.Size(0, 0);

            // Without a title its size stays 0×0, so the frame width and height come from the text
            // alone.
            if (string.IsNullOrEmpty(this.ToolTipTitle))
            {
                sTextTip = GetDimensions(g, e.ToolTipText, TextFont);
            }
            else
            {
                sTextTip = GetDimensions(g, e.ToolTipText, TextFont);
                sTextTitle = GetDimensions(g, this.ToolTipTitle, TitleFont);
            }

            // The frame takes the wider of the two widths and the summed heights times 1.4, the
            // same height OnPopup gave the window.
            Rectangle rect = new Rectangle(0, 0, (sTextTip.Width > sTextTitle.Width) ? sTextTip.Width : sTextTitle.Width, (int)((sTextTip.Height + sTextTitle.Height) * 1.4));
            GraphicsPath gp = roundedRectangle(rect, 4, 4, 4, 4);
            // An angle of 90 runs the gradient from top to bottom over the popup bounds.
            LinearGradientBrush brushFill = new LinearGradientBrush(e.Bounds, Color.FromArgb(Opacity, 255, 255, 255), Color.FromArgb(Opacity, 201, 217, 239), 90);

            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.FillPath(brushFill, gp);
            using (Pen pen = new Pen(Color.FromArgb(Opacity, 118, 118, 118))) g.DrawPath(pen, gp);
            Brush textBrush = TextBrush;

            if (string.IsNullOrEmpty(this.ToolTipTitle))
            {
                // Text starts 4 px in from the top-left of the bounds; with a title, the body
                // starts one pixel below the title's measured height.
                g.DrawString(e.ToolTipText, TextFont, textBrush, e.Bounds.X + 4, e.Bounds.Y + 4);
            }
            else
            {
                g.DrawString(this.ToolTipTitle, TitleFont, textBrush, e.Bounds.X + 4, e.Bounds.Y + 4);
                g.DrawString(e.ToolTipText, TextFont, textBrush, e.Bounds.X + 4, e.Bounds.Y + 5 + sTextTitle.Height);
            }

            brushFill.Dispose();
            textBrush.Dispose();
            gp.Dispose();
        }

        /// <summary>
        /// Builds a closed path clockwise from the top-left. A corner gets an arc only when its
        /// radius is above 0 and below half the shorter side, otherwise it stays square. For a
        /// 124×40 rect maxRadius is 20, so OnDraw's radius of 4 rounds all four corners; zero width
        /// or height gives a plain rectangle path.
        /// </summary>
        private GraphicsPath roundedRectangle(Rectangle rect, int topLeft, int topRight, int bottomLeft, int bottomRight)
        {
            GraphicsPath gp = new GraphicsPath();

            if (rect.Width > 0 & rect.Height > 0)
            {
                int maxRadius = 0;

                if (rect.Height < rect.Width)
                {
                    maxRadius = rect.Height / 2;
                }
                else
                {
                    maxRadius = rect.Width / 2;
                }

                // sP is where the next edge starts; eP is the end of the left edge, just below the
                // top-left arc, so the final line meets it.
                PointF sP = new PointF();
                PointF eP = new PointF();
                Rectangle orig = rect;

                if (topLeft > 0 & topLeft < maxRadius)
                {
                    gp.AddArc(orig.X, orig.Y, (topLeft * 2), (topLeft * 2), 180, 90);
                    sP = new PointF(orig.X + topLeft, orig.Y);
                    eP = new PointF(orig.X, orig.Y + topLeft);
                }
                else
                {
                    sP = new PointF(orig.X, orig.Y);
                    eP = new PointF(orig.X, orig.Y);
                }

                if (topRight > 0 & topRight < maxRadius)
                {
                    // Right-side coordinates subtract 1 because Right is one past the last pixel
                    // column.
                    gp.AddLine(sP.X, sP.Y, (orig.Right - (topRight + 1)), orig.Y);
                    gp.AddArc((orig.Right - (topRight * 2 + 1)), orig.Y, (topRight * 2), (topRight * 2), 270, 90);
                    sP = new Point((orig.Right - 1), orig.Y + topRight);
                }
                else
                {
                    gp.AddLine(sP.X, sP.Y, orig.Right - 1, orig.Y);
                    sP = new Point((orig.Right - 1), orig.Y);
                }

                if (bottomRight > 0 & bottomRight < maxRadius)
                {
                    gp.AddLine(sP.X, sP.Y, sP.X, (orig.Bottom - (bottomRight + 1)));
                    gp.AddArc((orig.Right - (bottomRight * 2 + 1)), (orig.Bottom - (bottomRight * 2 + 1)), (bottomRight * 2), (bottomRight * 2), 0, 90);
                    sP = new Point((orig.Right - (bottomRight + 1)), (orig.Bottom - 1));
                }
                else
                {
                    gp.AddLine(sP.X, sP.Y, sP.X, orig.Bottom - 1);
                    sP = new Point((orig.Right - 1), (orig.Bottom - 1));
                }

                if (bottomLeft > 0 & bottomLeft < maxRadius)
                {
                    gp.AddLine(sP.X, sP.Y, (orig.X + bottomLeft), sP.Y);
                    gp.AddArc(orig.X, (orig.Bottom - (bottomLeft * 2 + 1)), (bottomLeft * 2), (bottomLeft * 2), 90, 90);
                    sP = new Point(orig.X, orig.Bottom - (bottomLeft + 1));
                }
                else
                {
                    gp.AddLine(sP.X, sP.Y, orig.X, sP.Y);
                    sP = new Point(orig.X, (int)sP.Y);
                }

                // The last line runs up the left edge to eP before CloseFigure joins the path.
                gp.AddLine(sP, eP);
                gp.CloseFigure();

                return gp;
            }
            else
            {
                gp.AddRectangle(rect);
                return gp;
            }
        }


        /// <summary>
        /// Determines the required with and height of the specified text
        /// </summary>
        /// <param name="g">The grapics context to use</param>
        /// <param name="text">The text whose size is in question</param>
        /// <param name="font">The font to use in measuring</param>
        /// <returns>The size the text will fill</returns>
        private Size GetDimensions(Graphics g, string text, System.Drawing.Font font)
        {
            // Null or empty text gives 0×0, so a missing title adds nothing to the popup size.
            int width = 0;
            int height = 0;

            if (string.IsNullOrEmpty(text))
            {
                return new Size(width, height);
            }

            height = (int)measureDisplayStringDimensions(g, text, font).Height;

            // Only "\r\n" separates lines and blank lines are dropped; the widest line from the
            // pixel scan becomes the width.
            string[] lines = text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            int maxWidth = 0;

            foreach (string line in lines)
            {
                width = measureDisplayStringWidth(g, line, font);

                if (maxWidth < width)
                {
                    maxWidth = width;
                }
            }

            width = maxWidth;

            return new Size(width, height);
        }

        private System.Drawing.RectangleF measureDisplayStringDimensions(Graphics g, string text, System.Drawing.Font font)
        {
            StringFormat format = new StringFormat();
            CharacterRange[] characterRange = { new CharacterRange(0, text.Length) };
            Region[] region = new Region[1];

            RectangleF rect;

            // The layout box is a fixed 1000×1000. The bounds with the greatest width are kept,
            // and text with no non-empty lines gives an empty rectangle.
            float width = 1000;
            float height = 1000;

            rect = new RectangleF(0, 0, width, height);
            format.SetMeasurableCharacterRanges(characterRange);

            string[] lines = text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            RectangleF widestBounds = new RectangleF(0, 0, 0, 0);
            foreach (string line in lines)
            {
                region = g.MeasureCharacterRanges(text, font, rect, format);

                rect = region[0].GetBounds(g);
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

        private int measureDisplayStringWidth(Graphics g, string line, System.Drawing.Font font)
        {
            SizeF size = g.MeasureString(line, font);
            // Same pixel scan as in AntiAliasedLabel, with the font passed in. The result is the
            // column of the rightmost drawn pixel of line + "U", plus the columns counted up to
            // the first drawn pixel of "U" + line.
            int width = (int)(size.Width * 3);

            Bitmap bitmap = new Bitmap(width, 1, g);
            Graphics bufferGraphics = Graphics.FromImage(bitmap);
            int finalWidth = 0;

            if (bufferGraphics != null)
            {
                bufferGraphics.Clear(Color.White);
                bufferGraphics.DrawString(line + "U", font, Brushes.Black, 0, -font.Height / 2);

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
                bufferGraphics.DrawString("U" + line, font, Brushes.Black, 0, -font.Height / 2);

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

            // The Graphics and the Bitmap are both disposed here because a width is measured for
            // every line on each popup and each paint.
            bufferGraphics.Dispose();
            bitmap.Dispose();
            return width;
        }

    }

}
