/*
 * Talks to the EseService Windows service from static methods. It checks and restarts the service
 * through the service controller, and sends bare command names over its named pipe. Query methods
 * block on one reply and split it on "{|}" with translate, reading the first field as a number;
 * send-only commands disconnect right after sending. Each public pipe method except
 * thread_GetLanguage calls AssertIsRunning outside its try, so a stopped service throws while pipe
 * failures become default results. Restarts run on a worker thread and report through
 * EseServiceEvent.
 */
using System;
using System.ServiceProcess;
using System.Threading;
using Microsoft.Win32;
using System.Collections.Generic;
using NamedPipe;
using BriroDor;

namespace BriroDor.Components
{
    internal sealed class ESE
    {
        #region DEFINES

        public const long ESESTATUS_SCANNING = -2;
        public const long ESESTATUS_ERR_SVCNOTRUNNING = -1;
        public const long ESESTATUS_OK = 0;
        public const long ESESTATUS_ALERT = 1;
        public const long ESESTATUS_WARNING = 2;
        public const long ESESTATUS_OFF = 3;

        public const long ESE_VERIFY_FAILED = 0;
        public const long ESE_VERIFY_DONE = 1;
        public const long ESE_VERIFY_INPROGRESS = 2;
        public const long ESE_VERIFY_DISABLED = 3;

        public const long ESE_G_UPTODATE = 100;
        public const long ESE_G_UPDATEALREADYSTARTED = 101;
        public const long ESE_G_102 = 102;
        public const long ESE_G_103 = 103;

        public const long ESE_G_LICENSEINVALID = 110;

        public const long ESE_G_120 = 120;

        public const long ESE_LICENSESTATE_VALID = 0;
        public const long ESE_LICENSESTATE_OUTOFTOKENS = 1;
        public const long ESE_LICENSESTATE_TRIALEXPIRED = 2;
        public const long ESE_LICENSESTATE_EXPIRED = 3;
        public const long ESE_LICENSESTATE_UNKNOWN = 4;

        /// <summary>
        /// Every pipe call in this class uses this path, and no encoding is set on these clients.
        /// </summary>
        private const string SERVICE_PIPE_NAME = "\\\\.\\pipe\\WA_ESE_NamedPipe";
        private const string GEARS_SOFTWARE_KEY_PATH = "SOFTWARE\\JALRIDEX\\GEARS";
        /// <summary>
        /// Milliseconds GetLanguage waits for the pipe reply, which is 60 seconds.
        /// </summary>
        private const int SERVICE_TIMEOUT = 60000;

        #endregion

        #region NESTED TYPES

        public delegate void EseServiceHandler(object sender, ToggleEventArgs tea);

        #endregion // END NESTED TYPES
        
        #region EVENTS

        /// <summary>
        /// A public static delegate field rather than an event, so any code can replace it or
        /// invoke it directly.
        /// </summary>
        public static EseServiceHandler EseServiceEvent = null;
        
        #endregion // END EVENTS

        #region CONSTRUCTOR

        private ESE()
        {
        }

        #endregion // END CONSTRUCTOR

        /// <summary>
        /// Throws HostNotRunningException when the service is stopped, paused or unreadable. Unlike
        /// IsRunning, it never starts the service.
        /// </summary>
        public static void AssertIsRunning()
        {
            Boolean bRunning = true;
            try
            {
                ServiceController oScEse = new ServiceController("EseService");
                if (oScEse == null)
                    bRunning = false;
                
                if ((oScEse.Status == ServiceControllerStatus.Stopped) || (oScEse.Status == ServiceControllerStatus.Paused))
                    bRunning = false;
                oScEse.Dispose();
            }
            catch (Exception)
            {
                bRunning = false;
            }
            
            if (!bRunning)
                throw new HostNotRunningException(string.Format(LocalizedRM.Strings[76], "EseService"));
        }

