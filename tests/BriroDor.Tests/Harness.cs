/*
 * Shared helpers for the tests. A collection fixture stops both service programs after the last
 * test, and Services starts and stops them through ServiceController. FakeService takes a
 * service's pipe name and pid file inside the test process, so the program gets scripted answers
 * while ServiceController reports that service as running. Ui drives WinForms windows from the
 * test thread by pumping its message loop and reaching private members through reflection, so
 * renaming those members breaks tests only at run time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BriroDor.Tests
{
    /// <summary>
    /// Every test class shares the stand-in services of stubs/, stopped again after the last test.
    /// </summary>
    [CollectionDefinition("services")]
    public class ServicesCollection : ICollectionFixture<ServicesFixture>
    {
    }

    /// <summary>
    /// Dispose runs once, after the last test of the collection; Halt leaves an already stopped
    /// service alone, so any state the last test left is fine.
    /// </summary>
    public class ServicesFixture : IDisposable
    {
        public void Dispose()
        {
            Services.Halt("EseService");
            Services.Halt("UFAgentMon");
        }
    }

    static class Services
    {
        /// <summary>
        /// Starts the service only when it is not running, then waits up to 30 seconds;
        /// WaitForStatus throws a TimeoutException if it is still not running, failing the test.
        /// </summary>
        public static void Run(string sName)
        {
            ServiceController sc = new ServiceController(sName);
            if (sc.Status != ServiceControllerStatus.Running)
            {
                sc.Start();
                sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
            }
        }

        public static void Halt(string sName)
        {
            ServiceController sc = new ServiceController(sName);
            if (sc.Status == ServiceControllerStatus.Running)
                sc.Stop();
        }
    }

    /// <summary>
    /// Stands in the test process for one service, answering each message with what the test
    /// gives, so that the program's reading of any reply can be tried.
    /// </summary>
    sealed class FakeService : IDisposable
    {
        /// <summary>
        /// Holds this process's own id while the object lives, so ServiceController finds a live
        /// process under the service's name and reports it Running.
        /// </summary>
        private readonly string sPidFile;
        private readonly string sPipeName;
        private readonly Encoding encoding;
        private readonly Func<string, string> answer;
        private volatile bool bStopping = false;
        private readonly Thread thread;

        public FakeService(string sName, Func<string, string> fAnswer)
        {
            // The service program is stopped first, so that only this object answers on the pipe
            // name.
            Services.Halt(sName);
            answer = fAnswer;
            sPipeName = sName == "EseService" ? "WA_ESE_NamedPipe" : "WA_UFA_NamedPipe";
            encoding = sName == "EseService" ? (Encoding)new UTF8Encoding(false) : new UnicodeEncoding(false, false);
            NamedPipeServerStream server = newServer();
            string sPidFolder = Path.Combine(Path.GetTempPath(), "standin-services");
            sPidFile = Path.Combine(sPidFolder, sName + ".pid");
            Directory.CreateDirectory(sPidFolder);
            File.WriteAllText(sPidFile, Process.GetCurrentProcess().Id.ToString());
            thread = new Thread(() => serve(server));
            thread.IsBackground = true;
            thread.Start();
        }

        private NamedPipeServerStream newServer()
        {
            return new NamedPipeServerStream(sPipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte);
        }

        /// <summary>
        /// The next server is made before the last one goes, so that the pipe is never missing.
        /// </summary>
        private void serve(NamedPipeServerStream server)
        {
            while (true)
            {
                server.WaitForConnection();
                NamedPipeServerStream next = newServer();
                // Dispose wakes WaitForConnection with a client of its own, so the flag is checked
                // only once a connection arrives, and that wake-up connection is dropped
                // unanswered.
                if (bStopping)
                {
                    server.Dispose();
                    next.Dispose();
                    return;
                }
                // Only IOException is caught, so a client that closes early is dropped and the
                // loop goes on to the next one.
                try
                {
                    // Reads the 4-byte length, then that many bytes; for example the 10 characters
                    // of IsLicensed are 20 bytes of UTF-16 on the agent pipe, so the prefix holds
                    // 20.
                    string sReply = answer(encoding.GetString(read(server, BitConverter.ToInt32(read(server, 4), 0))));
                    if (sReply != null)
                    {
                        byte[] ab = encoding.GetBytes(sReply);
                        server.Write(BitConverter.GetBytes(ab.Length), 0, 4);
                        server.Write(ab, 0, ab.Length);
                        server.Flush();
                    }
                }
                catch (IOException)
                {
                }
                server.Dispose();
                server = next;
            }
        }

        private static byte[] read(Stream stream, int iCount)
        {
            byte[] ab = new byte[iCount];
            // Read may return fewer bytes than asked, so it loops; a zero means the client closed
            // and becomes an IOException, which serve swallows.
            for (int iRead = 0, n; iRead < iCount; iRead += n)
            {
                n = stream.Read(ab, iRead, iCount - iRead);
                if (n <= 0)
                    throw new IOException("closed");
            }
            return ab;
        }

        public void Dispose()
        {
            // The flag is set before the wake-up connection so the serving thread sees it; Connect
            // throws TimeoutException if nothing accepts within 2000 ms.
            bStopping = true;
            using (NamedPipeClientStream client = new NamedPipeClientStream(".", sPipeName))
            {
                client.Connect(2000);
            }
            thread.Join();
            // The pid file goes only after the thread has ended, so ServiceController reports
            // Stopped once nothing serves the pipe.
            File.Delete(sPidFile);
        }
    }

    static class Ui
    {
        /// <summary>
        /// Runs the message loop of this thread until done holds, for at most ten seconds.
        /// </summary>
        public static void PumpUntil(Func<bool> done)
        {
            // DoEvents runs messages posted to this thread, such as callbacks that worker threads
            // queue with BeginInvoke, which would otherwise wait while the test blocks; the check
            // repeats every 20 ms.
            Stopwatch sw = Stopwatch.StartNew();
            while (!done() && sw.ElapsedMilliseconds < 10000)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(done(), "timed out");
        }

        /// <summary>
        /// A new main window as a first start makes it: the panel that a window closed earlier in
        /// this process had shown is forgotten.
        /// </summary>
        public static GUI OpenGui()
        {
            ForgetPanel();
            GUI gui = new GUI();
            gui.Show();
            return gui;
        }

        public static void ForgetPanel()
        {
            typeof(GUI).GetField("sActivePanelName", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "");
        }

        public static Control ActivePanel(GUI gui)
        {
            // The container is found among all descendants, and its first child is the shown
            // panel; an empty container throws ArgumentOutOfRangeException.
            return gui.Controls.Find(Configuration.CONTROL_ACTIVEPANEL_NAME, true)[0].Controls[0];
        }

        public static T Find<T>(Control parent, string sName) where T : Control
        {
            return (T)parent.Controls.Find(sName, true)[0];
        }

        public static void Click(Control control)
        {
            // Calls the protected OnClick, raising Click as a mouse click would, with no mouse
            // input.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// How many handlers listen to the updater's progress.
        /// </summary>
        public static int UpdateHandlers()
        {
            // Reads the private delegate field on the singleton; null means no handler is
            // attached.
            Delegate handlers = (Delegate)typeof(Updater).GetField("UpdateProgress", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Updater.Instance);
            return handlers == null ? 0 : handlers.GetInvocationList().Length;
        }

        public static object Call(object target, string sMethod, params object[] args)
        {
            // Finds a non-public instance method by name on the object's runtime type; overloads
            // make GetMethod throw AmbiguousMatchException, and exceptions from the method arrive
            // wrapped in TargetInvocationException.
            return target.GetType().GetMethod(sMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }
    }
}
