// Stand-in for the Windows service manager (System.ServiceProcess), which Mono does not implement
// off Windows. A service counts as running while the stand-in service program of that name
// (StandInService.exe, beside this assembly) runs and keeps its pid file.
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    public class ServiceController : System.ComponentModel.Component
    {
        private static readonly string[] KNOWN_SERVICES = { "EseService", "UFAgentMon" };
        private static readonly string PID_FOLDER = Path.Combine(Path.GetTempPath(), "standin-services");
        private readonly string sServiceName;

        public ServiceController(string name)
        {
            sServiceName = name;
        }

        /// <summary>
        /// Like Windows, a name that no service has throws InvalidOperationException.
        /// </summary>
        public ServiceControllerStatus Status
        {
            get
            {
                if (Array.IndexOf(KNOWN_SERVICES, sServiceName) < 0)
                    throw new InvalidOperationException(string.Format("Service {0} was not found on computer '.'.", sServiceName));
                // Only Running or Stopped is ever reported here, read afresh on each get; the real
                // class also reports pending states and keeps its last status until Refresh is
                // called.
                return (runningProcess() != null) ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
            }
        }

        public void Start()
        {
            if (Status == ServiceControllerStatus.Running)
                throw new InvalidOperationException(string.Format("Cannot start service {0} on computer '.'.", sServiceName));
            string sExe = Path.Combine(Path.GetDirectoryName(new Uri(typeof(ServiceController).Assembly.CodeBase).LocalPath), "StandInService.exe");
            ProcessStartInfo psi = new ProcessStartInfo("mono", string.Format("\"{0}\" {1}", sExe, sServiceName));
            psi.UseShellExecute = false;
            Process.Start(psi);
        }

        public void Stop()
        {
            Process p = runningProcess();
            if (p == null)
                throw new InvalidOperationException(string.Format("Cannot stop {0} service on computer '.'.", sServiceName));
            // The service program is killed, where the real class sends the service a stop
            // request.
            p.Kill();
            p.WaitForExit();
            File.Delete(Path.Combine(PID_FOLDER, sServiceName + ".pid"));
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus)
        {
            WaitForStatus(desiredStatus, TimeSpan.MaxValue);
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime dtStart = DateTime.UtcNow;
            while (Status != desiredStatus)
            {
                if (DateTime.UtcNow - dtStart > timeout)
                    throw new System.TimeoutException("Time out has expired and the operation has not been completed.");
                Thread.Sleep(100);
            }
        }

        private Process runningProcess()
        {
            try
            {
                Process p = Process.GetProcessById(int.Parse(File.ReadAllText(Path.Combine(PID_FOLDER, sServiceName + ".pid"))));
                return p.HasExited ? null : p;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
