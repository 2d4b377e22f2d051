/*
 * Main window: a left navigation column (logo, a drawn top edge, a tiled edge strip, an accordion
 * menu, and About and Configuration buttons) next to a content area that holds one panel at a
 * time. Menu clicks, Show, ShowEx and RefreshPanel all end in setActivePanel, which moves onto the
 * UI thread, picks a panel class from the requested name, replaces the old content and records the
 * name. The open state, content size and active panel name are static, so other code can read them
 * without a form reference, and the last panel survives closing the window. The constructor's
 * order matters: the logo must exist before the top edge is placed beneath it, and createAccordion
 * runs last because it may call setActivePanel, which needs aalPanelTitle and
 * panel_ActiveComponent.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using WelsaRex;
using BriroDor.Panels;

namespace BriroDor
{
    /// <summary>
    /// Only one instance is expected to be reachable: GetInstance finds it through the form Name
    /// "GUI" given in InitializeComponent.
    /// </summary>
    public class GUI: System.Windows.Forms.Form
    {
        private TransparentControl tcAboutButton;
        private TransparentControl tcConfigurationButton;
        private TransparentControl tcMainLogo;
        private TransparentControl tcNavigationBar_TopEdge;
        private AntiAliasedLabel aalPanelTitle;
        private Accordion accordion;
        /// <summary>
        /// Filled from panel_ActiveComponent by InitializeComponent_Dynamic. Until the first GUI is
        /// constructed both sizes read 0.
        /// </summary>
        private static int iPanelWidth = 0;
        private static int iPanelHeight = 0;
        /// <summary>
        /// Empty means nothing has been shown yet, and createAccordion treats it like
        /// "Main_MainPage". Because it is static and Dispose does not clear it, a newly built GUI
        /// reopens whichever panel was active when the previous one closed.
        /// </summary>
        private static string sActivePanelName = "";
        public static int PanelWidth
        {
            get { return iPanelWidth; }
            private set { iPanelWidth = value; }
        }
        public static int PanelHeight
        {
            get { return iPanelHeight; }
            private set { iPanelHeight = value; }
        }
        public static string ActivePanelName
        {
            get { return sActivePanelName; }
            private set { sActivePanelName = value; }
        }
        /// <summary>
        /// Set to true by the constructor and to false by Dispose. IsOpened reads it under oLockUI.
        /// </summary>
        private static bool isOpened = false;
        /// <summary>
        /// Part of the early exit in setActivePanel. Dispose clears it so that a new form whose
        /// static ActivePanelName still matches builds its panel instead of returning with an empty
        /// content area.
        /// </summary>
        private static bool isPanelShown = false;
        /// <summary>
        /// Guards the static flags and the panel swap in setActivePanel. It is shared by every
        /// instance because it is static.
        /// </summary>
        private static readonly object oLockUI = new object();
        public static bool IsOpened
        {
            get
            {
                bool bIsInstanceOpened;

                // The read takes the same lock Dispose uses, so it never sees the flag while
                // Dispose is changing it.
                Monitor.Enter(oLockUI);
                try
                {
                    bIsInstanceOpened = isOpened;
                }
                finally
                {
                    Monitor.Exit(oLockUI);
                }
                
                return bIsInstanceOpened;
            }
        }

        public GUI()
        {
            // Layout is suspended so the controls added by the four build steps below are laid out
            // once, at ResumeLayout.
            SuspendLayout();

            // Set before anything is built, so IsOpened is already true while the constructor runs
            // and stays true even if a later step throws.
            isOpened = true;

            AutoScaleMode = AutoScaleMode.Dpi;
            Designer.Initialize();


            InitializeComponent();
            InitializeComponent_Dynamic();
            SkinNavigationMenu();
            createAccordion();



            ResumeLayout();
        }

        protected override System.Windows.Forms.CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= 0x00000002;  
                return cp;
            }
        }

        private void SkinNavigationMenu()
        {
            TransparentControl tcObject;
            Int32 iPositionX, iPositionY, iCounter = 0;
            
            // Creates the navigation's top edge;
            Show_NavigationBar_TopEdge();

            // The strip is placed just right of the tiled filler's width. It starts two menu-item
            // heights down, below the home and URL filtering headers. With an item height of 40,
            // the first tile sits at y 80 and each later tile moves down by the tile's own height.
            iPositionX = MyResources.IMG_MENUBAR_FILLER.Width;
            iPositionY = MyResources.IMG_MENUBAR_ITEM_HOME().Height * 2; //adding two because of the 'home' and 'urlf' icons
            for (Int32 i = 0; i < 18; i++)
            {
                // Names run tcObject000 to tcObject017 for the 18 tiles, then 018 for the
                // Configuration button and 019 for the About button.
                Designer.CreateImage(out tcObject, string.Format("tcObject{0:000}", iCounter++), MyResources.IMG_MENUBAR_EDGESIDE, iPositionX, iPositionY);
                // Disabled so the decorative tiles take no clicks away from the menu.
                tcObject.Enabled = false;
                this.panel_Menu.Controls.Add(tcObject);
                iPositionY += tcObject.Height;
            }


            iPositionX = MyResources.MARGIN_SPACING_01;
            // The two buttons are anchored to the bottom of the menu panel. With the designer
            // height of 350 and a margin of 5, the first button starts at 350 - (20 + 7) = 323.
            iPositionY = panel_Menu.Height - (MyResources.MARGIN_SPACING_01 * 4 + 7);

            Designer.CreateImage(out tcConfigurationButton, string.Format("tcObject{0:000}", iCounter++), MyResources.IMG_MENUBAR_SUBITEM_CONFIGURATION(), iPositionX, iPositionY);
            // Configuration is stacked directly above About.
            iPositionY += tcConfigurationButton.Height;

            Designer.CreateImage(out tcAboutButton, string.Format("tcObject{0:000}", iCounter++), MyResources.IMG_MENUBAR_SUBITEM_ABOUT(), iPositionX, iPositionY);
            tcAboutButton.Cursor = System.Windows.Forms.Cursors.Hand;
            // Both button handlers follow the same pattern: a FadeMask covers the form, and the
            // dialog opens only from the mask's OnFade callback.
            EventHandler aboutHandler = delegate(object item, EventArgs e) 
            {
                FadeMask fmFadeMask = new FadeMask(this);
                fmFadeMask.OnFade += new FadeMask.FadeEventType(Show_AboutBox);
                fmFadeMask.Show(this);
            };
            tcConfigurationButton.Cursor = System.Windows.Forms.Cursors.Hand;
            EventHandler configurationHandler = delegate(object item, EventArgs e) 
            {
                FadeMask fmFadeMask = new FadeMask(this);
                fmFadeMask.OnFade += new FadeMask.FadeEventType(Show_ConfigurationBox);
                fmFadeMask.Show(this);
            };

            tcAboutButton.Click += aboutHandler;
            tcConfigurationButton.Click += configurationHandler;
            
            panel_Menu.Controls.Add(tcAboutButton);
            panel_Menu.Controls.Add(tcConfigurationButton);
            panel_Menu.BackgroundImage = MyResources.IMG_MENUBAR_FILLER;
            panel_Menu.BackgroundImageLayout = ImageLayout.Tile;

        }

        /// <summary>
        /// Called by the mask's OnFade with the mask as sender. The modal box opens only when the
        /// mask reports it has faded in. The mask is closed after ShowDialog returns, so it stays
        /// over the form while the box is open. Other fade notifications are ignored. With a null
        /// sender or null arguments the box is shown directly, without a mask.
        /// </summary>
        private void Show_AboutBox(Object sender, FadeEventArgs fea)
        {
            if ((sender != null) && (fea != null))
            {
                FadeMask fmSender = (FadeMask)sender;
                if (fea.bFadedIn)
                {
                    using (AboutBox about = new AboutBox()) about.ShowDialog();
                    fmSender.Close();
                }
            }
            else
            {
                using (AboutBox about = new AboutBox()) about.ShowDialog();
            }
        }

        /// <summary>
        /// Same flow as Show_AboutBox, opening the configuration dialog instead.
        /// </summary>
        private void Show_ConfigurationBox(Object sender, FadeEventArgs fea)
        {
            if ((sender != null) && (fea != null))
            {
                FadeMask fmSender = (FadeMask)sender;
                if (fea.bFadedIn)
                {
                    using (ConfigureUI configure = new ConfigureUI()) configure.ShowDialog();
                    fmSender.Close();
                }
            }
            else
            {
                using (ConfigureUI configure = new ConfigureUI()) configure.ShowDialog();
            }
        }
        
        /// <summary>
        /// Composes the strip above the menu into one bitmap: four top pieces, one 10x10 piece,
        /// then the corner, drawn left to right. With piece widths of 20, 10 and 15 the bitmap is
        /// 20*4 + 10 + 15 = 105 wide and as tall as the top piece. It sits one margin below the
        /// logo, so tcMainLogo must already exist.
        /// </summary>
        private void Show_NavigationBar_TopEdge()
        {
            Bitmap bTemp = null;
            tcNavigationBar_TopEdge = new TransparentControl();
            tcNavigationBar_TopEdge.Location = new System.Drawing.Point
            (
                0,
                tcMainLogo.Location.Y + tcMainLogo.Height + MyResources.MARGIN_SPACING_01
            );
            tcNavigationBar_TopEdge.Name = "tcNavigationBar_TopEdge";
            tcNavigationBar_TopEdge.TabStop = false;
            try
            {
                // The height is taken only from the top piece, so any taller piece would be
                // clipped at the bottom.
                bTemp = new Bitmap
                (
                    MyResources.IMG_MENUBAR_EDGETOP.Width * 4 +   // 4 'normal' EDGETOPs
                    MyResources.IMG_MENUBAR_EDGETOP_10x10.Width + // 1 EDGETOP_10x10
                    MyResources.IMG_MENUBAR_EDGECORNER.Width,     // Corner
                    MyResources.IMG_MENUBAR_EDGETOP.Height
                );
                using (Graphics g = Graphics.FromImage(bTemp))
                {
                    Int32 iPositionX, iPositionY;
                    Image imgTemp;
                    
                    iPositionX = 0;
                    iPositionY = 0;
                    
                    imgTemp = MyResources.IMG_MENUBAR_EDGETOP;
                    for (Int32 i = 0; i < 4; i++)
                    {
                        // Implicitly considering the Top Edge to be the largest of the images.
                        g.DrawImage(imgTemp, new Rectangle(iPositionX, iPositionY, imgTemp.Width, imgTemp.Height));
                        iPositionX += imgTemp.Width;
                    }

                    imgTemp = MyResources.IMG_MENUBAR_EDGETOP_10x10;
                    g.DrawImage(imgTemp, new Rectangle(iPositionX, iPositionY, imgTemp.Width, imgTemp.Height));
                    iPositionX += imgTemp.Width;

                    imgTemp = MyResources.IMG_MENUBAR_EDGECORNER;
                    g.DrawImage(imgTemp, new Rectangle(iPositionX, iPositionY, imgTemp.Width, imgTemp.Height));
                    iPositionX += imgTemp.Width;

                    // The control is sized to the full bitmap so the whole strip shows without
                    // scaling.
                    tcNavigationBar_TopEdge.Width = bTemp.Width;
                    tcNavigationBar_TopEdge.Height = bTemp.Height;
                }
                // On success the bitmap stays assigned to the control and is not disposed here.
                tcNavigationBar_TopEdge.Image = bTemp;
                Controls.Add(tcNavigationBar_TopEdge);
            }
            catch (Exception e)
            {
                if (bTemp != null)
                {
                    // On failure the partly built bitmap and control are released before the
                    // exception is thrown again to the constructor.
                    bTemp.Dispose();
                }
                if (tcNavigationBar_TopEdge != null)
                {
                    tcNavigationBar_TopEdge.Dispose();
                }

                throw e;
            }
        }

        private void InitializeComponent_Dynamic()
        {
            Icon = Configuration.ICON_TRAYICON_JALRIDEX;
            Text = LocalizedRM.Strings[67];

            // The logo sits one margin in from the top-left corner. Show_NavigationBar_TopEdge and
            // the title below both position themselves relative to it.
            Designer.CreateImage(out tcMainLogo, "tcMainLogo", MyResources.IMG_BRAVIFENLOGO, MyResources.MARGIN_SPACING_01, MyResources.MARGIN_SPACING_01);

            Controls.Add(tcMainLogo);

            Designer.CreatePanelText(out aalPanelTitle, MyResources.FONTNAME_PANELTITLE, MyResources.FONTSIZEPIXELS_FUTURAEBC_SECONDARYTITLES, FontStyle.Regular, "aalPanelTitle", "", 0, 0);
            // The title starts two margins right of the logo. Its top is the logo's bottom minus
            // the font's pixel size, so the text ends level with the logo's bottom edge. For a
            // logo at y 5 with height 50 and a 20-pixel font, the title sits at y 35.
            aalPanelTitle.Location = new System.Drawing.Point
            (
                tcMainLogo.Location.X + tcMainLogo.Width + MyResources.MARGIN_SPACING_01 * 2,
                tcMainLogo.Location.Y + tcMainLogo.Height - MyResources.FONTSIZEPIXELS_FUTURAEBC_SECONDARYTITLES
            );
            Controls.Add(aalPanelTitle);

            // Captured once, from the size InitializeComponent gave the panel. Panels built later
            // read these statics rather than the form.
            PanelWidth = panel_ActiveComponent.Width;  
            PanelHeight = panel_ActiveComponent.Height; 

        }
        
        public static GUI GetInstance()
        {
            // Returns null when no form named "GUI" is open, for example before construction or
            // after the window is closed.
            return (GUI)Application.OpenForms["GUI"];            
        }

        /// <summary>
        /// Adds expanders in a fixed order: Home always, then URL filtering and Endpoint Compliance
        /// only when their component is available. Every expander routes header clicks and menu
        /// item changes to the same handler. After each one is added, a stored ActivePanelName that
        /// matches its key opens that expander and shows its panel, restoring the previous view.
        /// </summary>
        private void createAccordion()
        {
            accordion = new Accordion();
            accordion.Size = new Size(panel_Menu.Width, panel_Menu.Height);
            accordion.Dock = DockStyle.Left;

            Image activeImg, inactiveImg;


            //Create and add the home Expander 
            Expander ex = new Expander();
            ex.HeaderClicked += this.setActivePanelBasedOnActiveMenuItem;
            ex.MenuItemChanged += this.setActivePanelBasedOnActiveMenuItem;
            ex.BorderStyle = BorderStyle.None;
            activeImg = MyResources.IMG_MENUBAR_ITEM_HOME();
            inactiveImg = MyResources.IMG_MENUBAR_ITEM_HOME_HOVER();


            // "Main_MainPage" is the key used both by accordion.ToggleExpander and by the name
            // dispatch in setActivePanel, so the two must stay identical.
            ExpanderHelper.CreateExpander(ex, "Home", "Main_MainPage",
                Configuration.COLOR_BACK, inactiveImg,
                activeImg, null, 0, 0, null);
            ExpanderHelper.ConfigMenuItem(ex, Configuration.COLOR_MAINTEXT,
                Configuration.COLOR_BACK, Configuration.COLOR_AQUABLUE,
                Configuration.COLOR_GRAYHIGHLIGHT, Configuration.FONT_MENUITEM);

            accordion.Add(ex);


            if (String.IsNullOrEmpty(ActivePanelName) ||
                ActivePanelName.Equals("Main_MainPage"))
            {
                accordion.ToggleExpander("Main_MainPage");
                // The handler reads only the sender, so passing null arguments here is accepted.
                setActivePanelBasedOnActiveMenuItem(ex, null);
            }

            //Create and add the UF Expander.
            if (ESP.IsComponentAvailable(ESP.Component.UrlFiltering))
            {
                ex = new Expander();
                ex.HeaderClicked += this.setActivePanelBasedOnActiveMenuItem;
                ex.MenuItemChanged += this.setActivePanelBasedOnActiveMenuItem;
                ex.BorderStyle = BorderStyle.None;
                activeImg = MyResources.IMG_MENUBAR_ITEM_UF();
                inactiveImg = MyResources.IMG_MENUBAR_ITEM_UF_HOVER();


                ExpanderHelper.CreateExpander(ex, "URL Filtering", "Uf",
                    Configuration.COLOR_BACK, inactiveImg,
                    activeImg, null, 0, 0, null);
                ExpanderHelper.ConfigMenuItem(ex, Configuration.COLOR_MAINTEXT,
                    Configuration.COLOR_BACK, Configuration.COLOR_AQUABLUE,
                    Configuration.COLOR_GRAYHIGHLIGHT, Configuration.FONT_MENUITEM);

                accordion.Add(ex);
            }

            if (ActivePanelName.Equals("Uf"))
            {
                accordion.ToggleExpander(ActivePanelName);
                setActivePanelBasedOnActiveMenuItem(ex, null);
            }

            if (ESP.IsComponentAvailable(ESP.Component.EndpointSecurityEngine))
            {
                ex = new Expander();
            
                ex.HeaderClicked += this.setActivePanelBasedOnActiveMenuItem;
                ex.MenuItemChanged += this.setActivePanelBasedOnActiveMenuItem;
                ex.BorderStyle = BorderStyle.None;
                // Active and inactive images are two separate Bitmaps decoded from the same
                // embedded resource, so this header looks the same in both states.
                activeImg   = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.menuheader_ese.png"));
                inactiveImg = new Bitmap(typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.menuheader_ese.png"));


                ExpanderHelper.CreateExpander(ex, "Endpoint Compliance", "Ese",
                    Configuration.COLOR_BACK, inactiveImg,
                    activeImg, null, 0, 0, null);
                ExpanderHelper.ConfigMenuItem(ex, Configuration.COLOR_MAINTEXT,
                    Configuration.COLOR_BACK, Configuration.COLOR_AQUABLUE,
                    Configuration.COLOR_GRAYHIGHLIGHT, Configuration.FONT_MENUITEM);

                accordion.Add(ex);
            }

            if (ActivePanelName.Equals("Ese"))
            {
                accordion.ToggleExpander(ActivePanelName);
                setActivePanelBasedOnActiveMenuItem(ex, null);
            }


            panel_Menu.Controls.Add(accordion);
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            // Draws a one-pixel border line just above the content panel, across its full width.
            // With the designer placement (161, 70) and width 583, the line runs from (161, 69) to
            // (744, 69).
            Pen p = new Pen(MyResources.COLOR_BORDERS);
            Graphics g = this.CreateGraphics();

            g.DrawLine(p, this.panel_ActiveComponent.Location.X, this.panel_ActiveComponent.Location.Y - 1,
                this.panel_ActiveComponent.Location.X + this.panel_ActiveComponent.Width, this.panel_ActiveComponent.Location.Y -1);


            p.Dispose();
            g.Dispose();
            base.OnPaint(e);
        }

        /// <summary>
        /// Asks the expander for its active menu item's name and shows that panel without forcing a
        /// rebuild, so clicking the item already on screen does nothing.
        /// </summary>
        private void setActivePanelBasedOnActiveMenuItem(object sender, EventArgs e)
        {

            Expander ex = sender as Expander;
            string activeMenu = ExpanderHelper.GetActiveMenuItemName(ex);
            setActivePanel(activeMenu, false);


        }

        /// <summary>
        /// Rebuilds the current panel even when it is already shown, by passing the stored name
        /// with a forced refresh.
        /// </summary>
        public void RefreshPanel()
        {
            setActivePanel(sActivePanelName, true);
        }

        /// <summary>
        /// Toggles to the requested panel and refreshes it.
        /// </summary>
        public void Show(string sPanelToShow)
        {
            setActivePanel(sPanelToShow, false);
        }
        /// <summary>
        /// Unlike Show, this also opens the matching expander in the accordion, so the menu follows
        /// the content. The name must be a key the accordion knows.
        /// </summary>
        public void ShowEx(string sPanelToShow)
        {
            accordion.ToggleExpander(sPanelToShow);
            setActivePanel(sPanelToShow, false);
        }

        /// <summary>
        /// Null or empty names are ignored. A call from a worker thread re-enters this method on
        /// the panel's thread through a synchronous Invoke, so the caller waits until the swap is
        /// done. Unless forced, asking for the panel already shown returns early. Otherwise a new
        /// panel is chosen by exact name, and any name not listed gets a BlankPanel.
        /// </summary>
        private void setActivePanel(string sActivePanel, Boolean bForceRefresh)
        {
            if (string.IsNullOrEmpty(sActivePanel))
                return ;

            if (Util.IsInvokeReadyAndNeeded(panel_ActiveComponent))
            {
                // We're dealing with a worker thread, so let's leverage the UI thread to attain
                // some level of thread safety.
                DelegateSB dMethod = new DelegateSB(setActivePanel);
                Object[] parameters = new object[] { sActivePanel, bForceRefresh };
                panel_ActiveComponent.Invoke(dMethod, parameters);
                return;
            }

            // This check runs before the lock is taken, on the UI thread.
            if (ActivePanelName.Equals(sActivePanel) && (bForceRefresh == false) && (isPanelShown))
            {
                // We don't need to refresh and the panel's already being shown;
                return;
            }
                        
            BriroDor.Panels.OSCPanels oscNewPanel;
            long lLicenseState;
            
            // Held from building the new panel until both statics are updated, so IsOpened and
            // Dispose never see them midway through.
            Monitor.Enter(oLockUI);
            try
            {
            try
            {
                if ("Main_MainPage".Equals(sActivePanel))
                {
                    oscNewPanel = new OverviewPanel();
                }
                else if ("Uf".Equals(sActivePanel))
                {
                    // The agent is asked again only when the cached state equals 2. The choice
                    // below reads the cached property after that call, not the out value. Only a
                    // cached state of 1 gives the activated view.
                    if(AgentMonitor.LastCheckedLicenseState == 2)
                    {
                        AgentMonitor.Instance.GetLicenseState(out lLicenseState);
                    }

                    if(AgentMonitor.LastCheckedLicenseState == 1) 
                    {
                        oscNewPanel = new UrlFilteringActivated();
                    }
                    else
                    {
                        oscNewPanel = new URLFilteringPanel();
                    }
                }
                else if ("Uf_Activated".Equals(sActivePanel))
                {
                    oscNewPanel = new UrlFilteringActivated();
                }
                else if ("Uf_License".Equals(sActivePanel))
                {
                    oscNewPanel = new URLFilteringPanel();
                }
                else if ("Uf_About_SecureSurf".Equals(sActivePanel))
                {
                    //Intentionally using dummy panel as a placeholder
                    //to display the AboutUrl Filtering UX elements.
                    oscNewPanel = new BlankPanel();
                }
                else if ("Err_ServiceNotResponding".Equals(sActivePanel))
                {
                    oscNewPanel = new ServiceNotResponding();
                }
                else
                {
                   oscNewPanel = new BlankPanel();
                }


            }
            catch (HostNotRunningException)
            {
                // A host that is not running during panel construction is shown as the error page.
                // The requested name is still recorded, and isPanelShown stays false so a later
                // request retries.
                oscNewPanel = new ServiceNotResponding();
            }
            catch (CancelException)
            {
                // A cancelled construction leaves the old panel, its title and the stored name
                // untouched. The finally block still releases the lock.
                return ;

            }
            
 

            // Only prefixes "Main" and "Uf" change the title. Every other panel, including the
            // error page, keeps whatever title was set before. The panel taken away is disposed.
            while (panel_ActiveComponent.Controls.Count > 0)
                panel_ActiveComponent.Controls[0].Dispose();

            if(sActivePanel.StartsWith("Main"))
            {
                aalPanelTitle.Text = LocalizedRM.Strings[5];

            }else if(sActivePanel.StartsWith("Uf"))
            {
                aalPanelTitle.Text = LocalizedRM.Strings[6];

            }

            
            // The new panel takes the content area's full current size.
            oscNewPanel.Size = new Size(panel_ActiveComponent.Width, panel_ActiveComponent.Height);
            oscNewPanel.Dock = DockStyle.Left;
            // From the first swap onward the content panel carries this configured name instead of
            // its designer name.
            panel_ActiveComponent.Name = Configuration.CONTROL_ACTIVEPANEL_NAME;
            panel_ActiveComponent.Controls.Add(oscNewPanel);
            
            // Recorded only after the new panel has been added. An exception earlier in the swap
            // therefore leaves the previous name in place. The error page in place of the panel
            // does not count as shown, so asking for the same panel again tries it anew.
            ActivePanelName = sActivePanel;
            isPanelShown = !(oscNewPanel is ServiceNotResponding);

            }
            finally
            {
                Monitor.Exit(oLockUI);
            }
           
        }
        
        /// <summary>
        /// Clears both static flags under the lock before releasing components, so IsOpened turns
        /// false and the next GUI rebuilds its panel. ActivePanelName is kept on purpose, so the
        /// next window reopens it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Monitor.Enter(oLockUI);
            try
            {
                isOpened = false;
                isPanelShown = false;
            }
            finally
            {
                Monitor.Exit(oLockUI);
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }



        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel_Menu = new System.Windows.Forms.Panel();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.panel_ActiveComponent = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // panel_Menu
            // 
            this.panel_Menu.BackColor = System.Drawing.Color.Transparent;
            this.panel_Menu.ForeColor = System.Drawing.SystemColors.ControlText;
            this.panel_Menu.Location = new System.Drawing.Point(0, 80);
            this.panel_Menu.Name = "panel_Menu";
            this.panel_Menu.Size = new System.Drawing.Size(140, 350);
            this.panel_Menu.TabIndex = 32;
            // 
            // panel_ActiveComponent
            // 
            this.panel_ActiveComponent.BackColor = System.Drawing.Color.Transparent;
            this.panel_ActiveComponent.Location = new System.Drawing.Point(161, 70);
            this.panel_ActiveComponent.Name = "panel_ActiveComponent";
            this.panel_ActiveComponent.Size = new System.Drawing.Size(583, 360);
            this.panel_ActiveComponent.TabIndex = 33;
            // 
            // GUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.FromArgb(242, 242, 242);
            this.ClientSize = new System.Drawing.Size(765, 430);
            this.Controls.Add(this.panel_ActiveComponent);
            this.Controls.Add(this.panel_Menu);
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(800, 560);
            this.MinimumSize = new System.Drawing.Size(393, 270);
            this.Name = "GUI";
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Designer size is 140x350. The accordion, the edge tiles and the bottom buttons are all
        /// sized or positioned from it.
        /// </summary>
        private System.Windows.Forms.Panel panel_Menu;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        /// <summary>
        /// Holds only the current panel. setActivePanel disposes every child before adding the next
        /// one.
        /// </summary>
        private System.Windows.Forms.Panel panel_ActiveComponent;
        private System.ComponentModel.IContainer components;
    }
}
