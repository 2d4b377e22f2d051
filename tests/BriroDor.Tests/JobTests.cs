/*
 * Tests whole jobs of the program on the test thread against the two service programs, from
 * opening the main window to activating a licence, checking for updates and changing settings.
 * Several tests halt a service midway to reach its error path. xUnit makes a new instance for each
 * test, so the constructor brings both services back up before the next test. Windows are driven
 * through Ui, which pumps the message loop where answers arrive later.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BriroDor.Components;
using BriroDor.Panels;
using WelsaRex;
using Xunit;

namespace BriroDor.Tests
{
    /// <summary>
    /// One test a job, through the program's own classes and the stand-in services of stubs/.
    /// </summary>
    [Collection("services")]
    public class JobTests
    {
        public JobTests()
        {
            Services.Run("EseService");
            Services.Run("UFAgentMon");
        }

        [Fact]
        public void StartOpensTheMainWindowOnHome()
        {
            Ui.ForgetPanel();
            SystemTray tray = new SystemTray();
            try
            {
                // The second Open must reuse the window the first one made, which Assert.Single
                // checks below.
                tray.Open();
                tray.Open();

                GUI gui = GUI.GetInstance();
                Assert.True(GUI.IsOpened);
                Assert.Equal("Main_MainPage", GUI.ActivePanelName);
                Assert.IsType<OverviewPanel>(Ui.ActivePanel(gui));
                Assert.Equal(LocalizedRM.Strings[67], gui.Text);
                Assert.Single(Application.OpenForms.OfType<GUI>());
            }
            finally
            {
                // Exit runs even when an assertion fails, so no tray or window is left for the
                // next test.
                tray.Exit();
            }
            Assert.False(GUI.IsOpened);
        }

        [Fact]
        public void HomeShowsTheAgentsAnswers()
        {
            using (GUI gui = Ui.OpenGui())
            {
                Control panel = Ui.ActivePanel(gui);
                AntiAliasedLabel aalUfStatus = Ui.Find<AntiAliasedLabel>(panel, "aalUfStatus");
                // The status label is filled in later, so the loop is pumped until it shows string
                // 4; the other labels then reflect the agent's answers of no licence and filter
                // off.
                Ui.PumpUntil(() => aalUfStatus.Text == LocalizedRM.Strings[4]);
                Assert.Equal(LocalizedRM.Strings[10], Ui.Find<AntiAliasedLabel>(panel, "aalValueLicensee").Text);
                Assert.Equal(LocalizedRM.Strings[12], Ui.Find<AntiAliasedLabel>(panel, "aalOverallStatus").Text);
            }
        }

        [Fact]
        public void MenuEntriesSwitchThePanel()
        {
            using (GUI gui = Ui.OpenGui())
            {
                Control home = Ui.ActivePanel(gui);
                // Handler count before switching panels; it must be the same after coming home, so
                // each panel that goes away has detached from the updater.
                int iHandlers = Ui.UpdateHandlers();
                foreach (string sName in new string[] { "Uf", "Ese", "Main_MainPage" })
                {
                    Control header = gui.Controls.Find(sName, true)[0];
                    // Clicking the first child of a header makes that entry's panel active and
                    // expands the Expander holding the header.
                    Ui.Click(header.Controls[0]);
                    Assert.Equal(sName, GUI.ActivePanelName);
                    Assert.True(((Expander)header.Parent).Expanded);
                }
                Assert.IsType<OverviewPanel>(Ui.ActivePanel(gui));
                // Coming home builds a new OverviewPanel, so the first one must be disposed, and
                // Uf must have closed when another entry opened.
                Assert.True(home.IsDisposed);
                Assert.Equal(iHandlers, Ui.UpdateHandlers());
                Assert.False(((Expander)gui.Controls.Find("Uf", true)[0].Parent).Expanded);

                Ui.Click(gui.Controls.Find("Uf", true)[0].Controls[0]);
                Assert.IsType<URLFilteringPanel>(Ui.ActivePanel(gui));
                Ui.Click(gui.Controls.Find("Ese", true)[0].Controls[0]);
                Assert.IsType<BlankPanel>(Ui.ActivePanel(gui));
            }
        }

        [Fact]
        public void LicenceActivationReportsEmptyFieldsAndTheAgentsRefusal()
        {
            using (GUI gui = Ui.OpenGui())
            {
                gui.ShowEx("Uf");
                Control panel = Ui.ActivePanel(gui);
                Ui.Find<TextBox>(panel, "tbInputLicense").Text = "0000-1111";
                Ui.Find<TextBox>(panel, "tbInputUsername").Text = "alice";
                TransparentControl tcActivate = Ui.Find<TransparentControl>(panel, "tcActivateLicense");

                // With the password still empty, the click reports string 21 at once, without
                // pumping.
                Ui.Click(tcActivate);
                Assert.Equal(LocalizedRM.Strings[21], Ui.Find<AntiAliasedLabel>(panel, "aalProgress").Text);

                Ui.Find<TextBox>(panel, "tbInputPassword").Text = "secret";
                Ui.Click(tcActivate);
                // The button stays disabled while the agent is asked; the service program refuses
                // with 58, 403 and License Not Enabled, shown as string 25, and the password is
                // cleared.
                Assert.False(tcActivate.Enabled);
                Ui.PumpUntil(() => tcActivate.Enabled);
                Assert.Equal(LocalizedRM.Strings[25], Ui.Find<AntiAliasedLabel>(panel, "aalProgress").Text);
                Assert.Equal("", Ui.Find<TextBox>(panel, "tbInputPassword").Text);

                // With the agent halted, the activation must end on ServiceNotResponding, and a
                // second later no form holding a control named lcInProgress may be left open.
                Services.Halt("UFAgentMon");
                Ui.Find<TextBox>(panel, "tbInputPassword").Text = "secret";
                Ui.Click(tcActivate);
                Ui.PumpUntil(() => Ui.ActivePanel(gui) is ServiceNotResponding);
                Thread.Sleep(1000);
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f.Controls.Find("lcInProgress", false).Length > 0);
            }
        }

        [Fact]
        public void UpdateCheckEndsWithTheServicesAnswer()
        {
            UpdateEventArgs ueaLast = null;
            Updater.UpdateProgressHandler handler = (sender, uea) => { ueaLast = uea; };
            Updater.Instance.UpdateProgressEvent += handler;
            try
            {
                Updater.Instance.CheckForUpdates();
                // The service program answers CheckForUpdates with 110, which must come out as the
                // Unlicensed code and message; with EseService halted, the next check must end
                // with the failed message.
                Ui.PumpUntil(() => !ueaLast.bInProgress);
                Assert.Equal((int)Enums.ESEReturnCodes.Unlicensed, ueaLast.iReturnCode);
                Assert.Equal(Updater.sDialogMsg_Unlicensed, ueaLast.sMessage);

                Services.Halt("EseService");
                Updater.Instance.CheckForUpdates();
                Ui.PumpUntil(() => !ueaLast.bInProgress);
                Assert.Equal(Updater.sDialogMsg_Failed, ueaLast.sMessage);
            }
            finally
            {
                // Removed even on failure, as Updater.Instance lives for the whole run and
                // MenuEntriesSwitchThePanel counts its handlers.
                Updater.Instance.UpdateProgressEvent -= handler;
            }
        }

        [Fact]
        public void AboutBoxShowsTheProductVersion()
        {
            using (AboutBox about = new AboutBox())
            {
                about.Show();
                Assert.Equal(string.Format(LocalizedRM.Strings[71], typeof(GUI).Assembly.GetName().Version), Ui.Find<AntiAliasedLabel>(about, "aalVersion").Text);
                Assert.Equal(LocalizedRM.Strings[65], about.Text);
            }
        }

        [Fact]
        public void StartWithWindowsChangesOnlyOnOk()
        {
            // The service program keeps this setting while it runs, so both rounds start with it
            // off.
            ESE.DisableWindowsStartup();
            // Each round toggles the check box through its label, then presses the button whose
            // text is string 73 or 74; only 74 may keep the change.
            foreach (int iButton in new int[] { 73, 74 })
            {
                using (ConfigureUI configure = new ConfigureUI())
                {
                    configure.Show();
                    Assert.False(Ui.Find<CheckBox>(configure, "cbStartOnLogin").Checked);
                    Ui.Click(Ui.Find<AntiAliasedLabel>(configure, "aalStartOnLogin"));
                    Ui.Click(configure.Controls.Cast<Control>().First(c => c.Text == LocalizedRM.Strings[iButton]));
                }
                Assert.Equal(iButton == 74, ESE.IsWindowsStartupEnabled());
            }
        }

        [Fact]
        public void StoppedServiceGivesTheErrorPage()
        {
            Services.Halt("UFAgentMon");
            using (GUI gui = Ui.OpenGui())
            {
                // The agent was halted before the window opened, so home shows
                // ServiceNotResponding; once the agent runs again, clicking home must rebuild the
                // OverviewPanel.
                Assert.Equal("Main_MainPage", GUI.ActivePanelName);
                Assert.IsType<ServiceNotResponding>(Ui.ActivePanel(gui));

                Services.Run("UFAgentMon");
                Ui.Click(gui.Controls.Find("Main_MainPage", true)[0].Controls[0]);
                Assert.IsType<OverviewPanel>(Ui.ActivePanel(gui));
            }
        }
    }
}