        private static readonly Object oEseServiceLock = new Object();
        private static Boolean m_bEseServiceRestarting = false;
        public static void RestartEseService()
        {
            // While service is being restarted
            // prevent any Feature commands with
            // RetVal parameter to return
            onEseServiceEvent(true);

            // The in-progress event above fires on the caller's thread before the worker starts,
            // so subscribers see it even when the worker skips a duplicate restart.
            Thread worker = new Thread(thread_restartEseService);
            worker.Start();
        }
        
        private static void thread_restartEseService()
        {
            // Test-and-set under the lock lets only one restart run; a second worker that finds
            // the flag set returns at once. The flag is cleared at the end without the lock.
            lock (oEseServiceLock)
            {
                if (m_bEseServiceRestarting)
                    return;
                m_bEseServiceRestarting = true;
            }

            ServiceController oScEse = null;
            try
            {
                oScEse = new ServiceController("EseService");

                // IsRunning itself starts a stopped or paused service and waits for it, so such a
                // service is started, stopped and started again. When IsRunning returns false, the
                // service is only started.
                if (IsRunning())
                {
                    oScEse.Stop();
                    // Without a timeout, the worker waits as long as the stop takes.
                    oScEse.WaitForStatus(ServiceControllerStatus.Stopped);
                }
                // Start does not wait for Running, and on success no false event is raised here;
                // only the catch below raises one.
                oScEse.Start();
            }
            catch (Exception)
            {
                // Upon an exception in service restart
                // enable the exceptions to be raised
                onEseServiceEvent(false);
            }
            if (oScEse != null)
                oScEse.Dispose();
            
            m_bEseServiceRestarting = false;
        }

        /// <summary>
        /// Lets code outside this class raise EseServiceEvent with either value.
        /// </summary>
        public static void RaiseEseServiceEvent(bool bInProgress)
        {
            onEseServiceEvent(bInProgress);
        }
        
        private static void onEseServiceEvent(bool bInProgress)
        {
            ToggleEventArgs e = new ToggleEventArgs(bInProgress);

            // Copying the delegate first stops a handler removed on another thread between the
            // check and the call from causing a null invocation. Handlers run on the raising
            // thread with a null sender.
            EseServiceHandler temp = EseServiceEvent;
            if (temp != null)
                temp(null, e);
        }

