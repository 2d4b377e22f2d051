using System;
using System.Threading;
using System.Windows.Forms;

using BriroDor;

namespace BriroDor
{
    /// <summary>
    /// The Update class encapsulates all the components necessary to facilitate the retrieval and process of
    /// ESE definitions and re-initialization along with exposing events to allow for the updating of the
    /// user interface and other components.
    /// 
    /// This implementation, as well as the UpdateEventArgs class could potentially expand to be shared by
    /// multiple product types.
    /// </summary>
    internal sealed class Updater
    {
		#region StaticStrings
		public static string sDialogMsg_Unlicensed = LocalizedRM.Strings[59];
		public static string sDialogMsg_CheckAlreadyInProgress = LocalizedRM.Strings[55];
		public static string sDialogMsg_UpToDate = LocalizedRM.Strings[61];
		public static string sDialogMsg_Failed = LocalizedRM.Strings[57];
		public static string sDialogMsg_InstallFailed = LocalizedRM.Strings[72];
		public static string sDialogMsg_UpdateAlreadyInProgress = LocalizedRM.Strings[60];
		public static string sDialogMsg_UpdateInProgress = LocalizedRM.Strings[70];
		public static string sDialogMsg_DownloadInProgress = LocalizedRM.Strings[56];
		public static string sDialogMsg_Available = LocalizedRM.Strings[53];
		public static string sDialogMsg_PromptCheck = LocalizedRM.Strings[58];
		#endregion

        /// <summary>
        /// The private constructor together with Instance makes Updater a process-wide singleton.
        /// </summary>
        private Updater() { }

        private static Updater instance = null;
        private static readonly object oLock = new object();

        public static Updater Instance
        {
            get
            {
                // The lock keeps two threads from each creating an instance on first access.
                lock ( oLock )
                {
                    if ( instance == null ) instance = new Updater();
                    return instance;
                }
            }
        }

        /// <summary>
        /// Backing delegate for UpdateProgressEvent; handlers run on whichever thread raises the
        /// event, which is the worker thread when a check or install finishes.
        /// </summary>
        private UpdateProgressHandler UpdateProgress;

        /// <summary>
        /// Initiates the process of checking for updates asynchronously.
        /// 
        /// The intended usage is binding UpdateProgressEvent and then calling this function
        /// </summary>
        public void CheckForUpdates()
        {
            // The in-progress notice is raised synchronously on the caller's thread before the
            // worker starts, so handlers always see it before the result.
            UpdateEventArgs uea = new UpdateEventArgs(0, true, LocalizedRM.Strings[54]);
            this.RaiseUpdateProgressEvent(uea);

            ThreadStart ts = new ThreadStart(this.thread_UpdateCheck);
            Thread thread = new Thread(ts);
            thread.Start();
        }

        /// <summary>
        /// Raises the UpdateProgress event
        /// </summary>
        public void RaiseUpdateProgressEvent(UpdateEventArgs uea)
        {
            // Copying the delegate to a local first keeps a handler removed on another thread from
            // leaving a null between the check and the call.
            UpdateProgressHandler handler = UpdateProgress;
            if (handler != null)
            {
                handler(this, uea);
            }
        }

        private void thread_UpdateCheck()
        {
            string s = "";
            string[] saRawData = new string[] {};
            // Starts as a failure code so a HostNotRunningException, which leaves iRet untouched,
            // is reported through the default branch as a failed check.
            int iRet = (int)Enums.ESEReturnCodes.UpdateCheckFail;

            try
            {
                iRet = Components.ESE.UpdateCheck(ref saRawData);
            }
            catch (HostNotRunningException)
            {
            }

            switch (iRet)
            {
                case (int)Enums.ESEReturnCodes.Success:
                    // On success the message is the single string returned by UpdateCheck; any
                    // other count leaves it empty.
                    if (saRawData.Length == 1) s = saRawData[0];
                    break;
                case (int)Enums.ESEReturnCodes.Unlicensed:
                    s = Updater.sDialogMsg_Unlicensed;
                    break;
                case (int)Enums.ESEReturnCodes.UpdateAlreadyStarted:
                    s = Updater.sDialogMsg_CheckAlreadyInProgress;
                    break;
                case (int)Enums.ESEReturnCodes.UpToDate:
                    // The up-to-date text is a format string whose {0} receives the product
                    // version.
                    s = string.Format(Updater.sDialogMsg_UpToDate, Configuration.ProductVersion());
                    break;
                default:
                    s = Updater.sDialogMsg_Failed;
                    break;
            }

            UpdateEventArgs uea = new UpdateEventArgs(iRet, false, s);
            this.RaiseUpdateProgressEvent(uea);
        }

