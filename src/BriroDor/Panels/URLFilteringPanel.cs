/*
 * Collects a username, password and license key, sends them to the agent monitor on a worker
 * thread, and reports the outcome under a centered inset box. CreatePanel builds the box first,
 * because the fields, the forgot-password link and the result line are all placed relative to it.
 * An activation attempt disables the button and text boxes, starts the wait indicator through an
 * asynchronous delegate, then runs the authentication call on its own thread. The result is
 * marshalled back to the UI thread, which restores the inputs and either switches panels or shows
 * an icon and message. The typed username and license key sit in static fields, so a newly built
 * panel gets them back, while the password is not kept.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;

using WelsaRex;

namespace BriroDor.Panels
{
    class URLFilteringPanel : UrlFilteringCommon
    {
        #region "Variables / Properties"

        private const int MARGIN_OFFSET = 24;

        /// <summary>
        /// Static, so every instance of this panel shares it: each edit in the license box writes
        /// here, and a newly built panel starts with the last value typed.
        /// </summary>
        private static string _sLicense = "";
        private static string _sUsername = "";

        private TransparentControl tcActivateLicense;
        private TransparentControl tcCenterBox;
        private AntiAliasedLabel aalProgress;
        private TransparentControl tcProgress;

        private AntiAliasedLabel aalLicenseKeyLabel;
        private AntiAliasedLabel aalUsernameLabel;
        private AntiAliasedLabel aalPasswordLabel;
        private AntiAliasedLabel aalPanelTitle;
        private AntiAliasedLabel aalPanelDescription;

        private TextBox tbInputUsername;
        private TextBox tbInputPassword;
        private TextBox tbInputLicense;

        private TransparentControl tcLicense;
        private TransparentControl tcUsername;
        private TransparentControl tcPassword;

        private TransparentControl tcUsernameFade;
        private TransparentControl tcPasswordFade;
        private TransparentControl tcLicenseFade;

        /// <summary>
        /// Created on first use by Show_ProgressCircle, which runs on a thread-pool thread, and
        /// reused afterwards; Hide_ProgressCircle calls CloseProgress on it from other threads.
        /// </summary>
        private Waitress wProgress;
        /// <summary>
        /// Result of the latest asynchronous show call, which Hide_ProgressCircle waits on. It is
        /// never set back to null, so once that call has finished, later waits end at their first
        /// check.
        /// </summary>
        private IAsyncResult arProgress = null;
        #endregion

        /// <summary>
        /// The order of the calls below matters: the field and link builders read tcCenterBox's
        /// location and size, so the box must exist before them.
        /// </summary>
        protected override void CreatePanel()
        {
            Designer.CreatePanelText(
                out aalPanelTitle,
                MyResources.FONTNAME_PANELTITLE,
                MyResources.FONTSIZEPIXELS_FUTURAEBC_TITLES,
                FontStyle.Regular, "aalPanelTitle", LocalizedRM.Strings[19], 0, MyResources.MARGIN_SPACING_01);

            aalPanelTitle.ForeColor = MyResources.COLOR_TEXT;
            Controls.Add(aalPanelTitle);

            Designer.CreatePanelText(
                out aalPanelDescription,
                MyResources.FONTNAME_PANELTEXT,
                MyResources.FONTSIZEPIXELS_FUTURALIGHT_STANDARDTEXT,
                FontStyle.Regular, "aalPanelDescription", LocalizedRM.Strings[18], 1,
                aalPanelTitle.Location.Y + aalPanelTitle.Height + MyResources.MARGIN_SPACING_01);

            aalPanelDescription.OverrideWidth = (int)(this.Width * 0.66);
            aalPanelDescription.ForeColor = MyResources.COLOR_TEXT;

            Controls.Add(aalPanelDescription);

            // Create Blanket Section
            Show_CenterBox();
            // Create License Activation Section            
            Show_LicenseFields();
            // Create Register Section
            Show_ForgotPassword();

            // The inset box goes to the back so the fields, link and labels added around it draw
            // over it.
            tcCenterBox.SendToBack();

            foreach (Control c in Controls)
            {
                // An exact type comparison, so only plain AntiAliasedLabel controls are raised and
                // subclasses keep their place.
                if (c.GetType() == typeof(AntiAliasedLabel))
                    c.BringToFront();
            }
        }

        #region "Events"
        /// <summary>
        /// Shared entry point for the button click and for Enter in any text box, so both paths run
        /// the same checks.
        /// </summary>
        private void handleActivateLicense()
        {
            // When called off the UI thread, the method replays itself through the button's Invoke
            // and returns, so the rest always runs on the UI thread.
            if (Util.IsInvokeReadyAndNeeded(tcActivateLicense))
            {
                DelegateGeneric d = new DelegateGeneric(handleActivateLicense);
                tcActivateLicense.Invoke(d);
                return;
            }
            // Example: license and username filled, password empty gives the error icon with
            // message 21; no thread starts and the button stays enabled.
            if (String.IsNullOrEmpty(tbInputLicense.Text) ||
                String.IsNullOrEmpty(tbInputUsername.Text) ||
                String.IsNullOrEmpty(tbInputPassword.Text))
            {
                Show_Progress(MyResources.IMG_SMALL_ERROR, LocalizedRM.Strings[21]);
                return;
            }

            // Disabling the button keeps a second attempt from starting while the worker runs;
            // handleNewLicenseState enables it again.
            tcActivateLicense.Enabled = false;
            tcActivateLicense.Cursor = Cursors.Arrow;

            // A null image sends Show_Progress down its wait-indicator branch, which also hides
            // any earlier result line.
            Show_Progress(null, LocalizedRM.Strings[49]);

            // The worker reads the three boxes' Text, so they are disabled to keep the values
            // fixed during the call; false for the license box also lays the fade covers over all
            // three fields.
            toggleTextBoxes(false, false, false);

            // A new Thread is a foreground thread by default, so the process stays alive until the
            // authentication call returns.
            Thread thr = new Thread(thread_ActivateLicense);
            thr.Start();
        }
        private void handleKeyPressOnTextBox(object sender, KeyPressEventArgs ea)
        {
            // '\r' is the character KeyPress delivers for Enter, so Enter in any of the three
            // boxes starts an attempt.
            if (ea.KeyChar == '\r')
            {
                handleActivateLicense();
            }
        }
        #endregion

        #region "Functions"
        private void Hide_FadeOnTextBoxes()
        {
            // The three covers are created together, so a non-null username cover means all exist.
            // Before the first attempt this does nothing, as when Show_LicenseFields first enables
            // the boxes.
            if (tcUsernameFade != null)
            {
                tcUsernameFade.Visible = false;
                tcPasswordFade.Visible = false;
                tcLicenseFade.Visible = false;
            }
        }
        /// <summary>
        /// A quick answer can come before the wait indicator is up, so it is closed until the call
        /// that shows it returns.
        /// </summary>
        private void Hide_ProgressCircle()
        {
            // Every 100 ms that the show call has not finished, CloseProgress is called again; the
            // loop ends once arProgress's handle signals. With no indicator ever started,
            // arProgress is null and this returns at once.
            while (arProgress != null && !arProgress.AsyncWaitHandle.WaitOne(100))
            {
                if (wProgress != null)
                    wProgress.CloseProgress();
            }
        }
        private void thread_ActivateLicense()
        {
            string sResult = "";
            string sFailedReason = "";

            long iReturnCode;
            
            try
            {
                // Reads the boxes' text from this worker thread. A return code of 0 is treated as
                // success by handleNewLicenseState; any other value is turned into a message from
                // sResult and sFailedReason.
                iReturnCode = AgentMonitor.Instance.UserAuthenticate(tbInputUsername.Text, tbInputPassword.Text, tbInputLicense.Text, out sResult, out sFailedReason);
            }
            catch(HostNotRunningException)
            {
                // If the service is not running, the wait indicator is closed and the error page
                // takes the place of this panel; handleNewLicenseState never runs for this attempt.
                Hide_ProgressCircle();
                ChangePanel("Err_ServiceNotResponding");
                return;
            }
            // The result is marshalled through the button's Invoke, so its handle must exist
            // first. A panel disposed meanwhile gets no result, but its wait indicator is closed.
            if (Util.WaitForHandle(tcActivateLicense, -1))
                handleNewLicenseState(iReturnCode, sResult, sFailedReason);
            else
                Hide_ProgressCircle();
        }
        /// <summary>
        /// Runs on the UI thread: when called from the worker it packs its three arguments and
        /// replays itself through the button's Invoke.
        /// </summary>
        private void handleNewLicenseState(long iReturnCode, string sResult, string sFailedReason)
        {
            if (Util.IsInvokeReadyAndNeeded(tcActivateLicense))
            {
                DelegateLSS d = new DelegateLSS(handleNewLicenseState);
                object[] oParams = { iReturnCode, sResult, sFailedReason };
                tcActivateLicense.Invoke(d, oParams);
                return;
            }
            string sMessage = "";
            Image imgMessage = null;
            long iLicenseStatus = 2;          // License considered invalid until we hear otherwise.

            // Enabling the license box removes the fade covers, and enabling the password box
            // clears it, so each new attempt needs the password typed again.
            toggleTextBoxes(true, true, true);

            tcActivateLicense.Enabled = true;
            tcActivateLicense.Cursor = Cursors.Hand;
            if (iReturnCode == 0)
            {
                try
                {
                    // A false return or a HostNotRunningException both leave the status at 2.
                    if(AgentMonitor.Instance.GetLicenseState(out iLicenseStatus) == false)
                    {
                        iLicenseStatus = 2; // if we fail, we're disabled by default
                    }
                }
                catch (HostNotRunningException) // if we have no data, then we're disabled.
                {
           
                }
                // A valid status switches to the "Uf_Activated" panel, and Show_Progress below
                // still runs on this panel. A status matching neither branch leaves the message
                // empty and the image null, so Show_Progress only hides the indicator and any old
                // result line.
                if (iLicenseStatus == (long)BrowserControl.E_LICENSE_STATUS.LICENSE_STATUS_VALID)
                {
                    sMessage = LocalizedRM.Strings[36];
                    imgMessage = MyResources.IMG_SMALL_CHECK;

                    ChangePanel("Uf_Activated");
                }
                else if (iLicenseStatus == (long)BrowserControl.E_LICENSE_STATUS.LICENSE_STATUS_INVALID)
                {
                    sMessage = LocalizedRM.Strings[33];
                    imgMessage = MyResources.IMG_SMALL_ERROR;
                }
            }
            else
            {
                // Only non-zero return codes reach here; the license state is not queried for
                // them.
                sMessage = translateHttpCodeToAuthenticationErrorMessage(sResult, sFailedReason);
                imgMessage = MyResources.IMG_SMALL_ERROR;
            }
            // Shows the result icon and message; as with any non-null image, Show_Progress closes
            // the wait indicator.
            Show_Progress(imgMessage, sMessage);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Painting can cover the text boxes, so they are raised again after each paint, unless
            // the fade covers are laid over them. They are still null before CreatePanel has built
            // the fields.
            if (tbInputLicense != null && (tcLicenseFade == null || !tcLicenseFade.Visible))
            {
                tbInputLicense.BringToFront();
                tbInputUsername.BringToFront();
                tbInputPassword.BringToFront();
            }
        }

        private void Show_CenterBox()
        {
            Designer.CreateInsetBox(out tcCenterBox, "tcCenterBox", 27, 16, 0, 0);

            // Centered across the width; the top sits a third of the box height above the middle,
            // less 10. Example: panel 600x400, box 300x240 gives X = 300 - 150 = 150 and Y = 200 -
            // 80 - 10 = 110.
            tcCenterBox.Location = new Point((this.Width / 2 - tcCenterBox.Width / 2), this.Height / 2 - tcCenterBox.Height / 3 - 10);
            // The box takes no input; the fields are added to the panel, not to the box, so this
            // does not disable them.
            tcCenterBox.Enabled = false;
            this.Controls.Add(tcCenterBox);
        }
        private void Show_FadeOnTextBoxes()
        {
            // Activate 'blackout' on all textboxes.
            if (tcUsernameFade == null)
            {
                // Each cover copies its field frame's position and size, not the text box's, so
                // the whole field is blanked. The covers are built and added only once.
                tcUsernameFade = new TransparentControl();
                tcUsernameFade.Location = new Point(tcUsername.Location.X, tcUsername.Location.Y);
                tcUsernameFade.Size = new Size(tcUsername.Width, tcUsername.Height);
                tcUsernameFade.Opacity = 100;

                tcPasswordFade = new TransparentControl();
                tcPasswordFade.Location = new Point(tcPassword.Location.X, tcPassword.Location.Y);
                tcPasswordFade.Size = new Size(tcPassword.Width, tcPassword.Height);
                tcPasswordFade.Opacity = 100;

                tcLicenseFade = new TransparentControl();
                tcLicenseFade.Location = new Point(tcLicense.Location.X, tcLicense.Location.Y);
                tcLicenseFade.Size = new Size(tcLicense.Width, tcLicense.Height);
                tcLicenseFade.Opacity = 100;

                Controls.Add(tcUsernameFade);
                Controls.Add(tcPasswordFade);
                Controls.Add(tcLicenseFade);
            }

            // These settings are applied on every call, and BringToFront each time, because
            // OnPaint stops raising the text boxes only while the license cover is visible.
            tcUsernameFade.BackColor = MyResources.COLOR_CONTENTBACKGROUND;
            tcUsernameFade.PreventFlickering = false;
            tcUsernameFade.Visible = true;
            tcUsernameFade.BringToFront();

            tcPasswordFade.BackColor = MyResources.COLOR_CONTENTBACKGROUND;
            tcPasswordFade.PreventFlickering = false;
            tcPasswordFade.Visible = true;
            tcPasswordFade.BringToFront();

            tcLicenseFade.BackColor = MyResources.COLOR_CONTENTBACKGROUND;
            tcLicenseFade.PreventFlickering = false;
            tcLicenseFade.Visible = true;
            tcLicenseFade.BringToFront();
        }
        private void Show_ForgotPassword()
        {
            // Created and wired once; later calls only raise it.
            if (aalForgotPassword == null)
            {
                Designer.CreatePanelText(out aalForgotPassword, MyResources.FONTNAME_PANELTEXT, MyResources.FONTSIZEPIXELS_FUTURALIGHT_STANDARDTEXT, FontStyle.Bold, "aalForgotPassword",
                    LocalizedRM.Strings[43], 0, 0);

                aalForgotPassword.MouseMove += new MouseEventHandler(onForgotPassword_Hover);
                aalForgotPassword.MouseLeave += new EventHandler(onForgotPassword_Leave);

                aalForgotPassword.BackColor = MyResources.COLOR_INSETCONTENTBACKGROUND;
                aalForgotPassword.ForeColor = MyResources.COLOR_LINKS_HIGHLIGHT;
                // Anchored to the box's lower right corner. Example: margin 10, label width 90,
                // box at (150,110) sized 300x240 gives X = 450 - 110 = 340 and Y = 350 - 48 = 302;
                // the 4.8 factor is truncated by the int cast.
                aalForgotPassword.Location = new Point(tcCenterBox.Location.X + tcCenterBox.Width - (MyResources.MARGIN_SPACING_01 * 2 + aalForgotPassword.Width), tcCenterBox.Location.Y + tcCenterBox.Height - (int)(MyResources.MARGIN_SPACING_01 * 4.8));
                
                Controls.Add(aalForgotPassword);
            }

            aalForgotPassword.BringToFront();
        }
        
        private void Show_LicenseFields()
        {
            int iLeft;
            int iTop;
            int iTextboxVerticalPadding;

            if (aalLicenseKeyLabel == null)
            {
                // Vertical step from one field frame's top to the next label: one frame cap height
                // plus one margin.
                iTextboxVerticalPadding = MyResources.IMG_TEXTBOX_LEFTCAP.Height + MyResources.MARGIN_SPACING_01;
                iLeft = tcCenterBox.Location.X;
                iTop = tcCenterBox.Location.Y + MyResources.MARGIN_SPACING_01 * 3;

                // --------------------------------------------------------------------------------------------------
                Designer.CreatePanelText(out aalUsernameLabel, MyResources.FONTNAME_PANELTITLE, MyResources.FONTSIZEPIXELS_FUTURAEBC_FORMLABELS, FontStyle.Regular, "aalUsernameLabel",
                    LocalizedRM.Strings[39], iLeft, iTop);
                aalUsernameLabel.ForceAntiAliasing = true;
                aalUsernameLabel.OverrideWidth = 270;
                aalUsernameLabel.BackColor = MyResources.COLOR_INSETCONTENTBACKGROUND;
                iTop += aalUsernameLabel.Height;

                // The text box sits 6 px right and 4 px down inside the frame drawn at iLeft,
                // iTop, so it looks like part of the frame image.
                Designer.CreateTextBox(
                    ref tbInputUsername, MyResources.FONTNAME_PANELTEXT,
                    iLeft + 6, iTop + 4, "tbInputUsername", 270, 20, 2, 37);
                // The handler is attached before the stored value is restored, so the assignment
                // below just writes the same value back.
                tbInputUsername.TextChanged += (object sender, EventArgs e) =>
                {
                    _sUsername = tbInputUsername.Text;
                };
                tbInputUsername.Text = _sUsername;
                tbInputUsername.BorderStyle = System.Windows.Forms.BorderStyle.None;
                tbInputUsername.KeyPress += new KeyPressEventHandler(handleKeyPressOnTextBox);
                // Tab order starts at the license box (0), then username and password, although
                // the license field is drawn last.
                tbInputUsername.TabIndex = 1;

                Designer.CreateThreePieceImage(out tcUsername, "tcUsername",
                    MyResources.IMG_TEXTBOX_LEFTCAP, MyResources.IMG_TEXTBOX_RIGHTCAP, MyResources.IMG_TEXTBOX_MIDDLE, 34, 0, 0);
                tcUsername.Enabled = false;
                tcUsername.Location = new Point(iLeft, iTop);

                iTop += iTextboxVerticalPadding;
                // --------------------------------------------------------------------------------------------------
                Designer.CreatePanelText(out aalPasswordLabel, MyResources.FONTNAME_PANELTITLE, MyResources.FONTSIZEPIXELS_FUTURAEBC_FORMLABELS, FontStyle.Regular, "aalPasswordLabel",
                    LocalizedRM.Strings[38], iLeft, iTop);
                aalPasswordLabel.ForceAntiAliasing = true;
                aalPasswordLabel.OverrideWidth = 270;
                aalPasswordLabel.BackColor = MyResources.COLOR_INSETCONTENTBACKGROUND;
                iTop += aalPasswordLabel.Height;

                Designer.CreateTextBox(
                    ref tbInputPassword, MyResources.FONTNAME_PANELTEXT,
                    iLeft + 6, iTop + 4, "tbInputPassword", 270, 20, 3, 37);

                tbInputPassword.BorderStyle = System.Windows.Forms.BorderStyle.None;
                tbInputPassword.KeyPress += new KeyPressEventHandler(handleKeyPressOnTextBox);
                tbInputPassword.TabIndex = 2;

                Designer.CreateThreePieceImage(out tcPassword, "tcPassword",
                    MyResources.IMG_TEXTBOX_LEFTCAP, MyResources.IMG_TEXTBOX_RIGHTCAP, MyResources.IMG_TEXTBOX_MIDDLE, 34, 0, 0);
                tcPassword.Enabled = false;
                tcPassword.Location = new Point(iLeft, iTop);

                // Only the username and license handlers save their text to static fields, so the
                // password is never kept across panels.
                tbInputPassword.PasswordChar = '*';

                iTop += iTextboxVerticalPadding;
                // --------------------------------------------------------------------------------------------------

                Designer.CreatePanelText(out aalLicenseKeyLabel, MyResources.FONTNAME_PANELTITLE, MyResources.FONTSIZEPIXELS_FUTURAEBC_FORMLABELS, FontStyle.Regular, "aalLicenseKeyLabel",
LocalizedRM.Strings[45], iLeft, iTop);
                aalLicenseKeyLabel.ForceAntiAliasing = true;
                aalLicenseKeyLabel.OverrideWidth = 270;
                aalLicenseKeyLabel.BackColor = MyResources.COLOR_INSETCONTENTBACKGROUND;
                iTop += aalLicenseKeyLabel.Height;

                Designer.CreateTextBox(
                    ref tbInputLicense, MyResources.FONTNAME_PANELTEXT,
                    iLeft + 6, iTop + 4, "tbInputLicense", 270, 20, 1, 36);
                tbInputLicense.TextChanged += (object sender, EventArgs e) =>
                {
                    _sLicense = tbInputLicense.Text;
                };
                tbInputLicense.Text = _sLicense;
                tbInputLicense.BorderStyle = System.Windows.Forms.BorderStyle.None;
                tbInputLicense.KeyPress += new KeyPressEventHandler(handleKeyPressOnTextBox);
                tbInputLicense.TabIndex = 0;

                Designer.CreateThreePieceImage(out tcLicense, "tcLicense",
                    MyResources.IMG_TEXTBOX_LEFTCAP, MyResources.IMG_TEXTBOX_RIGHTCAP, MyResources.IMG_TEXTBOX_MIDDLE, 34, 0, 0);
                tcLicense.Enabled = false;
                tcLicense.Location = new Point(iLeft, iTop);

                // The fade covers do not exist yet, so this only enables the boxes and clears the
                // password box.
                toggleTextBoxes(true, true, true);      // Finally, enable all textboxes.

                iTop += iTextboxVerticalPadding;

                // The button is created at x 0 and moved into the centered column below.
                Designer.CreateThreePieceImage(out tcActivateLicense, "tcActivateLicense", LocalizedRM.Strings[77], MyResources.FONTNAME_PANELTEXT,
                    MyResources.FONTSIZEPIXELS_FUTURALIGHT_BUTTONS, FontStyle.Regular,
                    MyResources.IMG_BTN_LEFTCAP, MyResources.IMG_BTN_RIGHTCAP, MyResources.IMG_BTN_MIDDLE, 15, 0, iTop);

                tcActivateLicense.ForeColor = Color.WhiteSmoke;
                tcActivateLicense.PreventFlickering = true;
                tcActivateLicense.Cursor = Cursors.Hand;
                tcActivateLicense.Click += (object sender, EventArgs e) =>
                {
                    handleActivateLicense();
                };

                // Harmonize objects.
                iLeft = iLeft + tcCenterBox.Width / 2 - tcLicense.Width / 2;
                // Every field moves to one left edge that centers the frames in the box. Example:
                // box X 150, width 300, frame width 280 gives 150 + 150 - 140 = 160, with the text
                // boxes at 166.
                tcLicense.Location = new Point(iLeft, tcLicense.Location.Y);
                tcUsername.Location = new Point(iLeft, tcUsername.Location.Y);
                tcPassword.Location = new Point(iLeft, tcPassword.Location.Y);
                tcActivateLicense.Location = new Point(iLeft, tcActivateLicense.Location.Y);

                aalLicenseKeyLabel.Location = new Point(iLeft, aalLicenseKeyLabel.Location.Y);
                aalUsernameLabel.Location = new Point(iLeft, aalUsernameLabel.Location.Y);
                aalPasswordLabel.Location = new Point(iLeft, aalPasswordLabel.Location.Y);

                tbInputLicense.Location = new Point(iLeft + 6, tbInputLicense.Location.Y);
                tbInputUsername.Location = new Point(iLeft + 6, tbInputUsername.Location.Y);
                tbInputPassword.Location = new Point(iLeft + 6, tbInputPassword.Location.Y);

                // --------------------------------------------------------------------------------------------------
                // Add to controls collection.
                Controls.Add(aalLicenseKeyLabel);
                // Controls.Add appends, and later entries sit lower in the z-order, so each text
                // box starts beneath its frame; OnPaint raises them.
                Controls.Add(tcLicense);
                Controls.Add(tbInputLicense);

                Controls.Add(aalUsernameLabel);
                Controls.Add(tcUsername);
                Controls.Add(tbInputUsername);

                Controls.Add(aalPasswordLabel);
                Controls.Add(tcPassword);
                Controls.Add(tbInputPassword);

                Controls.Add(tcActivateLicense);
            }
            else
            {
                // A repeat call only shows the existing controls again, without re-layout or
                // restoring text.
                aalLicenseKeyLabel.Visible = true;
                tcLicense.Visible = true;
                tbInputLicense.Visible = true;

                aalUsernameLabel.Visible = true;
                tcUsername.Visible = true;
                tbInputUsername.Visible = true;

                aalPasswordLabel.Visible = true;
                tcPassword.Visible = true;
                tbInputPassword.Visible = true;

                tcActivateLicense.Visible = true;
            }
        }
        /// <summary>
        /// A null image starts the wait indicator with sProgress, or with empty text only hides it;
        /// a non-null image shows the result icon and text under the box and closes the indicator.
        /// </summary>
        private void Show_Progress(Image imgResult, string sProgress)
        {
            string sCaption = LocalizedRM.Strings[67];

            if (imgResult == null)
            {
                Hide_ProgressCircle();
                if (aalProgress != null)
                {
                    aalProgress.Visible = false;
                    tcProgress.Visible = false;
                }
                // With empty text, the indicator and result line are hidden and nothing new is
                // shown.
                if (string.IsNullOrEmpty(sProgress) == false)
                {
                    DelegateSS sd = new DelegateSS(thread_ShowProgress);
                    // The delegate's BeginInvoke runs thread_ShowProgress on a thread-pool thread
                    // and returns at once; the IAsyncResult is kept so Hide_ProgressCircle can
                    // wait for that call.
                    arProgress = sd.BeginInvoke(sProgress, sCaption, null, null);
                }
                return;
            }
            if (aalProgress == null)
            {
                Designer.CreateImage(out tcProgress, "tcProgress", imgResult, 0, 0);
                Designer.CreatePanelText(
                   out aalProgress,
                   MyResources.FONTNAME_PANELTEXT,
                   MyResources.FONTSIZEPIXELS_FUTURALIGHT_STANDARDTEXT,
                   FontStyle.Regular, "aalProgress", sProgress, 0, 0);

                // The icon sits 15 px in from the box's left edge and a quarter margin below its
                // bottom, with integer division: margin 10 gives 2.
                tcProgress.Location = new Point(
                    tcCenterBox.Location.X + 15,
                    tcCenterBox.Location.Y + tcCenterBox.Height + MyResources.MARGIN_SPACING_01 / 4);

                Hide_ProgressCircle();

                // The label's offset uses IMG_SMALL_ALERT's size rather than imgResult's, so it
                // lines up the same for every icon.
                aalProgress.Location = new Point(
                        tcProgress.Location.X + MyResources.IMG_SMALL_ALERT.Width,
                        tcProgress.Location.Y + (MyResources.IMG_SMALL_ALERT.Height / 2) - (aalProgress.Height / 3)
                );

                aalProgress.OverrideWidth = tcCenterBox.Width - MyResources.IMG_SMALL_ALERT.Width;

                Controls.Add(aalProgress);
                Controls.Add(tcProgress);
            }

            else
            {
                // Later results reuse the same icon and label, changing only their content and
                // visibility.
                aalProgress.Text = sProgress;
                aalProgress.Visible = true;
                aalProgress.Refresh();

                tcProgress.Image = imgResult;
                tcProgress.Visible = true;

                Hide_ProgressCircle();

            }
        }
        private void Show_ProgressCircle(string sProgress, string sCaption)
        {
            // Built on first use on whichever thread runs this, then reused for every later
            // attempt.
            if (this.wProgress == null)
            {
                this.wProgress = new Waitress();
                wProgress.StartPosition = FormStartPosition.CenterParent;
            }
            wProgress.ShowProgress(sProgress, sCaption);
        }
        private void thread_ShowProgress(string sProgress, string sCaption)
        {
            Show_ProgressCircle(sProgress, sCaption);
        }

        /// <summary>
        /// The license flag also drives the fade covers for all three fields: true hides them and
        /// false shows them. The other two flags only change their own box's state and color.
        /// </summary>
        private void toggleTextBoxes(bool bEnableLicenseKeyBox, bool bEnableUsernameBox, bool bEnablePasswordBox)
        {
            if (bEnableLicenseKeyBox == true)
            {
                tbInputLicense.Enabled = true;
                tbInputLicense.BackColor = Color.White;
                tbInputLicense.Refresh();
                Hide_FadeOnTextBoxes();
            }
            else
            {
                tbInputLicense.BackColor = Configuration.COLOR_GRAYHIGHLIGHT;
                tbInputLicense.Enabled = false;

                Show_FadeOnTextBoxes();
            }
            if (bEnableUsernameBox == true)
            {
                tbInputUsername.Enabled = true;
                tbInputUsername.BackColor = Color.White;
                tbInputUsername.Refresh();
                
            }
            else
            {
                tbInputUsername.BackColor = Configuration.COLOR_GRAYHIGHLIGHT;
                tbInputUsername.Enabled = false;

            }
            if (bEnablePasswordBox == true)
            {
                tbInputPassword.Enabled = true;
                // Enabling the password box always clears it, both after an attempt and at first
                // build.
                tbInputPassword.Text = "";
                tbInputPassword.BackColor = Color.White;

            }
            else 
            {
                tbInputPassword.BackColor = Configuration.COLOR_GRAYHIGHLIGHT;
                tbInputPassword.Enabled = false;

            }
        }
        #endregion
    }
}
