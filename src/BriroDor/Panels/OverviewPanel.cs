/*
 * Builds the overview panel, which shows an overall health line, a URL filtering health row, a
 * license line and a check-for-updates button. URL filtering health is read on a separate thread,
 * which then marshals back to the UI thread to update the row and recompute the overall state. The
 * overall state combines the URL filtering and engine statuses, which are held in static fields
 * shared by every instance of the panel. Button state follows progress events from the Updater
 * singleton, and those events are marshalled onto the UI thread the same way.
 */
using System;
using System.Threading;
using System.ServiceProcess;
using System.Drawing;
using System.Windows.Forms;
using WelsaRex;

namespace BriroDor.Panels
{
    /// <summary>
    /// Main overview panel inside the UI. It is created when the GUI is started.
    /// Contains the overall status and other components.
    /// </summary>
    class OverviewPanel : Panels.OverviewCommon
    {
        /// <summary>
        /// Component and overall statuses are static, so a new panel starts from whatever the last
        /// panel saw. Every status starts as Checking until a real health value replaces it.
        /// </summary>
        private static ESP.Status _stEseStatus = ESP.Status.Checking;
        /// <summary>
        /// Written by the background health thread and read on the UI thread by
        /// Show_UpdateURLFilteringHealth and Show_OverallState.
        /// </summary>
        private static ESP.Status _stUfStatus = ESP.Status.Checking;
        private static ESP.Status _stOverallStatus = ESP.Status.Checking;

        /// <summary>
        /// The last URL filtering status text and its colour are static, so a recreated status
        /// label starts with the previous result instead of a blank.
        /// </summary>
        private static String _sUfStatus = "Checking";
        private static Color _cUfStatus = MyResources.COLOR_SUCCESS_GOODTEXT;
        private static Color _cOverallStatus = MyResources.COLOR_SUCCESS_GOODTEXT;

        /// <summary>
        /// Matches handleUpdateProgress, so that method can re-invoke itself through Control.Invoke
        /// with the event args.
        /// </summary>
        private delegate void DelegateUpdateProgress(UpdateEventArgs uea);

        private TransparentControl tcCheckForUpdates;
        private TransparentControl tcOverallStatus;
        private TransparentControl tcEseStatus;

        private AntiAliasedLabel aalFieldLicensee;
        private AntiAliasedLabel aalValueLicensee;
        private AntiAliasedLabel aalEnterLicense;
        private AntiAliasedLabel aalUfComponentName;
        private AntiAliasedLabel aalEseComponentName;
        private AntiAliasedLabel aalOverallStatus;
        private AntiAliasedLabel aalUfStatus;
        private AntiAliasedLabel aalEseStatus;

        /// <summary>
        /// Created lazily by Show_UfProgressCircle, so it stays null when URL filtering is not
        /// available; Hide_UfProgressCircle checks for that.
        /// </summary>
        private ProgressIndicator.ProgressIndicator piUfStatusInProgress;
        
        /// <summary>
        /// Constructor of this panel.
        /// </summary>
        public OverviewPanel()
            : base()
        {
            
        }

