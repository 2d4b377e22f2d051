/*
 * Static helpers that assemble an Expander. CreateExpander gives it a plain header Control with an
 * optional toggle image and border image. ConfigMenuItem sets the expander's menu style fields,
 * and AddMenuItem copies them into each new item label before passing it to AddContent, so styling
 * must come before items are added. GetActiveMenuItemName reports the selected item's name.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WelsaRex;

namespace BriroDor
{
    public static class ExpanderHelper
    {
        public static Label CreateExpander(Expander expander, String text, String name, Color backColor, Image expandedImage, Image collapsedImage, Image borderImage, int width, int height, Font font)
        {
            expander.Header = new Control();

            // The toggle image is used only when both images are given. Clicking it toggles the
            // expander, and if a StateChanging handler cancels that, HeaderClicked is raised
            // instead; each StateChanged swaps the image to match the new state.
            if ((expandedImage != null) && (collapsedImage != null))
            {
                TransparentControl tcImage;
                Designer.CreateImage(out tcImage, "tcImage", collapsedImage, 0, 0);
                tcImage.PreventFlickering = true;
                tcImage.Location = new Point(0, 0);
                tcImage.Click += (sender, ea) =>
                {
                    if (!expander.Toggle())
                        expander.RaiseHeaderClickEvent();
                };
                expander.StateChanged += (sender, ea) =>
                {
                    tcImage.Image = expander.Expanded ? expandedImage : collapsedImage;
                };
                // The header then takes the collapsed image's size, replacing the width and height
                // passed in.
                width = collapsedImage.Width;
                height = collapsedImage.Height;

                expander.Header.Controls.Add(tcImage);
            }

            if (borderImage != null)
            {
                TransparentControl tcBorder = new TransparentControl();
                tcBorder.Image = borderImage;
                tcBorder.Location = new Point(0, 0);
                expander.Header.Controls.Add(tcBorder);
            }

            // Items created later are given this width, so they line up with the header.
            expander.MenuWidth = width;
            expander.Header.Text = text;
            expander.Header.Name = name;
            // A width or height of zero or less keeps the header's current size.
            expander.Header.Width = (width > 0) ? width : expander.Header.Width;
            expander.Header.Height = (height > 0) ? height : expander.Header.Height;
            expander.Header.BackColor = backColor;
            expander.Header.Cursor = Cursors.Hand;
            expander.Header.AutoSize = false;

            return null;
        }
        public static void AddMenuItem(Expander expander, String text, String name)
        {
            AntiAliasedLabel aal = new AntiAliasedLabel();
            // The leading spaces indent the item text.
            aal.Text = "       " + text;
            aal.Name = name;
            aal.OverrideWidth = expander.MenuWidth;
            aal.OverrideHeight = 22;
            aal.CenteredY = true;
            aal.ForeColor = expander.MenuItemTextColor;
            aal.BackColor = expander.MenuItemBackColor;
            aal.HighlightedForeColor = expander.MenuItemHighlightedTextColor;
            aal.HighlightedBackColor = expander.MenuItemHighlightedBackColor;
            aal.Font = expander.MenuItemFont;
            aal.Cursor = Cursors.Hand;
            aal.ForceAntiAliasing = true;

            expander.AddContent(aal);
        }
        public static void ConfigMenuItem(Expander ex, Color textColor, Color backColor, Color highlightedTextColor, Color highlightedBackColor, Font font)
        {
            ex.MenuItemTextColor = textColor;
            ex.MenuItemBackColor = backColor;
            ex.MenuItemHighlightedTextColor = highlightedTextColor;
            ex.MenuItemHighlightedBackColor = highlightedBackColor;

            if (font != null)
            {
                ex.MenuItemFont = font;
            }
        }
        public static String GetActiveMenuItemName(Expander ex)
        {
            // With only the header present, its name is returned. Otherwise the first Selected
            // label's name is returned, or null when none is selected, for example before the
            // first Expand.
            if (ex.Controls.Count == 1)
            {
                return ex.Header.Name;
            }
            else
            {
                foreach (Control ctrl in ex.Controls)
                {
                    if (ctrl.GetType() == typeof(AntiAliasedLabel))
                    {
                        AntiAliasedLabel aal = (AntiAliasedLabel)ctrl;

                        if (aal.Selected == true)
                        {
                            return aal.Name;
                        }
                    }
                }
            }

            return null;
        }
    }
}
