/*
 * Creates AntiAliasedLabel controls styled with Configuration's panel font and colours. setTextFor
 * picks the style by the Type value; only Default exists, and any other value falls to the same
 * branch.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using WelsaRex;

namespace BriroDor
{
    class EspText
    {
        public static AntiAliasedLabel CreateTextBox(Type type, String sName, String sText, int x, int y)
        {
            AntiAliasedLabel aal = new AntiAliasedLabel();
            // Style is applied before the name, text and location, which the caller supplies.
            setTextFor(type, ref aal);
            aal.Name = sName;
            aal.Text = sText;
            aal.Location = new Point(x, y);
            return aal;
        }
        private static void setTextFor(Type type, ref AntiAliasedLabel aal)
        {
            switch (type)
            {
                case Type.Default:
                default:
                    aal.Font = Configuration.FONT_PANELTEXT;
                    aal.ForeColor = Configuration.COLOR_MAINTEXT;
                    aal.BackColor = Configuration.COLOR_ACTIVEPANEL;
                    break;
            }
        }
        public enum Type 
        { 
            Default,
        };
    }
}