        /// <summary>
        /// Builds the panel top to bottom: the URL filtering row, a synchronous engine health read,
        /// the overall status, then the bottom-anchored update button and license line. The order
        /// matters because Show_OverallState creates tcOverallStatus, whose image size is then used
        /// for layout.
        /// </summary>
        protected override void CreatePanel()
        {
            //create here all elements of panel
            int yPosition = 0;

            // Starts as Unknown and is replaced by the real license state further down, before any
            // decision uses it.
            ESP.LicenseState lsUrlFilteringState = ESP.LicenseState.Unknown;

            if (ESP.IsComponentAvailable(ESP.Component.UrlFiltering))
            {
                // Creates the URL filtering row and starts its asynchronous health check; the row
                // stays in the Checking state until that thread reports back.
                Show_URLFilteringHealth();
            }

            if (ESP.IsComponentAvailable(ESP.Component.EndpointSecurityEngine))
            {
                // Unlike URL filtering, the engine health is read here on the UI thread. If the
                // engine is not available, the static value keeps whatever it held before.
                _stEseStatus = ESP.GetHealth(ESP.Component.EndpointSecurityEngine);
            }

            // Must run before the next lines, which read tcOverallStatus and aalOverallStatus;
            // both are created by this call on first use.
            Show_OverallState();

            yPosition = MyResources.MARGIN_SPACING_01;
            tcOverallStatus.Location = new Point(0, yPosition);

            // Centres the status text vertically against the icon. For example, a 64 px icon and a
            // 24 px label give a label top of yPosition + 32 - 12 = yPosition + 20.
            aalOverallStatus.Location = new Point(tcOverallStatus.Image.Width + 15,
                                                  yPosition + tcOverallStatus.Image.Height / 2 - aalOverallStatus.Height / 2);

            yPosition += tcOverallStatus.Image.Height;

            yPosition += 21;

            // The engine row is laid out only when its name label exists: the name sits at the
            // left margin, the icon 150 px in and the text 170 px in.
            if (null != aalEseComponentName)
            {
                aalEseComponentName.Location = new Point(Configuration.MARGIN_PANEL_LEFT, yPosition);
                tcEseStatus.Location = new Point(Configuration.MARGIN_PANEL_LEFT + 150, yPosition);
                aalEseStatus.Location = new Point(Configuration.MARGIN_PANEL_LEFT + 170,
                                                  yPosition + tcEseStatus.Height / 2 - aalEseStatus.Height / 2);
                // Both widths are the distance from the left margin to the icon, so neither label
                // runs into the icon.
                aalEseStatus.OverrideWidth = tcEseStatus.Location.X - Configuration.MARGIN_PANEL_LEFT;
                aalEseComponentName.OverrideWidth = tcEseStatus.Location.X - Configuration.MARGIN_PANEL_LEFT;

                yPosition += 21;

            }
            
            // The update button is a three-piece image (left cap, middle, right cap) holding
            // localized text, placed just below at the bottom-right corner of the panel.
            Designer.CreateThreePieceImage(out tcCheckForUpdates, "tcCheckForUpdates", LocalizedRM.Strings[78],
                                           MyResources.FONTNAME_PANELTEXT,
                                           MyResources.FONTSIZEPIXELS_FUTURALIGHT_BUTTONS,
                                           FontStyle.Regular,
                                           MyResources.IMG_BTN_LEFTCAP,
                                           MyResources.IMG_BTN_RIGHTCAP,
                                           MyResources.IMG_BTN_MIDDLE,
                                           25, 0, 0);
            tcCheckForUpdates.ForeColor = Color.WhiteSmoke;

            // Anchors the button to the bottom: for a panel height H, margin m and button height
            // b, its top is H - (2m + b).
            yPosition = this.Height - (MyResources.MARGIN_SPACING_01 * 2 + tcCheckForUpdates.Height);

            tcCheckForUpdates.Location = new Point(this.Width - tcCheckForUpdates.Width, yPosition);
            tcCheckForUpdates.PreventFlickering = true;
            tcCheckForUpdates.Cursor = System.Windows.Forms.Cursors.Hand;

            // The handler is attached every time CreatePanel runs and detached when the panel is
            // disposed.
            Updater.Instance.UpdateProgressEvent += new Updater.UpdateProgressHandler(onUpdateProgressEvent);
            this.Disposed += delegate { Updater.Instance.UpdateProgressEvent -= onUpdateProgressEvent; };
            // A click only asks the updater to check; enabling and disabling the button is handled
            // by handleUpdateProgress when progress events arrive.
            tcCheckForUpdates.Click += delegate(object sender, System.EventArgs e)
            {
                Updater.Instance.CheckForUpdates();
            };

            Designer.CreatePanelText(out aalFieldLicensee, MyResources.FONTNAME_PANELTITLE,
                                     MyResources.FONTSIZEPIXELS_FUTURAEBC_SECONDARYTITLES, FontStyle.Regular,
                                    "aalFieldLicensee", LocalizedRM.Strings[8], 0, 0);
            // Created with empty text; its text and colour are set below from the URL filtering
            // license state.
            Designer.CreatePanelText(out aalValueLicensee, MyResources.FONTNAME_PANELTITLE,
                                     MyResources.FONTSIZEPIXELS_FUTURAEBC_SECONDARYTITLES, FontStyle.Regular,
                                    "aalValueLicensee", "", 0, 0);

            // The license line is anchored to the bottom of the panel using the title font size in
            // pixels as its height, so it lines up with the update button.
            yPosition = GUI.PanelHeight - (MyResources.MARGIN_SPACING_01 * 2 +
                                               MyResources.FONTSIZEPIXELS_FUTURAEBC_SECONDARYTITLES);
            aalFieldLicensee.Location = new Point(0, yPosition);
            aalValueLicensee.Location = new Point(120, yPosition);

            aalFieldLicensee.ForceAntiAliasing = true;
            aalValueLicensee.ForceAntiAliasing = true;

            // Fixing the field label width to the value label's x position (120 px) keeps the
            // field text from overlapping the value.
            aalFieldLicensee.OverrideWidth = aalValueLicensee.Location.X;           //force autowidth->calc fix width

            // Only the URL filtering license decides what the license line shows; the engine is
            // not considered here.
            lsUrlFilteringState = ESP.GetLicenseState(ESP.Component.UrlFiltering);

            if (ESP.LicenseState.Licensed == lsUrlFilteringState)
            {
                aalValueLicensee.Text = LocalizedRM.Strings[9];
                aalValueLicensee.ForeColor = MyResources.COLOR_SUCCESS_GOODTEXT;
            }
            else
            {
                aalValueLicensee.Text = LocalizedRM.Strings[10];
                aalValueLicensee.ForeColor = MyResources.COLOR_ERRORTEXT;
            }

            // Any state other than Licensed, including Unknown, adds a link that switches to the
            // "Uf" panel.
            if (ESP.LicenseState.Licensed != lsUrlFilteringState)
            {
                Designer.CreatePanelLink(out aalEnterLicense, MyResources.FONTNAME_PANELTEXT,
                                         MyResources.FONTSIZEPIXELS_FUTURALIGHT_STANDARDTEXT,
                                     FontStyle.Underline, "aalEnterLicense",
                                     LocalizedRM.Strings[0], 0, 0);
                // Moves the link so its bottom sits 3 px above the value label's bottom. For
                // example, a 20 px value label and a 14 px link give an offset of 20 - 17 = 3.
                yPosition += aalValueLicensee.Height - (aalEnterLicense.Height + 3);
                aalEnterLicense.Location = new Point(240, yPosition);
                aalEnterLicense.ForeColor = MyResources.COLOR_LINKS_HIGHLIGHT;
                aalEnterLicense.ForceAntiAliasing = true;

                aalEnterLicense.Click += delegate(object sender, System.EventArgs e)
                {
                    ChangePanel("Uf");
                };

                
                // The value label gets the space between the field label's right edge and the
                // link. The link then gets the space up to the update button's left edge.
                aalValueLicensee.OverrideWidth = aalEnterLicense.Location.X -
                                                    (aalFieldLicensee.Location.X + aalFieldLicensee.OverrideWidth);
                aalEnterLicense.OverrideWidth = tcCheckForUpdates.Location.X - (aalValueLicensee.Location.X + aalValueLicensee.Width);

                this.Controls.Add(aalEnterLicense);
            }
            else
            {
                // With no link, the value label may use the full width from its x position to the
                // panel's right edge.
                aalValueLicensee.OverrideWidth = GUI.PanelWidth - aalValueLicensee.Location.X;
               
            }

            this.Controls.Add(tcCheckForUpdates);
            this.Controls.Add(aalFieldLicensee);
            this.Controls.Add(aalValueLicensee);
        }

