/*
 * Static helpers built on Process and Win32 calls: counting processes by name, killing same-named
 * peers, waiting for a control's window handle, listing DNS servers and rebooting. GetDNSServers
 * sizes a native buffer with one GetNetworkParams call, fills it with a second, then walks the
 * linked entries through FIXED_INFO and IP_ADDR_STRING. Reboot enables the shutdown privilege on
 * the process token before asking Windows to restart.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Windows.Forms;
using System.Net;
using System.Runtime.InteropServices;


namespace BriroDor
{
    internal class Util
    {
		const Int32 MAX_HOSTNAME_LEN = 128;
		const Int32 MAX_DOMAIN_NAME_LEN = 128;
		const Int32 MAX_SCOPE_ID_LEN = 256;

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private struct FIXED_INFO
		{
			/// <summary>
			/// Pack 1 and inline fixed-length ANSI strings make the managed layout follow the
			/// native buffer byte for byte; SizeConst 128 + 4 gives a 132-character field.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_HOSTNAME_LEN + 4)] public String HostName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_HOSTNAME_LEN + 4)] public String DomainName;
			public IntPtr CurrentDnsServer;
			/// <summary>
			/// Embedded by value, not as a pointer: the first DNS entry sits inside FIXED_INFO, and
			/// only later entries are reached through Next.
			/// </summary>
			public IP_ADDR_STRING DnsServerList;
			public uint NodeType;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_SCOPE_ID_LEN + 4)] public String ScopeId;
			public uint EnableRouting;
			public uint EnableProxy;
			public uint EnableDns;
		};

		[DllImport("iphlpapi.dll", CharSet = CharSet.Ansi)]
		static extern int GetNetworkParams(IntPtr pFixedInfo, ref uint pBufOutLen);

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private struct IP_ADDR_STRING
		{
			public IntPtr Next;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
			public String IpAddress;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
			public String IpMask;
			public uint Context;
		}

		internal const int SE_PRIVILEGE_ENABLED = 0x00000002;
		internal const int TOKEN_QUERY = 0x00000008;
		internal const int TOKEN_ADJUST_PRIVILEGES = 0x00000020;

		internal const String SE_SHUTDOWN_NAME = "SeShutdownPrivilege";
		internal const int EWX_LOGOFF = 0x00000000;
		internal const int EWX_SHUTDOWN = 0x00000001;
		internal const int EWX_REBOOT = 0x00000002;
		internal const int EWX_FORCE = 0x00000004;
		internal const int EWX_POWEROFF = 0x00000008;
		internal const int EWX_FORCEIFHUNG = 0x00000010;

		[DllImport("kernel32.dll", ExactSpelling = true)]
		internal static extern IntPtr GetCurrentProcess();

		[DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
		internal static extern bool OpenProcessToken(IntPtr h, int acc, ref IntPtr phtok);

		[DllImport("advapi32.dll", SetLastError = true)]
		internal static extern bool LookupPrivilegeValue(String host, String name, ref long pluid);

		/// <summary>
		/// Has room for exactly one privilege, so Count must be 1 when passed to
		/// AdjustTokenPrivileges.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct TokPriv1Luid
		{
			public int Count;
			public long Luid;
			public int Attr;
		};

		[DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
		internal static extern bool AdjustTokenPrivileges(IntPtr htok, bool disall, ref TokPriv1Luid newst, int len, IntPtr prev, IntPtr relen);

		[DllImport("user32.dll", ExactSpelling = true, SetLastError = true)]
		internal static extern bool ExitWindowsEx(int flg, int rea);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool CloseHandle(IntPtr h);

		/// <summary>
		/// Counts processes whose name contains sName and whose main module path appears inside
		/// this executable's path. The current process matches itself, so only a count above 1
		/// means another copy; a process whose module cannot be read throws and is skipped.
		/// </summary>
		public static bool IsGuiAlreadyRunning(string sName)
		{
			Int32 count = 0;
			foreach (Process p in Process.GetProcesses())
			{
				try
				{
					if (p.ProcessName.Contains(sName) && Application.ExecutablePath.Contains(p.MainModule.FileName)) count++;
				}
				catch (Exception)
				{
				}
			}
			if (count > 1) return true;
			return false;
		}

		/// <summary>
		/// Plain substring match on process names; the loop stops at the first hit, so count is
		/// only ever 0 or 1.
		/// </summary>
		public static bool IsProcessRunning(string sName)
		{
			Int32 count = 0;
			foreach (Process p in Process.GetProcesses())
			{
				try
				{
					if (p.ProcessName.Contains(sName))
					{
						count++;
						break;
					}
				}
				catch (Exception)
				{
				}
			}
			if (count > 0) return true;
			return false;
		}

		/// <summary>
		/// Returns false for null, and false before the handle exists, when Invoke cannot be used
		/// yet.
		/// </summary>
		public static bool IsInvokeReadyAndNeeded( Control control ) {
			if ( control == null ) return false;
			return control.IsHandleCreated && control.InvokeRequired;
		}

		public static IPAddress[] GetDNSServers()
		{
			uint sz = 0;
			ArrayList dnslist = new ArrayList();

			// This first call, with a null buffer, only reports the needed size in sz; its return
			// code is ignored.
			GetNetworkParams(IntPtr.Zero, ref sz);
			IntPtr pFixedInfo = Marshal.AllocHGlobal((Int32)sz);

			try
			{
				int retValue = GetNetworkParams(pFixedInfo, ref sz);
				// A nonzero result is a Win32 error code; the finally block still frees the
				// buffer.
				if (retValue != 0)
					throw new ApplicationException("Could not query network params: " + retValue);

				FIXED_INFO fi = (FIXED_INFO)Marshal.PtrToStructure(pFixedInfo, typeof(FIXED_INFO));

				IP_ADDR_STRING ipa = fi.DnsServerList;

				while (true)
				{
					// An entry that Parse rejects throws and fails the whole call.
					dnslist.Add(IPAddress.Parse(ipa.IpAddress));

					if (ipa.Next == IntPtr.Zero) break;

					// Next points into the same buffer, so it stays valid until FreeHGlobal.
					ipa = (IP_ADDR_STRING)Marshal.PtrToStructure(ipa.Next, typeof(IP_ADDR_STRING));
				}

				return (IPAddress[])dnslist.ToArray(typeof(IPAddress));
			}
			finally
			{
				Marshal.FreeHGlobal(pFixedInfo);
			}
		}

		/// <summary>
		/// Terminates all other processes with the same name as the one passed in
		/// </summary>
		/// <param name="sProcessName">Name of the process(es) to terminate</param>
		public static void TerminateProcess( String sProcessName ) {
			Int32 currentPid = Process.GetCurrentProcess().Id;
			Process[] allProcs = Process.GetProcesses();
			foreach (Process Proc in allProcs)
			{
				// Exact, case-sensitive name match; the caller's own PID is skipped, and a Kill
				// that throws ends the loop.
				if (Proc.ProcessName == sProcessName && Proc.Id != currentPid)
				{
					Proc.Kill();
				}
			}
		}

        /// <summary>
        /// Given a Control, and a timeout, wait until a handle is created on the Control
        /// or until the timeout expires.
        /// 
        /// Returns whether or not the Control has a handle created; a disposed Control never
        /// gets one, so the wait ends there.
        /// </summary>
        public static bool WaitForHandle(Control control, int timeoutInMilliseconds)
        {
            Int32 elapsed = 0;
            bool created = false;
            // Polls every 300 ms, and a negative timeout never adds to elapsed, so it waits
            // without limit. With a 1000 ms timeout, elapsed goes 0, 300, 600, 900, 1200 before
            // the check ends the wait, so it can run 1200 ms.
            while ( ! control.IsHandleCreated )
            {
                if ( control.IsDisposed ) return created;
                if ( elapsed >= timeoutInMilliseconds && timeoutInMilliseconds >= 0 ) return created;
                System.Threading.Thread.Sleep(300);

                if ( timeoutInMilliseconds >= 0 ) elapsed += 300;
            }

            created = true;
            return created;
        }

        public static bool Reboot()
        {
            bool tf;
            TokPriv1Luid tkp;

            IntPtr curproc = GetCurrentProcess();
            IntPtr htok = IntPtr.Zero;

            // The token must carry the enabled shutdown privilege before ExitWindowsEx, or the
            // restart request fails. Each tf is overwritten, so only ExitWindowsEx's result is
            // returned.
            tf = OpenProcessToken( curproc, TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, ref htok );
            tkp.Count = 1;
            tkp.Luid = 0;
            tkp.Attr = SE_PRIVILEGE_ENABLED;

            tf = LookupPrivilegeValue(null, SE_SHUTDOWN_NAME, ref tkp.Luid);
            tf = AdjustTokenPrivileges(htok, false, ref tkp, 0, IntPtr.Zero, IntPtr.Zero);
            tf = ExitWindowsEx( EWX_REBOOT, 0 );
            CloseHandle( htok );

            return tf;
        }
    }
}
