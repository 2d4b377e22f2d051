/*
 * Wraps requests to the UFAgentMon service in typed calls. Each public method checks through the
 * service controller that the service is neither stopped nor paused. It then sends one command
 * over a named pipe and reads the reply. invokeCommand opens a fresh pipe client per call, encodes
 * the command with AgentInterpreter, waits for a single reply and decodes it into a list of
 * fields; it returns null on any failure. The first field is read as a numeric code and later
 * fields as text, and each method decides what missing fields mean. The only state shared between
 * calls is the singleton and the last license state read.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Principal;
using System.ServiceProcess;

using BriroDor.Components;
using NamedPipe;
using System.Text;

namespace BriroDor
{
    class AgentMonitor
    {
        /// <summary>
        /// Codes compared with the first reply field. UF_G_TRUE and UF_G_FALSE answer yes/no
        /// queries, and UF_G_FAIL is the default return when no reply is parsed.
        /// </summary>
        public const long UF_G_OK = 0;
        public const long UF_G_TRUE = 1;
        public const long UF_G_FALSE = 2;

        public const long UF_G_FAIL = 50;
        public const long UF_G_INVALID_PARAM = 55;
        public const long UF_G_INVALID_LICENSE = 58;

        /// <summary>
        /// UNKNOWN is the starting value of the stored license state and the out value whenever
        /// GetLicenseState fails.
        /// </summary>
        public const long UF_LICENSESTATE_VALID = 1;
        public const long UF_LICENSESTATE_UNKNOWN = 2;

        public const short FILTERVERIFIED_STATE_NOTVERIFIED = 0;
        public const short FILTERVERIFIED_STATE_VERIFIED = 1;
        public const short FILTERVERIFIED_STATE_UNKNOWN = 2;

        private const string PUBLISHED_SERVICE_PIPE_NAME = "\\\\.\\pipe\\WA_UFA_NamedPipe";

        private AgentMonitor()
        { }

        private static AgentMonitor instance = null;
        private readonly static object oLock = new object();
        /// <summary>
        /// Lazily creates the one instance. The lock is taken on every read, so threads racing on
        /// first use still share a single object.
        /// </summary>
        public static AgentMonitor Instance
        {
            get
            {
                lock (oLock)
                {
                    if (instance == null)
                    {
                        instance = new AgentMonitor();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// Static, so it outlives each call and is shared by all callers. Only a successful parse
        /// in GetLicenseState changes it.
        /// </summary>
        private static long _lastCheckedLicenseState = AgentMonitor.UF_LICENSESTATE_UNKNOWN;
        public static long LastCheckedLicenseState
        {
            get
            {
                return _lastCheckedLicenseState;
            }
        }
        
        /// <summary>
        /// Returns the second reply field for any command. A missing reply, an unparsable code, or
        /// an empty or absent second field ends in BadCommunicationException carrying the code read
        /// so far (UF_G_FAIL if none). The code itself is not checked, so "58{|}x" returns "x".
        /// </summary>
        public string GetStringForCommand(AgentInterpreter.Commands command, string[] saParams)
        {
            long lReturnVal = UF_G_FAIL;
            List<string> listReturnVal;
            string sResult;
            Boolean bErr = false;

            // Called outside the try, so HostNotRunningException reaches the caller unchanged
            // instead of becoming BadCommunicationException.
            AssertIsRunning();
            sResult = "";
            try
            {
                listReturnVal = this.invokeCommand(command, saParams);

                if ((listReturnVal != null) && (listReturnVal.Count >= 1))
                {
                    lReturnVal = int.Parse(listReturnVal[0]);
                    if (listReturnVal.Count >= 2)
                        sResult = listReturnVal[1];
                }
            }
            catch (System.Exception)
            {
                bErr = true;
            }
            if (string.IsNullOrEmpty(sResult))
            {
                bErr = true;
            }
            if (bErr)
            {
                throw new BadCommunicationException(string.Format("RPC error in {0} ({1})", MethodBase.GetCurrentMethod(), lReturnVal));
            }
            return sResult;
        }

        /// <summary>
        /// Throws HostNotRunningException when the service is stopped or paused, or when its status
        /// cannot be read, for example because no such service exists. Pending states such as
        /// StartPending count as running.
        /// </summary>
        public void AssertIsRunning()
        {
            Boolean bRunning = true;
            try
            {
                ServiceController oScUFAgent = new ServiceController("UFAgentMon");
                if (oScUFAgent == null)
                    bRunning = false;

                if ((oScUFAgent.Status == ServiceControllerStatus.Stopped) || (oScUFAgent.Status == ServiceControllerStatus.Paused))
                    bRunning = false;
                oScUFAgent.Dispose();
            }
            catch (System.Exception)
            {
                bRunning = false;
            }
            if (!bRunning)
                throw new HostNotRunningException(string.Format(LocalizedRM.Strings[76], "UFAgentMon"));
        }

        /// <summary>
        /// Returns true only when the first reply field parses; that value becomes both the out
        /// value and LastCheckedLicenseState. On failure it returns false without throwing, and the
        /// stored state keeps its previous value.
        /// </summary>
        public Boolean GetLicenseState(out long lLicenseState)
        {
            Boolean bRetVal = false;

            this.AssertIsRunning();

            lLicenseState = AgentMonitor.UF_LICENSESTATE_UNKNOWN;

            try
            {
                List<string> strVal = this.invokeCommand(AgentInterpreter.Commands.CMD_ISLICENSED, null);
                if ((strVal != null) && (strVal.Count >= 1))
                {
                    _lastCheckedLicenseState = lLicenseState = int.Parse(strVal[0]);
                    bRetVal = true;
                }
            }
            catch (System.Exception)
            {
            }

            return bRetVal;
        }
        /// <summary>
        /// "1{|}url" returns true with the URL and "2" returns false. A null reply, any other code,
        /// or "1" with no second field throws BadCommunicationException. A first field that does
        /// not parse is swallowed by the catch and gives false without throwing.
        /// </summary>
        public Boolean IsApiUrlUserDefined(out string sApiUrl)
        {
            Boolean bRetVal = false;
            Boolean bOnError = false;

            this.AssertIsRunning();

            sApiUrl = "";

            try
            {
                List<string> strVal = this.invokeCommand(AgentInterpreter.Commands.CMD_ISAPIURLUSERDEFINED, null);
                if (strVal != null)
                {
                    if (strVal.Count >= 1)
                    {
                        long lVal;

                        lVal = int.Parse(strVal[0]);
                        if (lVal == AgentMonitor.UF_G_TRUE)
                        {
                            bRetVal = true;
                            if (strVal.Count >= 2)
                            {
                                sApiUrl = strVal[1];
                            }
                            else
                            {
                                bOnError = true;
                            }
                        }
                        else
                            if (lVal != AgentMonitor.UF_G_FALSE)
                            {
                                bOnError = true;
                            }
                    }
                }
                else
                {
                    bOnError = true;
                }
            }
            catch (System.Exception)
            {
            }

            if (bOnError)
                throw new BadCommunicationException("RPC error in IsApiUrlUserDefined");

            return bRetVal;
        }

        /// <summary>
        /// True only for UF_G_TRUE. The reason is filled only when the code is UF_G_FALSE and a
        /// second field follows; every other outcome gives false with an empty reason.
        /// </summary>
        public Boolean IsFilterOn(out string sFilterOffReason)
        {
            Boolean bRetVal = false;

            this.AssertIsRunning();

            sFilterOffReason = "";
            
            try
            {
                List<string> strVal = this.invokeCommand(AgentInterpreter.Commands.CMD_ISFILTERON, null);
                if ((strVal != null) && (strVal.Count >= 1))
                {
                    long lVal = int.Parse(strVal[0]);

                    if (lVal == AgentMonitor.UF_G_TRUE)
                        bRetVal = true;
                    else
                        if ((lVal == AgentMonitor.UF_G_FALSE) && (strVal.Count >= 2))
                        {
                            sFilterOffReason = strVal[1];
                        }
                }
            }
            catch (System.Exception)
            {
            }

            return bRetVal;
        }
        
        /// <summary>
        /// Needs at least two fields. The first field is not examined, so "0{|}name" still returns
        /// true with "name".
        /// </summary>
        public Boolean GetAuthentication(out string sUsername)
        {
            Boolean bRetVal = false;

            this.AssertIsRunning();

            sUsername = "";

            try
            {
                List<string> strVal = this.invokeCommand(AgentInterpreter.Commands.CMD_ISAUTHENTICATED, null);
                if ((strVal != null) && (strVal.Count >= 2))
                {
                    sUsername = strVal[1];
                    bRetVal = true;
                }
            }
            catch (System.Exception)
            {
            }

            return bRetVal;
        }

        /// <summary>
        /// Sends the user name, the password, the current Windows account name and the license, in
        /// that order. An empty account name returns UF_G_FAIL, and an empty user name or password
        /// returns UF_G_INVALID_PARAM; neither case contacts the service. Otherwise reply fields
        /// one to three give the code, the result text and the failure reason.
        /// </summary>
        public long UserAuthenticate(string sUserName, string sPassword, string sLicense, out string sResult, out string sFailedReason)
        {
            long lReturnVal = UF_G_FAIL;
            List<string> strVal;
            string sWinUserName = System.Security.Principal.WindowsIdentity.GetCurrent().Name;

            this.AssertIsRunning();
            
            sResult = "";
            sFailedReason = "";
            if (string.IsNullOrEmpty(sWinUserName))
            {
                return lReturnVal;
            }
            if (string.IsNullOrEmpty(sUserName) ||
                string.IsNullOrEmpty(sPassword))
            {
                return UF_G_INVALID_PARAM;
            }

            try
            {
                strVal = this.invokeCommand(AgentInterpreter.Commands.CMD_USERAUTHENTICATE, new string[] { sUserName, sPassword, sWinUserName, sLicense });
                if ((strVal != null) && (strVal.Count >= 1))
                {
                    lReturnVal = int.Parse(strVal[0]);
                    if (strVal.Count >= 2)
                        sResult = strVal[1];
                    if (strVal.Count >= 3)
                        sFailedReason = strVal[2];
                }
            }
            catch (System.FormatException)
            {
                lReturnVal = UF_G_INVALID_PARAM;
            }
            catch (System.Exception)
            {
            }

            return lReturnVal;
        }

        public long ComputerAuthenticate(out string sResult)
        {
            long lReturnVal = UF_G_FAIL;

            this.AssertIsRunning();
            sResult = "";

            try
            {
                List<string> strVal = this.invokeCommand(AgentInterpreter.Commands.CMD_COMPUTERAUTHENTICATE, null);
                // Count > 1 means a reply holding only a code leaves UF_G_FAIL, so the check on
                // the next line always holds here.
                if ((strVal != null) && (strVal.Count > 1))
                {
                    lReturnVal = int.Parse(strVal[0]);
                    if (strVal.Count >= 2)
                        sResult = strVal[1];
                }
            }
            catch (System.Exception)
            {
            }

            return lReturnVal;
        }
        
        /// <summary>
        /// Sends only the Windows account name. It returns the first reply field, UF_G_FAIL when
        /// there is no reply, and UF_G_INVALID_PARAM when that field does not parse.
        /// </summary>
        public long UnauthorizeUser()
        {
            long lReturnVal = UF_G_FAIL;
            List<string> strVal;
            string sWinUserName = System.Security.Principal.WindowsIdentity.GetCurrent().Name;

            this.AssertIsRunning();

            try
            {
                strVal = this.invokeCommand(AgentInterpreter.Commands.CMD_UNAUTHORIZEUSER, new string[] { sWinUserName });
                if (strVal != null)
                {
                    if (strVal.Count >= 1)
                    {
                        lReturnVal = int.Parse(strVal[0]);
                    }
                }
            }
            catch (System.FormatException)
            {
                lReturnVal = UF_G_INVALID_PARAM;
            }
            return lReturnVal;
        }
        
        /// <summary>
        /// A new connection is made per call, so calls never share pipe state. Any exception, a
        /// connect result other than SF_G_OK, or a reply that decodes to no fields returns null.
        /// </summary>
        private List<string> invokeCommand(AgentInterpreter.Commands command, string[] saParameters)
        {
            try
            {
                byte[] abResponse;
                uint dwSize;
                
                NamedPipeClient oNpc = new NamedPipeClient();
                // Messages are UTF-16, which is set before connecting.
                oNpc.SetEncoding(new UnicodeEncoding());
                if (oNpc.Connect(PUBLISHED_SERVICE_PIPE_NAME) == NamedPipeClient.SF_G_OK)
                {
                    string sCommand;
                    // The Boolean from Encode is not checked; sCommand is sent exactly as Encode
                    // left it.
                    AgentInterpreter.Encode(out sCommand, command, saParameters);
                    oNpc.SendMessage(sCommand);
                    string sResult = oNpc.ReceiveMessageSynch(out abResponse, out dwSize);
                    oNpc.Disconnect();

                    List<string> strReplyString;
                    if (AgentInterpreter.Decode(sResult, out strReplyString))
                        return strReplyString;
                }
            }
            catch (System.Exception)
            {
            }
            return null;
        }
    }

    /// <summary>
    /// Carries whether an operation is in progress; ESE passes it to EseServiceHandler subscribers.
    /// </summary>
    public class ToggleEventArgs : System.EventArgs
    {
        public Boolean bInProgress;
        public ToggleEventArgs(Boolean inProgress)
        {
            bInProgress = inProgress;
        }
    }
}