        /// <summary>
        /// Safe to call when URL filtering is not available, because the circle is then never
        /// created.
        /// </summary>
        private void Hide_UfProgressCircle()
        {
            if (null != piUfStatusInProgress)
            {
                piUfStatusInProgress.Visible = false;
                piUfStatusInProgress.Stop();
            }
        }

        /// <summary>
        /// Connects to the UpdateProgress event from Updater
        /// </summary>
        /// <param name="sender">Sender of event, probably Updater</param>
        /// <param name="uea">UpdateEventArgs object</param>
        private void onUpdateProgressEvent(object sender, UpdateEventArgs uea)
        {
            // This may run on the updater's thread; handleUpdateProgress takes care of marshalling
            // to the UI thread.
            handleUpdateProgress(uea);
        }


        /// <summary>
        /// Derives the overall status from the component statuses, counting only components that
        /// are available. The priority is Checking, then Unhealthy, then Unknown, and finally
        /// Healthy. For example, URL filtering Unhealthy and the engine Checking gives Checking. If
        /// neither component is available, the result is Healthy. Creates the icon and text on
        /// first call and updates them in place afterwards.
        /// </summary>
        private void Show_OverallState()
        {
            // These defaults remain only in the Checking case, where the icon is hidden at the end
            // of this method anyway.
            Image imgOverall = MyResources.IMG_LARGE_ALERT;
            String sOverallStatus = LocalizedRM.Strings[12];

            //check if we need to change the overall status based on the health of UF and ESE
            //check if ESE / UF becomes unhealthy, becomes unknown (and not healthy at the same time)
            bool bUfIsAvailable = ESP.IsComponentAvailable(ESP.Component.UrlFiltering);
            bool bEseIsAvailable = ESP.IsComponentAvailable(ESP.Component.EndpointSecurityEngine);

            //if one of the available components is Checking, then set overall status to Checking
            if ((ESP.Status.Checking == _stUfStatus && true == bUfIsAvailable) ||
                (ESP.Status.Checking == _stEseStatus && true == bEseIsAvailable))
            {
                // While any available component is still being checked, the colour is reset to the
                // good-text colour and the text shows the checking string.
                _stOverallStatus = ESP.Status.Checking;
                sOverallStatus = LocalizedRM.Strings[1];

                _cOverallStatus = MyResources.COLOR_SUCCESS_GOODTEXT;
            }
            //if any of the installed components becomes unhealthy, set overall status to Unhealthy
            else if ((ESP.Status.Unhealthy == _stUfStatus && true == bUfIsAvailable) ||
                     (ESP.Status.Unhealthy == _stEseStatus && true == bEseIsAvailable))
            {
                _stOverallStatus = ESP.Status.Unhealthy;
                imgOverall = MyResources.IMG_LARGE_ALERT;
                sOverallStatus = LocalizedRM.Strings[12];

                _cOverallStatus = MyResources.COLOR_ERRORTEXT;
            }
            //otherwise if one of the installed components becomes unknown, set overall status to Unknown
            else if ((ESP.Status.Unknown == _stUfStatus && true == bUfIsAvailable) ||
                     (ESP.Status.Unknown == _stEseStatus && true == bEseIsAvailable))
            {
                _stOverallStatus = ESP.Status.Unknown;
                imgOverall = MyResources.IMG_LARGE_ERROR;
                sOverallStatus = LocalizedRM.Strings[13];

                _cOverallStatus = MyResources.COLOR_ERRORTEXT;
            }
            //otherwise show it as healthy
            else
            {
                _stOverallStatus = ESP.Status.Healthy;
                imgOverall = MyResources.IMG_LARGE_CHECK;
                sOverallStatus = LocalizedRM.Strings[11];

                _cOverallStatus = MyResources.COLOR_SUCCESS_GOODTEXT;
            }

            //create controls only if they are not yet created
            if (null == tcOverallStatus)
            {
                // The text width is the panel width minus both left margins and the icon width, so
                // the title fits beside the icon.
                Designer.CreateImage(out tcOverallStatus, "tcOverallStatus", imgOverall, 0, 0);

                Designer.CreatePanelText(out aalOverallStatus, MyResources.FONTNAME_PANELTITLE,
                                     MyResources.FONTSIZEPIXELS_FUTURAEBC_TITLES, FontStyle.Regular,
                                    "aalOverallStatus", sOverallStatus, 0, 0,
                                    GUI.PanelWidth - (Configuration.MARGIN_PANEL_LEFT * 2 + tcOverallStatus.Image.Width));
                aalOverallStatus.ForeColor = _cOverallStatus;
                aalOverallStatus.ForceAntiAliasing = true;

                this.Controls.Add(tcOverallStatus);
                this.Controls.Add(aalOverallStatus);
            }
            //otherwise just update them
            else
            {
                //if the images are different, then change them
                if (false == Object.ReferenceEquals(tcOverallStatus.Image, imgOverall))
                {
                    tcOverallStatus.Image = imgOverall;
                }

                //if the status text is different, then change it
                if (false == aalOverallStatus.Text.Equals(sOverallStatus))
                {
                    aalOverallStatus.Text = sOverallStatus;
                    // The anti-aliased label is redrawn immediately after a text change instead of
                    // waiting for the next paint.
                    aalOverallStatus.Refresh();
                }

                //if the status text's color is different, then change it
                if (false == aalOverallStatus.ForeColor.Equals(_cOverallStatus))
                {
                    aalOverallStatus.ForeColor = _cOverallStatus;
                }
            }

            // The icon is hidden while checking, so only the text shows.
            if (ESP.Status.Checking == _stOverallStatus)
            {
                tcOverallStatus.Hide();
            }
            else
            {
                tcOverallStatus.Show();
            }
        }

