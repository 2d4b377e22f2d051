/*
 * Shows a large error image at the panel's left edge with a bold message in the error colour
 * beside it.
 */
using System.Drawing;
using WelsaRex;

namespace BriroDor.Panels
{
    /// <summary>
    /// The error page shown when a service the panel needs does not run.
    /// </summary>
    internal class ServiceNotResponding : OSCPanels
    {
        protected override void CreatePanel()
        {
            TransparentControl tcError;
            AntiAliasedLabel aalMessage;

            Designer.CreateImage(out tcError, "tcError", MyResources.IMG_LARGE_ERROR, 0, MyResources.MARGIN_SPACING_01);
            // The text starts 15 pixels right of the image and wraps within the width left over;
            // Width is already the panel's, since OSCPanels sets Size before CreatePanel runs.
            Designer.CreatePanelText(out aalMessage, MyResources.FONTNAME_PANELTEXT, MyResources.FONTSIZEPIXELS_FUTURALIGHT_STANDARDTEXT, FontStyle.Bold,
                "aalMessage", LocalizedRM.Strings[16], tcError.Width + 15, MyResources.MARGIN_SPACING_01, Width - (tcError.Width + 15));
            aalMessage.ForeColor = MyResources.COLOR_ERRORTEXT;

            Controls.Add(tcError);
            Controls.Add(aalMessage);
        }
    }
}