        /// <summary>
        /// Initiates the process of updating the ESE definitions and running serial-update asynchronously.
        /// 
        /// The intended usage is binding UpdateProgressEvent and then calling this function
        /// </summary>
        public void InstallUpdates()
        {
            UpdateEventArgs uea = new UpdateEventArgs(0, true, Updater.sDialogMsg_DownloadInProgress);
            this.RaiseUpdateProgressEvent(uea);

            ThreadStart ts = new ThreadStart(this.thread_UpdateInstall);
            Thread thread = new Thread(ts);
            thread.Start();
        }

        private void thread_UpdateInstall()
        {
            string s = "";
            // Defaults to UpdateInstallFail, so a host that is not running falls through to the
            // install failure message.
            int iRet = (int)Enums.ESEReturnCodes.UpdateInstallFail;

            try
            {
                iRet = Components.ESE.UpdateInstall();
            }
            catch (HostNotRunningException)
            {
            }

            switch (iRet)
            {
                case (int)Enums.ESEReturnCodes.Success:
                    // A successful install carries an empty message; handlers should act on
                    // iReturnCode.
                    s = "";
                    break;
                case (int)Enums.ESEReturnCodes.Unlicensed:
                    s = Updater.sDialogMsg_Unlicensed;
                    break;
                case (int)Enums.ESEReturnCodes.UpdateAlreadyStarted:
                    s = Updater.sDialogMsg_UpdateAlreadyInProgress;
                    break;
                default:
                    s = Updater.sDialogMsg_InstallFailed;
                    break;
            }

            UpdateEventArgs uea = new UpdateEventArgs(iRet, false, s);
            this.RaiseUpdateProgressEvent(uea);
        }

        /// <summary>
        /// Raised whenever an update check or install starts or finishes.
        /// </summary>
        public event UpdateProgressHandler UpdateProgressEvent { add { UpdateProgress += value; } remove { UpdateProgress -= value; } }

        /// <summary>
        /// An UpdateProgress event handler, using UpdateEventArgs.
        /// </summary>
        public delegate void UpdateProgressHandler(object sender, UpdateEventArgs uea);
    }

    /// <summary>
    /// The UpdateEventArgs class encapsulates event arguments pertaining to the Update class.
    /// 
    /// This implementation, as well as the Update class could potentially expand to be shared by
    /// multiple product types.
    /// </summary>
    public class UpdateEventArgs : EventArgs
    {
        /// <summary>
        /// iReturnCode - the return code of the most recently executed command
        /// -- compare to Enums.ESEReturnCodes
        /// -- for UpdateCheck the possible results are: UpdateCheckFail, Success, UpToDate, UpdateAlreadyStarted, Unlicensed
        /// -- for UpdateInstall the possible results are: UpdateInstallFail, Success, UpdateAlreadyStarted, Unlicensed
        /// $Warning :: iReturnCode is undefined if bInProgress is true
        /// </summary>
        public int iReturnCode;

        /// <summary>
        /// bInProgress - whether or not the command is still in progress
        /// </summary>
        public bool bInProgress;

        /// <summary>
        /// sMessage - any message associated with the specific context of the action
        /// Note: this message is only tangentially related to iReturnCode - they should be still be 
        /// evaluated independently
        /// </summary>
        public string sMessage;

        public UpdateEventArgs( int returnCode, bool inProgress, string message )
        {
            this.iReturnCode = returnCode;
            this.bInProgress = inProgress;
            this.sMessage = message;
        }
    }
}