        /// <summary>
        /// Creates the circle once and restarts it on each call. Show_URLFilteringHealth depends on
        /// the circle existing after this call, because it positions it next.
        /// </summary>
        private void Show_UfProgressCircle()
        {
            if (null == piUfStatusInProgress)
            {
                Designer.CreateProgressCircle(out piUfStatusInProgress, "piUfStatusInProgress",
                                              MyResources.PROGRESSCIRCLE_SIZE_SMALL, 0, 0);
                piUfStatusInProgress.CircleColor = MyResources.COLOR_LINKS_HIGHLIGHT;
                this.Controls.Add(piUfStatusInProgress);
            }

            piUfStatusInProgress.Start();
            piUfStatusInProgress.Visible = true;
        }

        /// <summary>
        /// Builds the URL filtering row once, then starts a new health-check thread on every call.
        /// Each thread finishes by updating the row through Show_UpdateURLFilteringHealth.
        /// </summary>
        private void Show_URLFilteringHealth()
        {
            if (null == aalUfComponentName)
            {
                Designer.CreatePanelText(out aalUfComponentName, MyResources.FONTNAME_PANELTEXT,
                                         MyResources.FONTSIZEPIXELS_FUTURALIGHT_STANDARDTEXT, FontStyle.Bold,
                                     "aalUfComponentName", LocalizedRM.Strings[7], 0, 0);

                //creating string here so the color of its text can be control according to the health state of component
                Designer.CreatePanelText(out aalUfStatus, MyResources.FONTNAME_PANELTEXT,
                                         MyResources.FONTSIZEPIXELS_FUTURALIGHT_STANDARDTEXT, FontStyle.Bold,
                                     "aalUfStatus", _sUfStatus, 0, 0);
                aalUfStatus.ForeColor = _cUfStatus;

                // Fixed coordinates place the name at (71, 81) and the status text at (206, 81) in
                // this row.
                aalUfComponentName.Location = new Point(71, 81);
                aalUfStatus.Location = new Point(206, 81);

                Show_UfProgressCircle();

                // Places the circle 15 px left of the status text, centred on the text line and
                // raised by 2 px.
                piUfStatusInProgress.Location = new Point(aalUfStatus.Location.X - 15,
                                                          aalUfStatus.Location.Y + aalUfStatus.Height / 2 -
                                                          piUfStatusInProgress.Height / 2 - 2);

                //hide the progress circle if the status is not Checking
                if (ESP.Status.Checking != _stUfStatus)
                {
                    // The circle is created and then hidden right away when a previous result is
                    // already known, so reopening the panel does not show a spinner for a finished
                    // check.
                    Hide_UfProgressCircle();
                }

                aalUfStatus.OverrideWidth = this.Width - aalUfStatus.Location.X;
                // The name may only extend up to the circle, so it does not draw over the spinner.
                aalUfComponentName.OverrideWidth = piUfStatusInProgress.Location.X - aalUfComponentName.Location.X;

                this.Controls.Add(aalUfStatus);
                this.Controls.Add(aalUfComponentName);

            }

            // The health query runs off the UI thread so the panel can appear while the check
            // runs.
            var th = new Thread(thread_IsFilterOn);
            th.Start();
        }

