using System;
using System.Diagnostics;
using System.Windows.Forms;

using BriroDor.Components;

namespace BriroDor
{
    /// <summary>
    /// The program's start and its tray icon, whose menu opens the main window or ends the
    /// program. It also shows the progress and the outcome of update checks and installs.
    /// </summary>
    public class SystemTray
    {
        private NotifyIcon niTrayIcon;
        private Waitress wUpdates = new Waitress();
        private bool bInstalling = false;
        private IAsyncResult arProgress = null;

        [STAThread]
        static void Main()
        {
            if (Util.IsGuiAlreadyRunning(Process.GetCurrentProcess().ProcessName))
                return;

            try
            {
                LocalizedRM.Load(ESE.GetLanguage());
            }
            catch (HostNotRunningException)
            {
            }

            Application.EnableVisualStyles();
            SystemTray systemTray = new SystemTray();
            try
            {
                ESE.SignalGuiIsAvailable();
            }
            catch (HostNotRunningException)
            {
            }
            systemTray.Open();
            Application.Run();
        }

        public SystemTray()
        {
            niTrayIcon = new NotifyIcon();
            niTrayIcon.Icon = Configuration.ICON_TRAYICON_JALRIDEX;
            niTrayIcon.Text = LocalizedRM.Strings[67];
            niTrayIcon.ContextMenu = new ContextMenu(new MenuItem[]
            {
                new MenuItem(LocalizedRM.Strings[14], (sender, ea) => { Open(); }),
                new MenuItem(LocalizedRM.Strings[15], (sender, ea) => { Exit(); })
            });
            niTrayIcon.DoubleClick += (sender, ea) => { Open(); };
            try
            {
                niTrayIcon.Visible = ESE.IsTrayIconEnabled();
            }
            catch (HostNotRunningException)
            {
                niTrayIcon.Visible = true;
            }

            Updater.Instance.UpdateProgressEvent += new Updater.UpdateProgressHandler(onUpdateProgressEvent);
            wUpdates.YesOrNoOrderReady += (order) =>
            {
                if (order.yesOrNo)
                {
                    bInstalling = true;
                    Updater.Instance.InstallUpdates();
                }
            };
        }

        /// <summary>
        /// Shows the main window, or brings the open one forward. Without a tray icon, closing the
        /// window ends the program.
        /// </summary>
        public void Open()
        {
            if (GUI.IsOpened)
            {
                GUI gui = GUI.GetInstance();
                gui.WindowState = FormWindowState.Normal;
                gui.Activate();
                return;
            }

            GUI guiNew = new GUI();
            guiNew.FormClosed += (sender, ea) =>
            {
                if (!niTrayIcon.Visible)
                    Application.Exit();
            };
            guiNew.Show();
        }

        public void Exit()
        {
            niTrayIcon.Visible = false;
            Application.Exit();
        }

        /// <summary>
        /// Waitress's windows block until closed, and the first event comes on the thread that
        /// asked for the check, so each window is shown from a pool thread.
        /// </summary>
        private void onUpdateProgressEvent(object sender, UpdateEventArgs uea)
        {
            string sCaption = LocalizedRM.Strings[67];

            if (uea.bInProgress)
            {
                arProgress = new DelegateSS(wUpdates.ShowProgress).BeginInvoke(uea.sMessage, sCaption, null, null);
                return;
            }

            // A quick answer can come before the progress window is up, so it is closed until the
            // call that shows it returns.
            while (arProgress != null && !arProgress.AsyncWaitHandle.WaitOne(100))
            {
                wUpdates.CloseProgress();
            }
            if (uea.iReturnCode == (int)Enums.ESEReturnCodes.Success && !bInstalling)
            {
                new DelegateSSI(wUpdates.GetOrder).BeginInvoke(Updater.sDialogMsg_Available, sCaption, 0, null, null);
            }
            else if (!string.IsNullOrEmpty(uea.sMessage))
            {
                new DelegateSS(wUpdates.SaySomething).BeginInvoke(uea.sMessage, sCaption, null, null);
            }
            bInstalling = false;
        }
    }
}
