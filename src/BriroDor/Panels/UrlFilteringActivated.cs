/*
 * Builds and drives a URL-filtering panel that shows whether the filter is on, the machine's first
 * two DNS servers, and either a sign-in form or a sign-out button with the text GetAuthentication
 * returns. Every control is laid out relative to a centered inset box. Each Show_ method creates
 * its controls on first use and only re-shows them afterwards, while Hide_ methods just clear
 * Visible, so switching between the two views reuses the same controls. Calls to AgentMonitor for
 * filter state, sign-in and sign-out run on new threads, and their handlers marshal back to the UI
 * thread through Invoke on a control whose handle they first wait for. Filter status and the typed
 * user name live in static fields, so a later instance of the panel starts from the last known
 * values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace BriroDor.Panels
{
    /// <summary>
    /// Control fields start null and are filled lazily by the Show_ methods; the Hide_ methods
    /// null-check them because a view may be hidden before it was ever built.
    /// </summary>
    class UrlFilteringActivated : UrlFilteringCommon
    {
        /// <summary>
        /// Width given to the two DNS value labels; the sign-in text boxes use a literal 270
        /// instead.
        /// </summary>
        private const int TEXTBOX_WIDTH = 150;
        private const int TEXTBOX_HEIGHT = 20;

        private const int ROW_SPACING = 21;
        /// <summary>
        /// Gap in pixels between a form label and the text box frame below it in Show_LogOn.
        /// </summary>
        private const int LABEL_VERTICAL_SPACING = 2;

        private const uint FILTER_COORDINATES_Y = 67;
        private const uint POLICY_COORDINATES_Y = 100;
        private const uint CHANGELICENSE_COORDINATES_Y = 300;

        /// <summary>
        /// The status fields are static, so every instance of this panel shares the last known
        /// filter state. A fresh process starts in Checking, which makes Show_FilterStatus show the
        /// spinner and shift the value text.
        /// </summary>
        private static string _sUfStatus = "Checking";
        private static Color _cUfStatus = MyResources.COLOR_SUCCESS_GOODTEXT;
        private static ESP.Status _stUfStatus = ESP.Status.Checking;
        private static Image _imgWarning = null;
        private static Int32 _iWarningX = 0;
        private static Int32 _iWarningY = 0;
        /// <summary>
        /// Static copy of the user name box, kept current by its TextChanged handler and written
        /// back into the box when an instance builds the form, so the typed name survives
        /// recreating the panel.
        /// </summary>
        private static String _sUsername = "";

        
        private WelsaRex.AntiAliasedLabel aalFilterStateLabel;
        private WelsaRex.AntiAliasedLabel aalFilterStateValue;

        private WelsaRex.AntiAliasedLabel aalPolicyLabel;
        private WelsaRex.AntiAliasedLabel aalPolicyValue;

        private WelsaRex.AntiAliasedLabel aalPrimaryDnsField;
        private WelsaRex.AntiAliasedLabel aalSecondaryDnsField;
        private WelsaRex.AntiAliasedLabel aalPrimaryDns;
        private WelsaRex.AntiAliasedLabel aalSecondaryDns;

        private WelsaRex.TransparentControl tcCenterBox;
        
        private WelsaRex.AntiAliasedLabel aalProgress;
        private WelsaRex.TransparentControl tcProgress;
        /// <summary>
        /// Spinner drawn at the left of the filter state value while the status is Checking.
        /// </summary>
        private ProgressIndicator.ProgressIndicator piUfStatusInProgress;

        private WelsaRex.AntiAliasedLabel aalUsernameLabel;
        private WelsaRex.AntiAliasedLabel aalPasswordLabel;

        

        private TextBox tbUsername;
        private TextBox tbPassword;
        
        private WelsaRex.TransparentControl tcUsername;
        private WelsaRex.TransparentControl tcPassword;

        private WelsaRex.TransparentControl tcLogInButton;
        private WelsaRex.TransparentControl tcLogOutButton;
        

        
        private WelsaRex.AntiAliasedLabel aalChangeLicense;

        private WelsaRex.AntiAliasedLabel aalRefreshFilterState;

        /// <summary>
        /// Wait dialog shown from a thread-pool thread by thread_ShowProgress; created once and
        /// reused by later sign-in attempts.
        /// </summary>
        private Waitress wProgress;
        /// <summary>
        /// Result of the last asynchronous thread_ShowProgress call. It is never reset to null, so
        /// Hide_ProgressCircle always checks the most recent call.
        /// </summary>
        private IAsyncResult arProgress = null;

        /// <summary>
        /// Overlays laid over the two text box frames while sign-in is locked; see toggleTextBoxes.
        /// </summary>
        private WelsaRex.TransparentControl tcUsernameFade;
        private WelsaRex.TransparentControl tcPasswordFade;

        #region Panel

        /// <summary>
        /// The inset box is built before any other Show_ call because every control position is
        /// computed from tcCenterBox. It is sent to the back last so the controls added after it
        /// draw above it. On a host failure the error panel is requested and CancelException aborts
        /// building this panel.
        /// </summary>
        protected override void CreatePanel()
        {
            try
            {
                DrawTitle();

                Show_CenterBox();

                String sUsername;
                // The view is chosen by whether the agent already reports an authenticated
                // session; the out value goes to the authorized view.
                if (AgentMonitor.Instance.GetAuthentication(out sUsername))
                    SwitchToAuthorizedView(sUsername);
                else
                    SwitchToUnauthorizedView();

                tcCenterBox.SendToBack();
            }
            catch (HostNotRunningException)
            {
                ChangePanel("Err_ServiceNotResponding");
                throw new CancelException("Cancelling URL Filtering panel constructor.");
            }
        }

        /// <summary>
        /// Enter in either the user name or the password box starts sign-in, the same as clicking
        /// the sign-in button.
        /// </summary>
        private void handleKeyPressOnTextBox(object sender, KeyPressEventArgs ea)
        {
            if (ea.KeyChar == '\r')
                triggerLogOn();
        }

        private void Hide_ForgotPassword()
        {
            if (aalForgotPassword != null)
            {
                aalForgotPassword.Visible = false;
                // Refresh repaints the link right away instead of waiting for the next paint
                // cycle.
                aalForgotPassword.Refresh();
            }
        }

        /// <summary>
        /// Clears a result message shown under the box and closes the wait dialog. tcProgress is
        /// created together with aalProgress, so checking one covers both.
        /// </summary>
        private void Hide_Progress()
        {
            if (aalProgress != null)
            {
                aalProgress.Visible = false;
                tcProgress.Visible = false;
            }

            Hide_ProgressCircle();
        }

        /// <summary>
        /// A quick answer can come before the wait dialog is up, so it is closed until the call
        /// that shows it returns.
        /// </summary>
        private void Hide_ProgressCircle()
        {
            // The loop ends only once the asynchronous ShowProgress call has returned, asking
            // wProgress to close again every 100 ms until then, and it blocks the calling thread
            // meanwhile. After that call completes, its handle stays signaled, so later calls
            // return at once.
            while (arProgress != null && !arProgress.AsyncWaitHandle.WaitOne(100))
                if (wProgress != null)
                    wProgress.CloseProgress();
        }

        private void Hide_UfProgressCircle()
        {
            if (piUfStatusInProgress != null)
            {
                piUfStatusInProgress.Visible = false;
                piUfStatusInProgress.Stop();
            }
        }

        /// <summary>
        /// Disables sign-in while a request runs: the button stops taking clicks and loses its hand
        /// cursor, and both boxes grey out under the fade overlays.
        /// </summary>
        private void Lock_LogOn()
        {
            tcLogInButton.Enabled = false;
            tcLogInButton.Cursor = Cursors.Arrow;
            toggleTextBoxes(false, false);
        }

        /// <summary>
        /// Re-enables the form. toggleTextBoxes also empties the password box, so every unlock
        /// clears the password: after a failed check, a failed sign-in or a successful one.
        /// </summary>
        private void Unlock_Logon()
        {
            tcLogInButton.Enabled = true;
            tcLogInButton.Cursor = Cursors.Hand;
            toggleTextBoxes(true, true);
        }

        /// <summary>
        /// Only the enabled flag changes; the hand cursor set in Show_LogOff stays.
        /// </summary>
        private void Lock_LogOff()
        {
            tcLogOutButton.Enabled = false;
        }

        private void Unlock_LogOff()
        {
            tcLogOutButton.Enabled = true;
        }

        /// <summary>
        /// Show_FilterStatus has to run before Show_LogOn, which places the form below
        /// aalFilterStateLabel and would otherwise read a null label.
        /// </summary>
        private void SwitchToUnauthorizedView()
        {
            Hide_Policy();
            Hide_LogOff();

            Show_FilterStatus();
            Show_LogOn();
            Show_ChangeLicense();
            Show_ForgotPassword();
            Show_DNSSettings();
            Show_RefreshFilterState();
        }

        /// <summary>
        /// Show_FilterStatus likewise runs before Show_Policy, which also positions from
        /// aalFilterStateLabel. The sign-in form is only hidden, so signing out shows it again with
        /// the user name still typed in.
        /// </summary>
        private void SwitchToAuthorizedView(String sUsername)
        {
            Hide_LogOn();
            Hide_ForgotPassword();

            Show_FilterStatus();
            Show_LogOff();
            Show_Policy();
            Show_ChangeLicense();
            Show_DNSSettings();
            Show_RefreshFilterState();
        }

        private void Show_CenterBox()
        {
            Designer.CreateInsetBox(out tcCenterBox, "tcCenterBox",
                30,
                18, 0, 0);

            // Centers the box in the panel. For example, a 600 px wide panel with a 500 px wide
            // box gives X = 300 - 250 = 50.
            tcCenterBox.Location = new Point(this.Width / 2 - tcCenterBox.Width / 2,
                this.Height / 2 - tcCenterBox.Height / 2);
            // Disabled so the backdrop itself takes no clicks or focus.
            tcCenterBox.Enabled = false;
            this.Controls.Add(tcCenterBox);
        }

        private void Show_ChangeLicense()
        {
            uint iY = CHANGELICENSE_COORDINATES_Y;
            
            if (aalChangeLicense == null)
            {
                Designer.CreatePanelLink(
                    out aalChangeLicense,
                    MyResources.FONTNAME_PANELTEXT,
                    12f,
                    FontStyle.Regular,
                    "aalChangeLicense",
                    LocalizedRM.Strings[37],
                    340,
                    (Int32)iY);

                // The coordinates given to CreatePanelLink are replaced here by a Location that
                // pins the link to the bottom-right corner of the box, two margins in from the
                // right and bottom edges.
                aalChangeLicense.Location =
                    new Point(tcCenterBox.Location.X + tcCenterBox.Width -
                        (aalChangeLicense.Width + MyResources.MARGIN_SPACING_01 * 2),
                        tcCenterBox.Location.Y + tcCenterBox.Height -
                        (aalChangeLicense.Height + MyResources.MARGIN_SPACING_01 * 2));

                // The click goes through onChangeLicense, which marshals to the UI thread if
                // needed before switching panels.
                aalChangeLicense.Click += (object o, EventArgs e) =>
                {
                    onChangeLicense();
                };
                aalChangeLicense.ForeColor = MyResources.COLOR_LINKS_HIGHLIGHT;
                aalChangeLicense.BackColor = MyResources.COLOR_INSETCONTENTBACKGROUND;

                this.Controls.Add(aalChangeLicense);
            }
            else
                aalChangeLicense.Visible = true;
        }

        /// <summary>
        /// Reads the DNS servers on every call, so the refresh link updates them. Any exception
        /// from Util.GetDNSServers is swallowed and leaves both values empty, and only the first
        /// two entries are shown.
        /// </summary>
        private void Show_DNSSettings()
        {
            String sPrimaryDns = "";
            String sSecondaryDns = "";

            try
            {
                var oDnsServers = Util.GetDNSServers();
                if (oDnsServers.Length > 0)
                    sPrimaryDns = oDnsServers[0].ToString();
                if (oDnsServers.Length > 1)
                    sSecondaryDns = oDnsServers[1].ToString();
            }
            catch (Exception) { }

            if (aalPrimaryDnsField == null)
            {
                Designer.CreatePanelText(out aalPrimaryDnsField,
                    MyResources.FONTNAME_PANELTEXT,
                    11f,
                    FontStyle.Bold,
                    "aalPrimaryDnsField",
                    LocalizedRM.Strings[48], 0, 0);
                // The first row sits three caption heights plus one margin above the bottom of the
                // box. The second row is one margin lower, so the margin also serves as the line
                // spacing.
                aalPrimaryDnsField.Location =
                    new Point(tcCenterBox.Location.X + MyResources.MARGIN_SPACING_01 * 2,
                        tcCenterBox.Location.Y + tcCenterBox.Height -
                        (MyResources.MARGIN_SPACING_01 + aalPrimaryDnsField.Height * 3));
                
                Designer.CreatePanelText(out aalSecondaryDnsField,
                    MyResources.FONTNAME_PANELTEXT,
                    11f,
                    FontStyle.Bold,
                    "aalSecondaryDnsField",
                    LocalizedRM.Strings[51], 0, 0);
                aalSecondaryDnsField.Location =
                    new Point(aalPrimaryDnsField.Location.X,
                        aalPrimaryDnsField.Location.Y + MyResources.MARGIN_SPACING_01);

                Designer.CreatePanelText(out aalPrimaryDns,
                    MyResources.FONTNAME_PANELTEXT,
                    11f,
                    FontStyle.Bold,
                    "aalPrimaryDns",
                    sPrimaryDns, 0, 0);
                // Values sit 110 px to the right of their captions, and each caption's width below
                // is set to that same gap.
                aalPrimaryDns.Location =
                    new Point(aalPrimaryDnsField.Location.X + 110,
                        aalPrimaryDnsField.Location.Y);

                Designer.CreatePanelText(out aalSecondaryDns,
                    MyResources.FONTNAME_PANELTEXT,
                    11f,
                    FontStyle.Bold,
                    "aalSecondaryDns",
                    sSecondaryDns, 0, 0);
                aalSecondaryDns.Location =
                    new Point(aalSecondaryDnsField.Location.X + 110,
                        aalSecondaryDnsField.Location.Y);

                aalPrimaryDnsField.BackColor =
                aalSecondaryDnsField.BackColor =
                aalPrimaryDns.BackColor =
                aalSecondaryDns.BackColor = MyResources.COLOR_INSETCONTENTBACKGROUND;

                aalPrimaryDnsField.OverrideWidth = aalPrimaryDns.Location.X - aalPrimaryDnsField.Location.X;
                aalSecondaryDnsField.OverrideWidth = aalSecondaryDns.Location.X - aalSecondaryDnsField.Location.X;
                aalPrimaryDns.OverrideWidth = TEXTBOX_WIDTH;
                aalSecondaryDns.OverrideWidth = TEXTBOX_WIDTH;

                aalPrimaryDnsField.ForceAntiAliasing =
                aalSecondaryDnsField.ForceAntiAliasing =
                aalPrimaryDns.ForceAntiAliasing =
                aalSecondaryDns.ForceAntiAliasing = true;

                this.Controls.Add(aalPrimaryDnsField);
                this.Controls.Add(aalPrimaryDns);

                this.Controls.Add(aalSecondaryDnsField);
                this.Controls.Add(aalSecondaryDns);
            }
            else
            {
                // Later calls only change the two values; the captions keep their text.
                aalPrimaryDns.Text = sPrimaryDns;
                aalSecondaryDns.Text = sSecondaryDns;

                aalPrimaryDns.Refresh();
                aalSecondaryDns.Refresh();
            }
        }

        private void Show_LogOff()
        {
            if (tcLogOutButton == null)
            {
                Designer.CreateThreePieceImage(out tcLogOutButton, "tcLogOutButton",
                    LocalizedRM.Strings[80], MyResources.FONTNAME_PANELTEXT,
                    MyResources.FONTSIZEPIXELS_FUTURALIGHT_BUTTONS, FontStyle.Regular, MyResources.IMG_BTN_LEFTCAP, MyResources.IMG_BTN_RIGHTCAP,
                    MyResources.IMG_BTN_MIDDLE, 15, 0, 0);
                tcLogOutButton.ForeColor = Color.WhiteSmoke;
                // Uses the same location formula as the sign-in button, so both buttons occupy one
                // spot and each view shows only one of them.
                tcLogOutButton.Location = new System.Drawing.Point(tcCenterBox.Location.X +
                    MyResources.MARGIN_SPACING_01 * 2, tcCenterBox.Location.Y + tcCenterBox.Height -
                    ((Int32)(MyResources.MARGIN_SPACING_01 * 5.4) +
                    tcLogOutButton.Height));
                tcLogOutButton.PreventFlickering = true;
                tcLogOutButton.Cursor = System.Windows.Forms.Cursors.Hand;
                tcLogOutButton.Click += new EventHandler(onLogOff);
                this.Controls.Add(tcLogOutButton);
            }
            else
                tcLogOutButton.Visible = true;
            // Runs on every call, not only on creation, so a re-shown button ends up above any
            // controls added since.
            tcLogOutButton.BringToFront();
            tcLogOutButton.BackColor = MyResources.COLOR_INSETCONTENTBACKGROUND;
        }

        private void Show_ForgotPassword()
        {
            if (aalForgotPassword == null)
            {
                Designer.CreatePanelText(out aalForgotPassword,
                    MyResources.FONTNAME_PANELTEXT,
                    MyResources.FONTSIZEPIXELS_FUTURALIGHT_STANDARDTEXT,
                    FontStyle.Bold,
                    "aalForgotPassword",
                    LocalizedRM.Strings[43], 0, 0);
                aalForgotPassword.MouseMove +=
                    new MouseEventHandler(onForgotPassword_Hover);
                aalForgotPassword.MouseLeave +=
                    new EventHandler(onForgotPassword_Leave);
                aalForgotPassword.BackColor = MyResources.COLOR_INSETCONTENTBACKGROUND;
                aalForgotPassword.ForeColor = MyResources.COLOR_LINKS_HIGHLIGHT;
                // Positioned from the box's bottom-right corner: 6.6 margins plus its own width in
                // from the right edge, and 7.5 margins up from the bottom.
                aalForgotPassword.Location = new System.Drawing.Point(tcCenterBox.Location.X +
                    tcCenterBox.Width - ((Int32)(MyResources.MARGIN_SPACING_01 * 6.6) +
                    aalForgotPassword.Width), tcCenterBox.Location.Y + tcCenterBox.Height -
                    (Int32)(MyResources.MARGIN_SPACING_01 * 7.5));

                this.Controls.Add(aalForgotPassword);
            }
            else
                aalForgotPassword.Visible = true;
            aalForgotPassword.BringToFront();
        }

        private void Show_LogOn()
        {
            // Vertical step from the user name frame down to the password label: the frame image's
            // height plus 1.2 margins.
            Int32 LOGONSPACING = (Int32)(MyResources.MARGIN_SPACING_01 * 1.2) +
                MyResources.IMG_TEXTBOX_LEFTCAP.Height;

            // Starts 4.3 margins below the filter state caption, the same Y Show_Policy uses, so
            // the form and the policy block take the same place in their views.
            Int32 iY = aalFilterStateLabel.Location.Y +
                (Int32)(MyResources.MARGIN_SPACING_01 * 4.3);

            Int32 iX = tcCenterBox.Location.X + MyResources.MARGIN_SPACING_01 * 2;

            if (aalUsernameLabel == null)
            {
                Designer.CreatePanelText(out aalUsernameLabel,
                    MyResources.FONTNAME_PANELTITLE,
                    MyResources.FONTSIZEPIXELS_FUTURAEBC_FORMLABELS,
                    FontStyle.Regular, "aalUsernameLabel", LocalizedRM.Strings[39],
                    iX, iY);
                aalUsernameLabel.ForceAntiAliasing = true;
                aalUsernameLabel.OverrideWidth = 270;


                // Each label is followed by its frame 2 px lower. With a label 18 px high at Y
                // 100, the frame lands at 120 and the text box inside it at 124.
                iY += aalUsernameLabel.Height + LABEL_VERTICAL_SPACING;

                // The borderless text box sits 6 px right and 4 px down inside the frame image
                // tcUsername, which draws the visible border.
                Designer.CreateTextBox(ref tbUsername,
                    MyResources.FONTNAME_PANELTEXT, iX + 6, iY + 4,
                    "tbUsername", 270, TEXTBOX_HEIGHT, 1, 36);
                tbUsername.TextChanged += (object o, EventArgs e) =>
                {
                    _sUsername = tbUsername.Text;
                };
                tbUsername.Text = _sUsername;
                tbUsername.BorderStyle = System.Windows.Forms.BorderStyle.None;
                tbUsername.KeyPress += new KeyPressEventHandler(handleKeyPressOnTextBox);
                tbUsername.TabIndex = 0;

                Designer.CreateThreePieceImage(out tcUsername, "tcUsername", MyResources.IMG_TEXTBOX_LEFTCAP,
                    MyResources.IMG_TEXTBOX_RIGHTCAP, MyResources.IMG_TEXTBOX_MIDDLE, 34, 0, 0);
                // The frame image is disabled so it takes no focus or input of its own.
                tcUsername.Enabled = false;
                tcUsername.Location = new System.Drawing.Point(iX, iY);

                iY += LOGONSPACING;

                Designer.CreatePanelText(out aalPasswordLabel,
                    MyResources.FONTNAME_PANELTITLE,
                    MyResources.FONTSIZEPIXELS_FUTURAEBC_FORMLABELS,
                    FontStyle.Regular, "aalPasswordLabel", LocalizedRM.Strings[38],
                    iX, iY);
                aalPasswordLabel.ForceAntiAliasing = true;
                aalPasswordLabel.OverrideWidth = 270;
                iY += aalPasswordLabel.Height + LABEL_VERTICAL_SPACING;


                Designer.CreateTextBox(ref tbPassword,
                    MyResources.FONTNAME_PANELTEXT, iX + 6, iY + 4,
                    "tbPassword", 270, TEXTBOX_HEIGHT, 1, 36);
                tbPassword.BorderStyle = System.Windows.Forms.BorderStyle.None;
                tbPassword.KeyPress += new KeyPressEventHandler(handleKeyPressOnTextBox);
                tbPassword.TabIndex = 1;

                Designer.CreateThreePieceImage(out tcPassword, "tcPassword",
                    MyResources.IMG_TEXTBOX_LEFTCAP,
                    MyResources.IMG_TEXTBOX_RIGHTCAP, MyResources.IMG_TEXTBOX_MIDDLE, 34, 0, 0);

                tcPassword.Enabled = false;
                tcPassword.Location = new System.Drawing.Point(iX, iY);
                tbPassword.PasswordChar = '*';

                Designer.CreateThreePieceImage(out tcLogInButton, "tcLogInButton",
                    LocalizedRM.Strings[79], MyResources.FONTNAME_PANELTEXT,
                    MyResources.FONTSIZEPIXELS_FUTURALIGHT_BUTTONS,
                    FontStyle.Regular, MyResources.IMG_BTN_LEFTCAP,
                    MyResources.IMG_BTN_RIGHTCAP, MyResources.IMG_BTN_MIDDLE, 15, 0, 0);
                tcLogInButton.ForeColor = Color.WhiteSmoke;

                // Anchored near the bottom-left of the box, 5.4 margins plus its own height above
                // the bottom edge.
                tcLogInButton.Location =
                    new System.Drawing.Point(tcCenterBox.Location.X +
                        MyResources.MARGIN_SPACING_01 * 2,
                        tcCenterBox.Location.Y + tcCenterBox.Height -
                        ((Int32)(MyResources.MARGIN_SPACING_01 * 5.4) + tcLogInButton.Height));
                tcLogInButton.PreventFlickering = true;
                tcLogInButton.Cursor = System.Windows.Forms.Cursors.Hand;
                tcLogInButton.Click += (object o, EventArgs e) =>
                {
                    triggerLogOn();
                };

                aalUsernameLabel.BackColor = aalPasswordLabel.BackColor =
                tcLogInButton.BackColor = MyResources.COLOR_INSETCONTENTBACKGROUND;

                this.Controls.Add(aalUsernameLabel);
                this.Controls.Add(tcUsername);
                this.Controls.Add(tbUsername);

                this.Controls.Add(aalPasswordLabel);
                this.Controls.Add(tcPassword);
                this.Controls.Add(tbPassword);

                this.Controls.Add(tcLogInButton);
            }
            else
            {
                aalUsernameLabel.Visible = true;
                aalPasswordLabel.Visible = true;

                tbUsername.Visible = true;
                tbPassword.Visible = true;

                tcUsername.Visible = true;
                tcPassword.Visible = true;

                tcLogInButton.Visible = true;
            }

            // Z order matters here. The frames are raised first and the text boxes after them, so
            // each box draws over its frame, and the button is raised last.
            tcUsername.BringToFront();
            tcPassword.BringToFront();

            aalUsernameLabel.BringToFront();
            aalPasswordLabel.BringToFront();
            
            tbUsername.BringToFront();
            tbPassword.BringToFront();

            tcLogInButton.BringToFront();
        }

        /// <summary>
        /// A null image means work is under way: any inline message is hidden, a previous wait
        /// dialog is closed, and if there is text a new wait dialog is started. A non-null image
        /// means a final result: the image and text are shown under the inset box and any wait
        /// dialog is closed.
        /// </summary>
        private void Show_Progress(Image imgResult, String sProgress)
        {
            String sCaption = LocalizedRM.Strings[67];

            {
                if (imgResult == null)
                {

                    Hide_ProgressCircle();
                    if (aalProgress != null)
                    {

                        aalProgress.Visible = false;
                        tcProgress.Visible = false;
                    }

                    if (!String.IsNullOrEmpty(sProgress))
                    {
                        DelegateSS pss = new DelegateSS(thread_ShowProgress);
                        // BeginInvoke runs thread_ShowProgress on a thread-pool thread, so this
                        // method returns without waiting for the dialog. The IAsyncResult is kept
                        // for Hide_ProgressCircle.
                        arProgress = pss.BeginInvoke(sProgress, sCaption, null, null);
                    }
                }
                else
                {
                    if (aalProgress == null)
                    {

                        Designer.CreateImage(out tcProgress,
                            "tcProgress", imgResult, 0, 0);

                        Designer.CreatePanelText(out aalProgress,
                            MyResources.FONTNAME_PANELTEXT,
                            MyResources.FONTSIZEPIXELS_FUTURALIGHT_STANDARDTEXT, FontStyle.Regular, "aalProgress",
                            sProgress, 0, 0);

                        // The result row sits a quarter margin below the box, 15 px in from its
                        // left edge, and the text starts one alert-icon width to the right of the
                        // image.
                        tcProgress.Location =
                            new Point(tcCenterBox.Location.X + 15,
                                tcCenterBox.Location.Y + tcCenterBox.Height +
                                MyResources.MARGIN_SPACING_01 / 4);

                        Hide_ProgressCircle();

                        aalProgress.Location = new Point(tcProgress.Location.X +
                            MyResources.IMG_SMALL_ALERT.Width, tcProgress.Location.Y +
                                MyResources.IMG_SMALL_ALERT.Height / 2 - aalProgress.Height / 3);

                        aalProgress.OverrideWidth = tcCenterBox.Width - MyResources.IMG_SMALL_ALERT.Width;

                        this.Controls.Add(aalProgress);
                        this.Controls.Add(tcProgress);
                    }
                    else
                    {
                        // Later results swap the text and image in place and then close any open
                        // wait dialog.
                        aalProgress.Text = sProgress;
                        aalProgress.Visible = true;
                        aalProgress.Refresh();

                        tcProgress.Image = imgResult;
                        tcProgress.Visible = true;

                        Hide_ProgressCircle();
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the thread-pool thread started by Show_Progress. The Waitress is created on the
        /// first such call and reused afterwards.
        /// </summary>
        private void Show_ProgressCircle(String sProgress, String sCaption)
        {
            if (wProgress == null)
            {
                wProgress = new Waitress();
                wProgress.StartPosition = FormStartPosition.CenterParent;
            }

            wProgress.ShowProgress(sProgress, sCaption);
        }

        /// <summary>
        /// Shows the string GetAuthentication returns in the success color, or clears it when there
        /// is no session. A host failure is swallowed and leaves the previous text.
        /// </summary>
        private void Show_Policy()
        {
            Int32 iY = aalFilterStateLabel.Location.Y +
                (Int32)(MyResources.MARGIN_SPACING_01 * 4.3);

            if (aalPolicyLabel == null)
            {

                Designer.CreatePanelText(out aalPolicyLabel,
                    MyResources.FONTNAME_PANELTITLE,
                    MyResources.FONTSIZEPIXELS_FUTURAEBC_FORMLABELS,
                    FontStyle.Regular, "aalPolicyLabel", LocalizedRM.Strings[46],
                    tcCenterBox.Location.X + MyResources.MARGIN_SPACING_01 * 2,
                    iY);
                // The value goes half a margin below the caption, the same spacing
                // Show_FilterStatus uses.
                iY += aalPolicyLabel.Height + MyResources.MARGIN_SPACING_01 / 2;

                Designer.CreatePanelText(out aalPolicyValue,
                    MyResources.FONTNAME_PANELTEXT,
                    MyResources.FONTSIZEPIXELS_FUTURALIGHT_STANDARDTEXT,
                    FontStyle.Bold, "aalPolicyValue",
                    "", tcCenterBox.Location.X + MyResources.MARGIN_SPACING_01 * 2, iY);
                aalPolicyLabel.BackColor = aalPolicyValue.BackColor = MyResources.COLOR_INSETCONTENTBACKGROUND;

                this.Controls.Add(aalPolicyLabel);
                this.Controls.Add(aalPolicyValue);
            }
            else
            {
                aalPolicyLabel.Visible = true;
                aalPolicyValue.Visible = true;
            }
            aalPolicyLabel.BringToFront();
            aalPolicyValue.BringToFront();

            try
            {
                String sPolicy;
                if (AgentMonitor.Instance.GetAuthentication(out sPolicy))
                {
                    aalPolicyValue.Text = sPolicy;
                    aalPolicyValue.ForeColor = MyResources.COLOR_SUCCESS_GOODTEXT;
                }
                else
                    aalPolicyValue.Text = "";
            }
            catch (HostNotRunningException) { }
        }

        private void Show_RefreshFilterState()
        {
            if (aalRefreshFilterState == null)
            {
                // The link sits at the top-right of the box, two margins in from both the top and
                // right edges.
                Designer.CreatePanelLink(out aalRefreshFilterState,
                    MyResources.FONTNAME_PANELTEXT,
                    MyResources.FONTSIZEPIXELS_FUTURAEBC_FORMLABELS,
                    FontStyle.Regular, "aalRefreshFilterState",
                    LocalizedRM.Strings[50], 0, 0);

                // Clicking starts a new filter-state query on its own thread and re-reads the DNS
                // servers.
                aalRefreshFilterState.Click += (object o, EventArgs e) =>
                {
                    Show_FilterStatus();
                    Show_DNSSettings();
                };
                aalRefreshFilterState.Location = new Point(tcCenterBox.Location.X +
                    tcCenterBox.Width - (MyResources.MARGIN_SPACING_01 * 2 + aalRefreshFilterState.Width),
                    tcCenterBox.Location.Y + MyResources.MARGIN_SPACING_01 * 2);
                aalRefreshFilterState.ForeColor = MyResources.COLOR_LINKS_HIGHLIGHT;
                aalRefreshFilterState.BackColor = MyResources.COLOR_INSETCONTENTBACKGROUND;

                this.Controls.Add(aalRefreshFilterState);
            }
            else
                aalRefreshFilterState.Visible = true;
        }

        /// <summary>
        /// The overlays copy the bounds of the frame images, so tcUsername and tcPassword must
        /// already exist. They are built once, then re-shown and raised above the boxes on each
        /// call.
        /// </summary>
        private void Show_FadeOnTextBoxes()
        {
            if (tcUsernameFade == null)
            {
                tcUsernameFade = new WelsaRex.TransparentControl();
                tcUsernameFade.Location = new Point(tcUsername.Location.X, tcUsername.Location.Y);
                tcUsernameFade.Size = new Size(tcUsername.Width, tcUsername.Height);
                tcUsernameFade.Opacity = 100;

                tcPasswordFade = new WelsaRex.TransparentControl();
                tcPasswordFade.Location = new Point(tcPassword.Location.X, tcPassword.Location.Y);
                tcPasswordFade.Size = new Size(tcPassword.Width, tcPassword.Height);
                tcPasswordFade.Opacity = 100;

                this.Controls.Add(tcUsernameFade);
                this.Controls.Add(tcPasswordFade);
            }

            tcUsernameFade.BackColor = MyResources.COLOR_CONTENTBACKGROUND;
            tcUsernameFade.PreventFlickering = false;
            tcUsernameFade.Visible = true;
            tcUsernameFade.BringToFront();

            tcPasswordFade.BackColor = MyResources.COLOR_CONTENTBACKGROUND;
            tcPasswordFade.PreventFlickering = false;
            tcPasswordFade.Visible = true;
            tcPasswordFade.BringToFront();
        }

        /// <summary>
        /// Every call starts a new thread that asks the agent whether the filter is on. The first
        /// call also builds the caption, the value and the spinner from the static status fields.
        /// </summary>
        private void Show_FilterStatus()
        {
            Int32 iY = tcCenterBox.Location.Y + MyResources.MARGIN_SPACING_01 * 2;

            if (aalFilterStateLabel == null)
            {

                Designer.CreatePanelText(out aalFilterStateLabel,
                    MyResources.FONTNAME_PANELTITLE,
                    MyResources.FONTSIZEPIXELS_FUTURAEBC_FORMLABELS,
                    FontStyle.Regular, "aalFilterStateLabel", LocalizedRM.Strings[41],
                    tcCenterBox.Location.X + MyResources.MARGIN_SPACING_01 * 2,
                    iY);
                iY += aalFilterStateLabel.Height + MyResources.MARGIN_SPACING_01 / 2;

                Designer.CreatePanelText(out aalFilterStateValue,
                    MyResources.FONTNAME_PANELTEXT,
                    MyResources.FONTSIZEPIXELS_FUTURALIGHT_STANDARDTEXT,
                    FontStyle.Bold, "aalFilterStateValue",
                    _sUfStatus, tcCenterBox.Location.X + MyResources.MARGIN_SPACING_01 * 2, iY);
                aalFilterStateValue.ForeColor = _cUfStatus;
                aalFilterStateValue.BackColor = aalFilterStateLabel.BackColor = MyResources.COLOR_INSETCONTENTBACKGROUND;

                Show_UfProgressCircle();
                // The two half-height terms cancel, so the spinner's Y is the value's Y minus 2; a
                // value at Y 60 puts the spinner at 58.
                piUfStatusInProgress.Location =
                    new Point(aalFilterStateValue.Location.X,
                        aalFilterStateValue.Location.Y +
                        aalFilterStateValue.Height / 2 - aalFilterStateValue.Height / 2 - 2);

                // While the status is Checking, the value text is shifted 15 px right to make room
                // for the spinner. updateFilterState moves it back by the same 15 px only when
                // leaving Checking, which keeps the two in step. A status already known from an
                // earlier instance gets neither the spinner nor the shift.
                if (_stUfStatus != ESP.Status.Checking)
                    Hide_UfProgressCircle();
                else
                {
                    aalFilterStateValue.Location =
                        new Point(aalFilterStateValue.Location.X + 15, aalFilterStateValue.Location.Y);
                }
                this.Controls.Add(aalFilterStateLabel);
                this.Controls.Add(aalFilterStateValue);
            }
            else
            {
                // Re-showing does not restart the spinner; the status text is updated by the
                // thread started below.
                aalFilterStateLabel.Visible = true;
                aalFilterStateValue.Visible = true;
            }

            Thread oFilterStateThread = new Thread(thread_IsFilterOn);
            oFilterStateThread.Start();
        }

        private void Show_UfProgressCircle()
        {
            // Created once; later calls only restart and re-show it.
            if (piUfStatusInProgress == null)
            {
                Designer.CreateProgressCircle(out piUfStatusInProgress,
                    "piUfStatusInProgress", MyResources.PROGRESSCIRCLE_SIZE_SMALL, 0, 0);
                piUfStatusInProgress.CircleColor = MyResources.COLOR_LINKS_HIGHLIGHT;
                this.Controls.Add(piUfStatusInProgress);
            }
            piUfStatusInProgress.Start();
            piUfStatusInProgress.Visible = true;
        }

        /// <summary>
        /// Worker-thread body. It queries the agent, then waits for the value label's handle so
        /// updateFilterState can Invoke through it. A host failure is swallowed, leaving the old
        /// text and, on a first check, a running spinner.
        /// </summary>
        private void thread_IsFilterOn()
        {
            try
            {
                String filterOffReason;
                bool enabled = AgentMonitor.Instance.IsFilterOn(out filterOffReason);
                if (Util.WaitForHandle(aalFilterStateValue, -1))
                    updateFilterState(filterOffReason, enabled);
            }
            catch (HostNotRunningException) { }
        }

        private void thread_ShowProgress(String sProgress, String sCaption)
        {
            Show_ProgressCircle(sProgress, sCaption);
        }

        /// <summary>
        /// When called from the worker thread, it re-enters itself on the UI thread through Invoke
        /// with the same two arguments. On the UI thread it stops the spinner, undoes the Checking
        /// shift, and stores the result in the static fields before writing it to the label, so a
        /// later instance starts from it.
        /// </summary>
        private void updateFilterState(String sFilterOffReason, bool bEnabled)
        {
            if (Util.IsInvokeReadyAndNeeded(aalFilterStateValue))
            {
                DelegateSB sbInvoker = new DelegateSB(updateFilterState);
                object[] args = {sFilterOffReason, bEnabled};
                aalFilterStateValue.Invoke(sbInvoker, args);
            }
            else
            {
                Hide_UfProgressCircle();
                if (_stUfStatus == ESP.Status.Checking)
                {
                    aalFilterStateValue.Location =
                        new Point(aalFilterStateValue.Location.X - 15,
                            aalFilterStateValue.Location.Y);
                }

                // A filter that is on yields Strings[40] in the success color and clears
                // _imgWarning. A filter that is off yields Strings[42] in the error color.
                if (bEnabled)
                {
                    _stUfStatus = ESP.Status.Healthy;
                    _sUfStatus = LocalizedRM.Strings[40];
                    _cUfStatus = MyResources.COLOR_SUCCESS_GOODTEXT;
                    _imgWarning = null;
                }
                else
                {
                    _stUfStatus = ESP.Status.Unhealthy;
                    _sUfStatus = LocalizedRM.Strings[42];
                    _cUfStatus = MyResources.COLOR_ERRORTEXT;
                }

                aalFilterStateValue.Text = _sUfStatus;
                aalFilterStateValue.ForeColor = _cUfStatus;
            }
        }

        private void Hide_FadeOnTextBoxes()
        {
            // Both overlays are created together, so checking one covers both.
            if (tcUsernameFade != null)
            {
                tcUsernameFade.Visible = false;
                tcPasswordFade.Visible = false;
            }
        }

        private void Hide_LogOn()
        {
            // Show_LogOn creates all form controls together, so checking the user name label
            // covers every one of them.
            if (aalUsernameLabel != null)
            {
                aalUsernameLabel.Visible = false;
                aalPasswordLabel.Visible = false;

                tbUsername.Visible = false;
                tbPassword.Visible = false;

                tcUsername.Visible = false;
                tcPassword.Visible = false;

                tcLogInButton.Visible = false;
            }
        }

        private void Hide_Policy()
        {
            if (aalPolicyLabel != null)
                aalPolicyLabel.Visible = aalPolicyValue.Visible = false;
        }

        private void Hide_LogOff()
        {
            if (tcLogOutButton != null)
                tcLogOutButton.Visible = false;
        }

        /// <summary>
        /// Marshals to the UI thread before switching to the "Uf_License" panel.
        /// </summary>
        private void onChangeLicense()
        {
            if (Util.IsInvokeReadyAndNeeded(this))
            {
                DelegateGeneric dInvoker = new DelegateGeneric(onChangeLicense);
                this.Invoke(dInvoker);
            }
            else
                ChangePanel("Uf_License");
        }

        /// <summary>
        /// Reached from the button and from Enter in either box. An empty user name or password
        /// shows Strings[47] with the error icon and unlocks again at once, which also clears the
        /// password. Otherwise Strings[75] is passed with no image, so Show_Progress opens the wait
        /// dialog, and sign-in continues on a new thread with the form locked.
        /// </summary>
        private void triggerLogOn()
        {
            if (Util.IsInvokeReadyAndNeeded(tcLogInButton))
            {
                DelegateGeneric dgInvoker = new DelegateGeneric(triggerLogOn);
                tcLogInButton.Invoke(dgInvoker);
            }
            else
            {
                String sProgress = LocalizedRM.Strings[75];
                Image imgResult = null;
                Boolean bValidationFailed = false;

                if (String.IsNullOrEmpty(tbUsername.Text) || String.IsNullOrEmpty(tbPassword.Text))
                {
                    sProgress = LocalizedRM.Strings[47];
                    imgResult = MyResources.IMG_SMALL_ERROR;
                    bValidationFailed = true;
                }

                // Locking before Show_Progress keeps the form disabled from before the wait dialog
                // starts.
                Lock_LogOn();

                Show_Progress(imgResult, sProgress);
                if (bValidationFailed)
                    Unlock_Logon();
                else
                {
                    Thread t = new Thread(thread_LogOn);
                    t.Start();
                }
            }
        }

        /// <summary>
        /// Runs on a worker thread. A zero return code means success. On a host failure, it
        /// closes the wait dialog, switches to the error panel and skips handleLogOn, so the
        /// inputs stay locked.
        /// </summary>
        private void thread_LogOn()
        {
            String sResult = "";
            String sFailedReason = "";

            long lReturnCode;

            try
            {
                // sResult and sFailedReason are only used to build the error message in
                // handleLogOn.
                lReturnCode = AgentMonitor.Instance.UserAuthenticate(
                    tbUsername.Text, tbPassword.Text, "",
                    out sResult, out sFailedReason);
            }
            catch (HostNotRunningException)
            {
                // handleLogOn, which would otherwise close the wait dialog, is skipped on this
                // path, so the dialog is closed here.
                Hide_ProgressCircle();
                ChangePanel("Err_ServiceNotResponding");
                return;
            }

            // Waits for the button's handle before handleLogOn tries to Invoke through it. A panel
            // disposed meanwhile gets no result, but its wait dialog is closed.
            if (Util.WaitForHandle(tcLogInButton, -1))
                handleLogOn(lReturnCode, sResult, sFailedReason);
            else
                Hide_ProgressCircle();
        }

        /// <summary>
        /// Marshals to the UI thread through the sign-in button. The form is unlocked first either
        /// way, and any exception in these steps is swallowed.
        /// </summary>
        private void handleLogOn(long lReturnCode, string sResult, string sFailedReason)
        {
            if (Util.IsInvokeReadyAndNeeded(tcLogInButton))
            {
                DelegateLSS lsInvoker = new DelegateLSS(handleLogOn);
                object[] args = {lReturnCode, sResult, sFailedReason};
                tcLogInButton.Invoke(lsInvoker, args);
            }
            else
            {
                try
                {
                    Unlock_Logon();
                    if (lReturnCode != 0)
                    {
                        // A nonzero code shows the translated failure under the box, which also
                        // closes the wait dialog.
                        Show_Progress(MyResources.IMG_SMALL_ERROR, translateHttpCodeToAuthenticationErrorMessage(sResult, sFailedReason));
                    }
                    else
                    {
                        // Zero clears the message and the dialog before switching to the
                        // authorized view.
                        Hide_Progress();
                        SwitchToAuthorizedView(tbUsername.Text);
                    }
                }
                catch (Exception) { }
            }
        }

        private void onLogOff(object sender, EventArgs e)
        {
            triggerLogOff();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        /// <summary>
        /// Disables the sign-out button first, so repeated clicks start no further requests while
        /// one is running.
        /// </summary>
        private void triggerLogOff()
        {
            if (Util.IsInvokeReadyAndNeeded(tcLogOutButton))
            {
                DelegateGeneric dInvoker = new DelegateGeneric(triggerLogOff);
                tcLogOutButton.Invoke(dInvoker);
            }
            else
            {
                Lock_LogOff();

                Thread t = new Thread(thread_LogOff);
                t.Start();
            }
        }

        private void thread_LogOff()
        {
            // The catch path returns, so the value passed on is always what UnauthorizeUser
            // returned.
            long lReturnCode = AgentMonitor.UF_G_FAIL;
            try
            {
                lReturnCode = AgentMonitor.Instance.UnauthorizeUser();
            }
            catch (HostNotRunningException)
            {
                // No handler runs on this path, so the sign-out button stays disabled.
                ChangePanel("Err_ServiceNotResponding");
                return;
            }
            // Waits for the filter caption's handle, the control handleLogOff invokes through. The
            // long code is narrowed to int here.
            if (Util.WaitForHandle(aalFilterStateLabel, -1))
                handleLogOff((int)lReturnCode);
        }

        /// <summary>
        /// Zero switches back to the sign-in view. Any other code keeps the authorized view with
        /// the button re-enabled and no message shown.
        /// </summary>
        private void handleLogOff(int iReturnCode)
        {
            if (Util.IsInvokeReadyAndNeeded(aalFilterStateLabel))
            {
                DelegateInt iInvoker = new DelegateInt(handleLogOff);
                object[] args = { iReturnCode };
                aalFilterStateLabel.Invoke(iInvoker, args);
            }
            else
            {
                Unlock_LogOff();

                if (iReturnCode == 0)
                    SwitchToUnauthorizedView();
            }
        }

        /// <summary>
        /// The fade overlays follow the user name flag only and cover both boxes; every call in
        /// this class passes the same value for both flags.
        /// </summary>
        private void toggleTextBoxes(Boolean bEnableUsernameBox, Boolean bEnablePasswordBox)
        {
            if (bEnableUsernameBox)
            {
                tbUsername.Enabled = true;
                tbUsername.BackColor = Color.White;
                Hide_FadeOnTextBoxes();
            }
            else
            {
                tbUsername.BackColor = Configuration.COLOR_GRAYHIGHLIGHT;
                tbUsername.Enabled = false;
                Show_FadeOnTextBoxes();
            }

            if (bEnablePasswordBox)
            {
                tbPassword.Enabled = true;
                // Enabling the password box also empties it, which is why each unlock clears the
                // password.
                tbPassword.Text = "";
                tbPassword.BackColor = Color.White;
            }
            else
            {
                tbPassword.BackColor = Configuration.COLOR_GRAYHIGHLIGHT;
                tbPassword.Enabled = false;
            }
        }
        #endregion
    }
}