        /// <summary>
        /// Runs on the worker thread. A failed license query, a license value of 2, or
        /// HostNotRunningException all give Unknown; any other result uses the component health.
        /// Afterwards the thread waits for the label handle before updating the UI.
        /// </summary>
        private void thread_IsFilterOn()
        {
            Int64 liLicenseState = 2; // Unknown

            try
            {
                if (false == AgentMonitor.Instance.GetLicenseState(out liLicenseState) ||
                    2 == liLicenseState)
                {
                    _stUfStatus = ESP.Status.Unknown;
                }
                else
                {
                    
                    _stUfStatus = ESP.GetHealth(ESP.Component.UrlFiltering);
                }
            }
            catch (HostNotRunningException)
            {
                _stUfStatus = ESP.Status.Unknown;
            }

            // Invoke needs a window handle, so the thread waits in 100 ms steps until the status
            // label's handle exists. It gives up once the label is disposed with its panel.
            while (aalUfStatus.IsHandleCreated == false)
            {
                if (aalUfStatus.IsDisposed) return;
                Thread.Sleep(100);
            }

            
            // Called from the worker thread; the method itself switches to the UI thread through
            // Invoke.
            Show_UpdateURLFilteringHealth();
        }

        /// <summary>
        /// Maps the URL filtering status to text and colour: Healthy uses string 2 and the good
        /// colour, Unknown uses string 3, and any other status uses string 4; every non-healthy
        /// status uses the error colour. The results are stored in the static fields so a later
        /// panel starts with them, then the overall state is recomputed.
        /// </summary>
        private void Show_UpdateURLFilteringHealth()
        {
            // When called from another thread, the method re-enters itself through Invoke on the
            // label's thread and returns, so the code below runs only on the UI thread.
            if (true == Util.IsInvokeReadyAndNeeded(aalUfStatus))
            {
                var d = new DelegateGeneric(Show_UpdateURLFilteringHealth);
                aalUfStatus.Invoke(d);
                return;
            }
            // A panel disposed while this call waited for its turn has nothing left to update.
            if (aalUfStatus.IsDisposed) return;

            //let's hide the progress circle
            Hide_UfProgressCircle();

            //update actual status text
            if (ESP.Status.Healthy == _stUfStatus)
            {
                _sUfStatus = LocalizedRM.Strings[2];
            }
            else if (ESP.Status.Unknown == _stUfStatus)
            {
                _sUfStatus = LocalizedRM.Strings[3];
            }
            else
            {
                _sUfStatus = LocalizedRM.Strings[4];
            }

            //change forecolor accordingly
            if (ESP.Status.Healthy.Equals(_stUfStatus))
            {
                _cUfStatus = MyResources.COLOR_SUCCESS_GOODTEXT;
            }
            else
            {
                _cUfStatus = MyResources.COLOR_ERRORTEXT;
            }

            //update label text
            aalUfStatus.Text = _sUfStatus;
            aalUfStatus.ForeColor = _cUfStatus;
            aalUfStatus.Refresh();

            //Update overall health to reflect that the UF health has changed
            Show_OverallState();
        }

        /// <summary>
        /// Handle an event from Updater.
        /// </summary>
        /// <param name="uea">UpdateEventArgs object</param>
        private void handleUpdateProgress(UpdateEventArgs uea)
        {
            //if this method is called from a different thread, the controls on the GUI cannot be updated
            //so need to use Invoke on a control on GUI, but only if this method is not called on the threads
            //of the controls themselves
            if (Util.IsInvokeReadyAndNeeded(tcCheckForUpdates))
            {
                // Invoke blocks until the UI thread has run this method again with the same args.
                var d = new DelegateUpdateProgress(handleUpdateProgress);
                var args = new object[1];
                args[0] = uea;
                tcCheckForUpdates.Invoke(d, args);
                return;
            }

            //called from this thread, can change GUI
            if (uea.bInProgress)
            {
                tcCheckForUpdates.Cursor = System.Windows.Forms.Cursors.Arrow;
                tcCheckForUpdates.Enabled = false;
            }
            else
            {
                tcCheckForUpdates.Cursor = System.Windows.Forms.Cursors.Hand;
                tcCheckForUpdates.Enabled = true;
            }
        }
  }
}
