// Stand-in for the two Windows services the program talks to over named pipes: run as
// "StandInService.exe EseService" or "StandInService.exe UFAgentMon". It answers every command of
// Components/ESE.cs and AgentMonitor.cs in their "{|}" format, from state it keeps while it runs.
// Optional settings follow the name as Key=Value: StartWithWindows=1, TrayIcon=0, Language=de-DE,
// ApiUrl=https://... . No licence is ever valid here.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;

namespace StandInService
{
    class Program
    {
        private const string DELIMITER = "{|}";
        private static readonly Dictionary<string, string> dSettings = new Dictionary<string, string>
        {
            { "StartWithWindows", "0" }, { "TrayIcon", "1" }, { "Language", "en-US" }, { "ApiUrl", "" }
        };
        private static readonly object oLock = new object();

        static int Main(string[] args)
        {
            string sPipeName;
            Encoding encoding;
            if (args.Length > 0 && args[0] == "EseService")
            {
                sPipeName = "WA_ESE_NamedPipe";
                encoding = new UTF8Encoding(false);
            }
            else if (args.Length > 0 && args[0] == "UFAgentMon")
            {
                sPipeName = "WA_UFA_NamedPipe";
                encoding = new UnicodeEncoding(false, false);
            }
            else
            {
                Console.Error.WriteLine("usage: StandInService.exe EseService|UFAgentMon [Key=Value ...]");
                return 2;
            }
            for (int i = 1; i < args.Length; i++)
            {
                string[] kv = args[i].Split(new char[] { '=' }, 2);
                if (kv.Length == 2 && dSettings.ContainsKey(kv[0]))
                    dSettings[kv[0]] = kv[1];
            }

            string sPidFolder = Path.Combine(Path.GetTempPath(), "standin-services");
            Directory.CreateDirectory(sPidFolder);
            NamedPipeServerStream server = newServer(sPipeName);
            File.WriteAllText(Path.Combine(sPidFolder, args[0] + ".pid"), System.Diagnostics.Process.GetCurrentProcess().Id.ToString());

            // The next server is made before the connected one is handed on, so that the pipe never
            // goes missing while a connection is served and closed.
            while (true)
            {
                server.WaitForConnection();
                NamedPipeServerStream connected = server;
                server = newServer(sPipeName);
                new Thread(() => serve(connected, encoding, args[0] == "EseService")).Start();
            }
        }

        private static NamedPipeServerStream newServer(string sPipeName)
        {
            return new NamedPipeServerStream(sPipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte);
        }

        /// <summary>
        /// One message a connection, framed as NamedPipeClient frames it: a 4-byte little-endian
        /// length, then the text.
        /// </summary>
        private static void serve(NamedPipeServerStream pipe, Encoding encoding, bool bEse)
        {
            try
            {
                byte[] abLength = readExactly(pipe, 4);
                string sMessage = encoding.GetString(readExactly(pipe, BitConverter.ToInt32(abLength, 0)));
                string[] saFields = sMessage.Split(new string[] { DELIMITER }, StringSplitOptions.None);
                string sReply;
                lock (oLock)
                {
                    sReply = bEse ? answerEse(saFields[0]) : answerAgent(saFields);
                }
                Console.WriteLine("{0} -> {1}", saFields[0], sReply ?? "(no reply)");
                if (sReply != null)
                {
                    byte[] abReply = encoding.GetBytes(sReply);
                    pipe.Write(BitConverter.GetBytes(abReply.Length), 0, 4);
                    pipe.Write(abReply, 0, abReply.Length);
                    pipe.Flush();
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
            }
            finally
            {
                pipe.Dispose();
            }
        }

        private static byte[] readExactly(Stream stream, int iCount)
        {
            byte[] ab = new byte[iCount];
            int iRead = 0;
            while (iRead < iCount)
            {
                int n = stream.Read(ab, iRead, iCount - iRead);
                if (n <= 0)
                    throw new EndOfStreamException("the client closed the pipe");
                iRead += n;
            }
            return ab;
        }

        /// <summary>
        /// EseService: a null reply is sent for the commands whose callers read none.
        /// </summary>
        private static string answerEse(string sCommand)
        {
            switch (sCommand)
            {
                case "SignalGuiIsAvailable":
                    return null;
                case "IsTrayIconEnabled":
                    return dSettings["TrayIcon"];
                case "GetLanguage":
                    return dSettings["Language"];
                case "IsWindowsStartupEnabled":
                    return dSettings["StartWithWindows"];
                case "EnableWindowsStartup":
                    dSettings["StartWithWindows"] = "1";
                    return null;
                case "DisableWindowsStartup":
                    dSettings["StartWithWindows"] = "0";
                    return null;
                case "CheckForUpdates":
                case "InstallUpdate":
                    return "110";               // ESE_G_LICENSEINVALID: no licence is valid here
                default:
                    return "50";
            }
        }

        /// <summary>
        /// UFAgentMon: codes 0 ok, 1 true, 2 false, 50 failure, 55 invalid parameter, 58 invalid
        /// licence.
        /// </summary>
        private static string answerAgent(string[] saFields)
        {
            switch (saFields[0])
            {
                case "IsLicensed":
                    return "0";                 // invalid
                case "IsApiUrlUserDefined":
                    return dSettings["ApiUrl"].Length == 0 ? "2" : "1" + DELIMITER + dSettings["ApiUrl"];
                case "IsFilterOn":
                    return "2" + DELIMITER + "License invalid";
                case "IsAuthenticated":
                    return "2";                 // nobody is signed in
                case "UserAuthenticate":
                case "ComputerAuthenticate":
                    if (saFields[0] == "UserAuthenticate" && saFields.Length < 4)
                        return "55";
                    return "58" + DELIMITER + "403" + DELIMITER + "License Not Enabled";
                case "UnauthorizeUser":
                    return "0";
                default:
                    return "50";
            }
        }
    }
}
