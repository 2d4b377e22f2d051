/*
 * Base for URL-filtering panels that supplies three shared pieces: a lazily created title label, a
 * mapping from an HTTP status code plus failure-reason text to a localized error message, and a
 * tooltip for the forgot-password label. The tooltip lives in ttForgotPassword, shared by two
 * handlers. The hover handler builds it once and binds it to aalForgotPassword, which this class
 * never creates. The leave handler disposes it and clears the field, so the next hover builds it
 * again.
 */
#region

using System;
using System.Drawing;
using WelsaRex;
using System.Windows.Forms;

#endregion

namespace BriroDor.Panels
{
    internal class UrlFilteringCommon : OSCPanels
    {
        protected const string URL_FORGOTPASSWORD = "https://cp.example/PasswordRecovery.aspx ";

        /// <summary>
        /// Private to this class and set only by DrawTitle.
        /// </summary>
        private AntiAliasedLabel aalPanelTitle;
        protected AntiAliasedLabel aalForgotPassword;
        protected CustomToolTip ttForgotPassword;

        protected UrlFilteringCommon()
        {
            DrawComponentInfo();
        }

        protected override void CreatePanel()
        {

        }

        protected void DrawComponentInfo()
        {

        }

        protected void DrawTitle()
        {
            // The null check keeps repeated DrawTitle calls from adding a second title label to
            // Controls.
            if (aalPanelTitle == null)
            {
                Designer.CreatePanelText(out aalPanelTitle, MyResources.FONTNAME_PANELTITLE, MyResources.FONTSIZEPIXELS_FUTURAEBC_TITLES, FontStyle.Regular, "aalPanelTitle", LocalizedRM.Strings[52], 0, MyResources.MARGIN_SPACING_01);
                aalPanelTitle.ForeColor = MyResources.COLOR_TEXT;
                Controls.Add(aalPanelTitle);
            }
        }

        /// <summary>
        /// Parses the code and picks a message by status. For 403, 404 and 500, the reason text is
        /// matched by case-sensitive substring in the order written, and the first match wins. For
        /// example, ("403", "User Not Enabled") returns Strings[34].
        /// </summary>
        protected string translateHttpCodeToAuthenticationErrorMessage(string sHttpCode, string sFailedReason)
        {
            string errorMessage;

            try
            {
				// int.Parse accepts surrounding whitespace, so " 404 " parses as 404. Non-digit
				// text such as "abc" throws FormatException, which the catch below turns into
				// Strings[33]. A number too large for Int32 throws OverflowException instead,
				// which is not caught here and reaches the caller.
				int HttpCode = int.Parse(sHttpCode);

                switch(HttpCode)
                {
                    case 400:   // authentication failed (invalid username or password)

                        errorMessage = LocalizedRM.Strings[20];
                        break;

                    case 401:   // expired token

                        errorMessage = LocalizedRM.Strings[32];
                        break;

                    case 403:

                        if(sFailedReason.Contains("License Not Enabled"))
                        {
                            errorMessage = LocalizedRM.Strings[25];
                        }
                        else if(sFailedReason.Contains("User Not Enabled"))
                        {
                            errorMessage = LocalizedRM.Strings[34];
                        }
                        else if(sFailedReason.Contains("Subscription Not Enabled"))
                        {
                            errorMessage = LocalizedRM.Strings[30];
                        }
                        else // anything else
                        {
                            errorMessage = LocalizedRM.Strings[28];
                        }
                        break;

                    case 404:

                        if(sFailedReason.Contains("License Not Found"))
                        {
                            errorMessage = LocalizedRM.Strings[26];
                        }
                        else if(sFailedReason.Contains("User Not Found"))
                        {
                            errorMessage = LocalizedRM.Strings[35];
                        }
                        else if(sFailedReason.Contains("Subscription Not Found"))
                        {
                            errorMessage = LocalizedRM.Strings[31];
                        }
                        else    // anything else
                        {
                            errorMessage = LocalizedRM.Strings[29];
                        }
                        break;

                    case 500:   // error on server

                        if(sFailedReason.Contains("Problem Encountered During Computer Add"))
                        {
                            errorMessage = LocalizedRM.Strings[22];
                        }
                        else if(!string.IsNullOrEmpty(sFailedReason))
                        {
                            errorMessage = string.Format(LocalizedRM.Strings[24], sFailedReason);
                        }
                        else
                        {
                            errorMessage = LocalizedRM.Strings[23];
                        }
                        break;

                    default:   // unhandled HTTP code

                        // Status codes not listed here keep both inputs visible. For example,
                        // ("302", "Moved") yields Strings[27] followed by " [Moved 302]".
                        errorMessage = string.Format("{0} [{1} {2}]", LocalizedRM.Strings[27], sFailedReason, sHttpCode);
                        break;
                }
            }
            catch(FormatException)  // trying to parse a nondigit HTTP code
            {
                errorMessage = LocalizedRM.Strings[33];
            }

            return errorMessage;
        }

        protected void onForgotPassword_Hover(object sender, EventArgs ea)
        {
            // Hover events can repeat while the pointer stays over the label, so the tip is built
            // only when none exists.
            if (ttForgotPassword == null)
            {
                ttForgotPassword = new CustomToolTip();
                // AutomaticDelay is set before the individual delays so that the explicit
                // InitialDelay and AutoPopDelay assignments after it take effect.
                ttForgotPassword.AutomaticDelay = Int16.MaxValue;
                ttForgotPassword.InitialDelay = 1;
                ttForgotPassword.ShowAlways = true;
                ttForgotPassword.TextFont = new Font(MyResources.FONTNAME_PANELTEXT, 8.0f, FontStyle.Regular);
                // Int16.MaxValue (32767 ms) keeps the tip visible for about 33 seconds instead of the
                // shorter value AutomaticDelay derived.
                ttForgotPassword.AutoPopDelay = Int16.MaxValue;
                ttForgotPassword.ToolTipTitle = LocalizedRM.Strings[43];
                // The tip is attached to aalForgotPassword, so a subclass has to create that label
                // before this handler runs.
                ttForgotPassword.SetToolTip(aalForgotPassword, LocalizedRM.Strings[44]);
            }
        }

        /// <summary>
        /// Disposing the tip and nulling the field makes the next hover build a fresh tooltip
        /// through the null check above.
        /// </summary>
        protected void onForgotPassword_Leave(object sender, EventArgs ea)
        {
            if (ttForgotPassword != null)
            {
                ttForgotPassword.Dispose();
                ttForgotPassword = null;
            }
        }
    }
}
