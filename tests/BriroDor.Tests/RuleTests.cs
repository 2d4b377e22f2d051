/*
 * Tests the rules the jobs rest on, one rule or error path each, mostly beneath the windows. Where
 * a reply must be exact, FakeService takes over a service's pipe, answering each message with a
 * value the test sets just before the call and recording what was sent. The real service then
 * stays halted until a later test starts it. No constructor starts the services, so each test that
 * needs one runs it itself, and private members are reached by reflection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BriroDor.Components;
using BriroDor.Panels;
using NamedPipe;
using WelsaRex;
using Xunit;

namespace BriroDor.Tests
{
    /// <summary>
    /// The rules and error paths the jobs rest on.
    /// </summary>
    [Collection("services")]
    public class RuleTests
    {
        [Fact]
        public void AgentMessagesAreJoinedAndSplitByTheDelimiter()
        {
            string sMessage;
            // Encode joins the command name and arguments with {|}; UserAuthenticate with two
            // arguments is refused and leaves the message empty.
            Assert.True(AgentInterpreter.Encode(out sMessage, AgentInterpreter.Commands.CMD_UNAUTHORIZEUSER, new string[] { "a", "b" }));
            Assert.Equal("UnauthorizeUser{|}a{|}b", sMessage);
            Assert.False(AgentInterpreter.Encode(out sMessage, AgentInterpreter.Commands.CMD_USERAUTHENTICATE, new string[] { "u", "p" }));
            Assert.Equal("", sMessage);

            List<string> lFields;
            // Decode drops empty fields, so 1{|}{|}x gives two fields, and a message holding only
            // the delimiter gives false.
            Assert.True(AgentInterpreter.Decode("1{|}{|}x", out lFields));
            Assert.Equal(new string[] { "1", "x" }, lFields);
            Assert.False(AgentInterpreter.Decode("{|}", out lFields));
        }

        [Fact]
        public void AgentRepliesAreReadByTheirRules()
        {
            string sReply = null, sReceived = null;
            using (new FakeService("UFAgentMon", m => { sReceived = m; return sReply; }))
            {
                string s, sResult, sReason;
                // sReply is read as each message arrives, so setting it scripts the next call: 1
                // with a URL gives true and the URL, 2 gives false, and 1 alone or an unknown code
                // such as 7 throws BadCommunicationException.
                sReply = "1{|}https://api.example";
                Assert.True(AgentMonitor.Instance.IsApiUrlUserDefined(out s));
                Assert.Equal("https://api.example", s);
                sReply = "2";
                Assert.False(AgentMonitor.Instance.IsApiUrlUserDefined(out s));
                sReply = "1";
                Assert.Throws<BadCommunicationException>(() => AgentMonitor.Instance.IsApiUrlUserDefined(out s));
                sReply = "7";
                Assert.Throws<BadCommunicationException>(() => AgentMonitor.Instance.IsApiUrlUserDefined(out s));

                // 0 with a name gives true and the name; a bare 0 gives false.
                sReply = "0{|}bob";
                Assert.True(AgentMonitor.Instance.GetAuthentication(out s));
                Assert.Equal("bob", s);
                sReply = "0";
                Assert.False(AgentMonitor.Instance.GetAuthentication(out s));

                sReceived = null;
                // An empty password is refused with UF_G_INVALID_PARAM before anything is sent, as
                // the null sReceived shows; a reply whose code is not a number gives the same
                // code.
                Assert.Equal(AgentMonitor.UF_G_INVALID_PARAM, AgentMonitor.Instance.UserAuthenticate("u", "", "key", out sResult, out sReason));
                Assert.Null(sReceived);
                sReply = "x{|}y";
                Assert.Equal(AgentMonitor.UF_G_INVALID_PARAM, AgentMonitor.Instance.UserAuthenticate("u", "p", "key", out sResult, out sReason));
                sReply = "58{|}404{|}User Not Found";
                // The code is returned and the next two fields come back as result and reason; the
                // message sent begins with user and password and ends with the key.
                Assert.Equal(58, AgentMonitor.Instance.UserAuthenticate("u", "p", "key", out sResult, out sReason));
                Assert.Equal("404", sResult);
                Assert.Equal("User Not Found", sReason);
                Assert.StartsWith("UserAuthenticate{|}u{|}p{|}", sReceived);
                Assert.EndsWith("{|}key", sReceived);
            }
        }

        [Fact]
        public void EseRepliesAreSplitAndFallBackToDefaults()
        {
            string sReply = null;
            using (new FakeService("EseService", m => sReply))
            {
                string[] saArgs = new string[0];
                // UpdateCheck returns the first field as the code and puts the rest in saArgs.
                sReply = "0{|}a{|}b";
                Assert.Equal(0, ESE.UpdateCheck(ref saArgs));
                Assert.Equal(new string[] { "a", "b" }, saArgs);
                sReply = "0";
                Assert.False(ESE.IsTrayIconEnabled());
                sReply = "de-DE";
                Assert.Equal("de-DE", ESE.GetLanguage());

                // An empty reply falls back to the defaults: 50 from both update calls, tray icon
                // on, startup off; once the fake is gone and nothing serves the pipe, the call
                // throws HostNotRunningException.
                sReply = "";
                Assert.Equal(50, ESE.UpdateCheck(ref saArgs));
                Assert.Equal(50, ESE.UpdateInstall());
                Assert.True(ESE.IsTrayIconEnabled());
                Assert.False(ESE.IsWindowsStartupEnabled());
            }
            Assert.Throws<HostNotRunningException>(() => ESE.IsTrayIconEnabled());
        }

        [Fact]
        public void SettingsWriteOnlyAChange()
        {
            List<string> lReceived = new List<string>();
            Services.Run("UFAgentMon");
            using (new FakeService("EseService", m => { lReceived.Add(m); return "1"; }))
            using (ConfigureUI configure = new ConfigureUI())
            {
                // The fake answers 1 to every message, so the box starts checked; two clicks turn
                // it back, so applying must send nothing beyond the first read.
                Assert.True(((CheckBox)configure.Controls.Find("cbStartOnLogin", true)[0]).Checked);
                Control aalStartOnLogin = configure.Controls.Find("aalStartOnLogin", true)[0];
                Ui.Click(aalStartOnLogin);
                Ui.Click(aalStartOnLogin);
                Ui.Call(configure, "applyChanges");
                Assert.Equal(new string[] { "IsWindowsStartupEnabled" }, lReceived);
            }
        }

        /// <summary>
        /// Each row gives the code and reason the agent returned and the index into
        /// LocalizedRM.Strings that the message must equal; 403 and 404 pick their text by reason,
        /// with 28 and 29 for a reason not listed, and the non-numeric 5x0 gives 33.
        /// </summary>
        [Theory]
        [InlineData("400", "", 20)]
        [InlineData("401", "", 32)]
        [InlineData("403", "License Not Enabled", 25)]
        [InlineData("403", "User Not Enabled", 34)]
        [InlineData("403", "Subscription Not Enabled", 30)]
        [InlineData("403", "Forbidden", 28)]
        [InlineData("404", "License Not Found", 26)]
        [InlineData("404", "User Not Found", 35)]
        [InlineData("404", "Subscription Not Found", 31)]
        [InlineData("404", "Gone", 29)]
        [InlineData("500", "Problem Encountered During Computer Add", 22)]
        [InlineData("500", "", 23)]
        [InlineData("5x0", "", 33)]
        public void HttpCodesGiveTheirMessages(string sCode, string sReason, int iText)
        {
            Assert.Equal(LocalizedRM.Strings[iText], translate(sCode, sReason));
        }

        [Fact]
        public void HttpCodesWithoutTheirOwnTextCarryTheReason()
        {
            // A 500 with an unlisted reason gives string 24 formatted with the reason; an unlisted
            // code gives string 27 followed by reason and code in brackets, here [Teapot 418].
            Assert.Equal(string.Format(LocalizedRM.Strings[24], "Disk full"), translate("500", "Disk full"));
            Assert.Equal(LocalizedRM.Strings[27] + " [Teapot 418]", translate("418", "Teapot"));
        }

        private static string translate(string sCode, string sReason)
        {
            using (URLFilteringPanel panel = new URLFilteringPanel())
            {
                return (string)Ui.Call(panel, "translateHttpCodeToAuthenticationErrorMessage", sCode, sReason);
            }
        }

        [Fact]
        public void UrlFilteringPanelFollowsTheLicenceState()
        {
            // The private static field holding the last licence state is set directly: unknown,
            // with the agent halted, gives ServiceNotResponding, and invalid gives
            // URLFilteringPanel after RefreshPanel although the agent is still halted.
            FieldInfo fiState = typeof(AgentMonitor).GetField("_lastCheckedLicenseState", BindingFlags.NonPublic | BindingFlags.Static);
            Services.Halt("UFAgentMon");
            fiState.SetValue(null, AgentMonitor.UF_LICENSESTATE_UNKNOWN);
            using (GUI gui = Ui.OpenGui())
            {
                gui.ShowEx("Uf");
                Assert.IsType<ServiceNotResponding>(Ui.ActivePanel(gui));

                fiState.SetValue(null, (long)BrowserControl.E_LICENSE_STATUS.LICENSE_STATUS_INVALID);
                gui.RefreshPanel();
                Assert.IsType<URLFilteringPanel>(Ui.ActivePanel(gui));
            }
        }

        [Fact]
        public void MenuKeepsOneEntryOpen()
        {
            Accordion accordion = new Accordion();
            Expander exA = new Expander(), exB = new Expander();
            Bitmap bitmap = new Bitmap(100, 30);
            ExpanderHelper.CreateExpander(exA, "A", "a", Color.White, bitmap, bitmap, null, 0, 0, null);
            ExpanderHelper.CreateExpander(exB, "B", "b", Color.White, bitmap, bitmap, null, 0, 0, null);
            ExpanderHelper.AddMenuItem(exB, "Item", "b1");
            accordion.Add(exA);
            accordion.Add(exB);
            // exB starts at 30, the height of the images given to the collapsed exA.
            Assert.Equal(30, exB.Top);

            accordion.ToggleExpander("a");
            Assert.True(exA.Expanded);
            // Opening b closes a, and the open expander grows just to the bottom of its menu item
            // b1.
            accordion.ToggleExpander("b");
            Assert.True(exB.Expanded);
            Assert.False(exA.Expanded);
            Assert.Equal(exB.Controls["b1"].Bottom, exB.Height);

            bool bHeaderClicked = false;
            exB.HeaderClicked += (sender, ea) => { bHeaderClicked = true; };
            // A click on the header's first child raises HeaderClicked and leaves an already open
            // expander open.
            Ui.Click(exB.Header.Controls[0]);
            Assert.True(exB.Expanded);
            Assert.True(bHeaderClicked);
        }

        [Fact]
        public void HomeHealthCheckEndsWithItsPanel()
        {
            Services.Run("EseService");
            // Each agent answer takes 200 ms: 0 to IsLicensed, 2{|}x to anything else. After four
            // panels are made and disposed at once and 1.5 s pass, the process may hold at most
            // two threads more than before, so each panel's check must end along with its panel.
            using (new FakeService("UFAgentMon", m => { Thread.Sleep(200); return m.StartsWith("IsLicensed") ? "0" : "2{|}x"; }))
            {
                int iThreads = Process.GetCurrentProcess().Threads.Count;
                for (int i = 0; i < 4; i++)
                {
                    new OverviewPanel().Dispose();
                }
                Thread.Sleep(1500);
                Assert.InRange(Process.GetCurrentProcess().Threads.Count, 0, iThreads + 2);
            }
        }

        [Fact]
        public void TipWindowFitsItsText()
        {
            using (Form form = new Form())
            using (CustomToolTip tip = new CustomToolTip())
            {
                Label label = new Label();
                form.Controls.Add(label);
                form.Show();
                tip.ToolTipTitle = "Forgot your password?";
                tip.SetToolTip(label, "A short tip");
                PopupEventArgs pea = new PopupEventArgs(label, label, false, new Size(500, 500));
                // OnPopup is found by its (object, PopupEventArgs) signature and invoked with a
                // proposed 500 by 500 size; the size it sets must fit the short text, 50 to 300
                // wide and 10 to 80 high.
                typeof(CustomToolTip).GetMethod("OnPopup", BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof(object), typeof(PopupEventArgs) }, null).Invoke(tip, new object[] { tip, pea });
                Assert.InRange(pea.ToolTipSize.Width, 50, 300);
                Assert.InRange(pea.ToolTipSize.Height, 10, 80);
            }
        }

        [Fact]
        public void PipeClientGivesUpWithoutAServer()
        {
            NamedPipeClient npc = new NamedPipeClient();
            byte[] abResponse;
            uint dwSize;
            // A name without the \\.\pipe\ prefix counts as invalid, and a full path with no
            // server as no connection; sending before a connection is an invalid call, and
            // receiving gives an empty string and size 0.
            Assert.Equal(NPCode.NP_ERR_INVALIDARGS, npc.Connect("WA_NoSuchPipe"));
            Assert.Equal(NPCode.NP_ERR_NOCONNECTION, npc.Connect("\\\\.\\pipe\\WA_NoSuchPipe"));
            Assert.Equal(NPCode.NP_ERR_INVALIDCALL, npc.SendMessage("IsLicensed"));
            Assert.Equal("", npc.ReceiveMessageSynch(out abResponse, out dwSize));
            Assert.Equal(0u, dwSize);
        }

        [Fact]
        public void TableHasEveryTextAndFallsBackToEnglish()
        {
            // Loading the unknown culture xx-XX must still leave text at every index from 0 to 88
            // except 17, 64, 68 and 69.
            LocalizedRM.Load("xx-XX");
            for (int i = 0; i <= 88; i++)
            {
                if (Array.IndexOf(new int[] { 17, 64, 68, 69 }, i) < 0)
                    Assert.False(string.IsNullOrEmpty(LocalizedRM.Strings[i]), "no text " + i);
            }
        }
    }
}