        /// <summary>
        /// Starts the service when it is stopped or paused and waits up to 15 seconds for Running.
        /// Returns false if it is still stopped or paused, or if anything throws, including
        /// WaitForStatus timing out; otherwise it returns true.
        /// </summary>
        public static bool IsRunning()
        {
            try
            {
                ServiceController oScEse;

                oScEse = new ServiceController("EseService");
                if (oScEse == null)
                    return false;

                if ((oScEse.Status == ServiceControllerStatus.Stopped) || (oScEse.Status == ServiceControllerStatus.Paused))
                {
                    TimeSpan timeout = System.TimeSpan.FromSeconds(15);

                    oScEse.Start();
                    oScEse.WaitForStatus(ServiceControllerStatus.Running, timeout);

                    if ((oScEse.Status == ServiceControllerStatus.Stopped) || (oScEse.Status == ServiceControllerStatus.Paused))
                        return false;
                }
                oScEse.Dispose();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Connect's outcome is not checked and send errors are swallowed, so only AssertIsRunning
        /// can signal failure.
        /// </summary>
        public static void SignalGuiIsAvailable()
        {
            AssertIsRunning();
            try
            {
                NamedPipeClient namedPipeClient = new NamedPipeClient();

                namedPipeClient.Connect(SERVICE_PIPE_NAME);
                namedPipeClient.SendMessage("SignalGuiIsAvailable");
                // NOT EXPECTING RESPONSE - NO SYNCH MESSAGE
                namedPipeClient.Disconnect();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Defaults to true: only a first field that parses to 0 gives false. "1", an empty reply
        /// or a non-numeric field all give true.
        /// </summary>
        public static bool IsTrayIconEnabled()
        {
            AssertIsRunning();

            try
            {
                List<string> listParams;
                NamedPipeClient namedPipeClient = new NamedPipeClient();

                namedPipeClient.Connect(SERVICE_PIPE_NAME);
                namedPipeClient.SendMessage("IsTrayIconEnabled");
                byte[] abResponse;
                uint dwSize;
                string sResponse = namedPipeClient.ReceiveMessageSynch(out abResponse, out dwSize);
                namedPipeClient.Disconnect();
                if (translate(sResponse, out listParams))
                {
                    if ((listParams != null) && (listParams.Count >= 1) && (int.Parse(listParams[0]) == 0))
                       return false;
                }
            }
            catch (Exception)
            {
            }

            return true;
        }

        /// <summary>
        /// Sets the event after a full reply, or at once when the pipe fails, so the caller never
        /// waits longer than the reply takes.
        /// </summary>
        public static void thread_GetLanguage(AutoResetEvent timeoutEvent, ref string sResponse)
        {
            // Runs on the worker started by GetLanguage and stores the raw reply without splitting
            // it. On failure sResponse keeps its prior value, which there is "en-US".
            try
            {
                NamedPipeClient namedPipeClient = new NamedPipeClient();

                namedPipeClient.Connect(SERVICE_PIPE_NAME);
                namedPipeClient.SendMessage("GetLanguage");
                byte[] abResponse;
                uint dwSize;
                sResponse = namedPipeClient.ReceiveMessageSynch(out abResponse, out dwSize);
                namedPipeClient.Disconnect();

                timeoutEvent.Set();
            }
            catch (Exception)
            {
                timeoutEvent.Set();
            }
        }

        /// <summary>
        /// AssertIsRunning runs before the registry read, so a stopped service throws even when the
        /// registry value exists.
        /// </summary>
        public static string GetLanguage()
        {
            string sResponse = "en-US";
            AssertIsRunning();

            try
            {
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(GEARS_SOFTWARE_KEY_PATH);
                if (regKey != null)
                {
                    object langVal;
                    langVal = regKey.GetValue("language");
                    regKey.Close();
                    // A value that is not a string makes the cast throw, and the catch falls
                    // through to the pipe path.
                    if (langVal != null)
                    {
                        return (string)langVal;
                    }
                }
            }
            catch (Exception)
            {
            }

            AutoResetEvent timeoutEvent = new AutoResetEvent(false);
            // The lambda captures sResponse, so the ref given to the worker is this method's own
            // variable, and whatever the worker writes is returned below.
            Thread worker = new Thread(() => thread_GetLanguage(timeoutEvent, ref sResponse));
            worker.Start();

            // On timeout the worker is aborted, and the default or anything the worker already
            // wrote is returned.
            if (!timeoutEvent.WaitOne(SERVICE_TIMEOUT, false))
            {
                // if we have a timeout, abort thread_GetLanguage
                worker.Abort();
            }

            return sResponse;
        }
        
        /// <summary>
        /// Defaults to false, the reverse of IsTrayIconEnabled: only a first field that parses to 1
        /// gives true.
        /// </summary>
        public static bool IsWindowsStartupEnabled()
        {
            AssertIsRunning();

            try
            {
                List<string> listParams;
                NamedPipeClient namedPipeClient = new NamedPipeClient();

                namedPipeClient.Connect(SERVICE_PIPE_NAME);
                namedPipeClient.SendMessage("IsWindowsStartupEnabled");
                byte[] abResponse;
                uint dwSize;
                string sResponse = namedPipeClient.ReceiveMessageSynch(out abResponse, out dwSize);
                namedPipeClient.Disconnect();
                if (translate(sResponse, out listParams))
                {
                    if (listParams != null && listParams.Count >= 1)
                    {
                        if (int.Parse(listParams[0]) == 1)
                            return true;
                    }
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Returns UpdateCheckFail on any failure; saArgs is replaced only when the reply carries
        /// more than one field, e.g. "0{|}a{|}b" gives 0 and {"a","b"}.
        /// </summary>
        public static int UpdateCheck(ref string[] saArgs)
        {
            List<string> listParams;
            int iRetVal = (int)Enums.ESEReturnCodes.UpdateCheckFail;
            // Runs outside the try, so a stopped service throws HostNotRunningException instead of
            // returning UpdateCheckFail.
            AssertIsRunning();
            try
            {
                NamedPipeClient namedPipeClient = new NamedPipeClient();

                namedPipeClient.Connect(SERVICE_PIPE_NAME);
                namedPipeClient.SendMessage("CheckForUpdates");
                byte[] abResponse;
                uint dwSize;
                string sResponse = namedPipeClient.ReceiveMessageSynch(out abResponse, out dwSize);
                namedPipeClient.Disconnect();
                if (translate(sResponse, out listParams))
                {
                    // Indexing is safe because translate returns true only with at least one
                    // field.
                    iRetVal = int.Parse(listParams[0]);
                    if (listParams.Count > 1)
                        saArgs = listParams.GetRange(1, listParams.Count - 1).ToArray();
                }
            }
            catch (Exception)
            {
                iRetVal = (int)Enums.ESEReturnCodes.UpdateCheckFail;
            }
            return iRetVal;
        }

        /// <summary>
        /// Returns the first reply field, or 50 when the reply is missing, empty or does not parse.
        /// Further fields are ignored.
        /// </summary>
        public static int UpdateInstall()
        {
            List<string> listParams;
            int iRetVal = 50;
            AssertIsRunning();
            try
            {
                NamedPipeClient namedPipeClient = new NamedPipeClient();

                namedPipeClient.Connect(SERVICE_PIPE_NAME);
                namedPipeClient.SendMessage("InstallUpdate");
                byte[] abResponse;
                uint dwSize;
                string sResponse = namedPipeClient.ReceiveMessageSynch(out abResponse, out dwSize);
                namedPipeClient.Disconnect();
                if (translate(sResponse, out listParams))
                {
                    if ((listParams != null) && (listParams.Count >= 1))
                    {
                        iRetVal = int.Parse(listParams[0]);
                    }
                }
            }
            catch (Exception)
            {
            }
            return iRetVal;
        }

        public static bool EnableWindowsStartup()
        {
            AssertIsRunning();

            Boolean bRetVal = false;
            try
            {
                NamedPipeClient namedPipeClient = new NamedPipeClient();

                namedPipeClient.Connect(SERVICE_PIPE_NAME);
                namedPipeClient.SendMessage("EnableWindowsStartup");
                // NOT EXPECTING RESPONSE - NO SYNCH MESSAGE
                namedPipeClient.Disconnect();
                // True means only that the send and the disconnect did not throw; the service's
                // handling is not confirmed. DisableWindowsStartup works the same way.
                bRetVal = true;
            }
            catch (Exception)
            {
            }

            return bRetVal;
        }

        public static bool DisableWindowsStartup()
        {
            AssertIsRunning();

            Boolean bRetVal = false;
            try
            {
                NamedPipeClient namedPipeClient = new NamedPipeClient();

                namedPipeClient.Connect(SERVICE_PIPE_NAME);
                namedPipeClient.SendMessage("DisableWindowsStartup");
                // NOT EXPECTING RESPONSE - NO SYNCH MESSAGE
                namedPipeClient.Disconnect();
                bRetVal = true;
            }
            catch (Exception)
            {
            }

            return bRetVal;
        }
        
        /// <summary>
        /// Same rule as AgentInterpreter.Decode with the delimiter written inline: "0{|}{|}a" gives
        /// {"0","a"}, and a reply with no non-empty piece returns false. A null reply throws, and
        /// each caller's catch absorbs it.
        /// </summary>
        private static bool translate(string sMsg, out List<string> listParams)
        {
            Boolean bRetVal = false;
            listParams = new List<string>();
            listParams.Clear();

            string[] saParams = sMsg.Split(new string[] { "{|}" }, StringSplitOptions.RemoveEmptyEntries);
            if (saParams.Length > 0)
            {
                listParams.AddRange(saParams);
                bRetVal = true;
            }
            return bRetVal;
        }
    }
}
