/*
 * Declares Win32 entry points from user32, Kernel32 and the Restart Manager library, and wraps the
 * window and console calls in three small helpers. The Restart Manager functions and structs are
 * exposed directly, so callers follow that API's sequence: RmStartSession yields a handle,
 * RmRegisterResources adds files, RmGetList reports processes using them, and RmEndSession
 * releases the session. The helpers ignore every native return value.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;


namespace Soltenor.Utilities.WinApi
{
	public static class WinApi
	{
		public const int RmRebootReasonNone = 0;
		private const int CCH_RM_MAX_APP_NAME = 255;
		private const int CCH_RM_MAX_SVC_NAME = 63;

		public enum RM_APP_TYPE
		{
			RmUnknownApp = 0,
			RmMainWindow = 1,
			RmOtherWindow = 2,
			RmService = 3,
			RmExplorer = 4,
			RmConsole = 5,
			RmCritical = 1000,
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct RM_PROCESS_INFO
		{
			public RM_UNIQUE_PROCESS Process;

			/// <summary>
			/// ByValTStr marshals a fixed inline buffer, so each size adds one character for the
			/// terminating null after the longest allowed name.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_APP_NAME + 1)]
			public string strAppName;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_SVC_NAME + 1)]
			public string strServiceShortName;

			public RM_APP_TYPE ApplicationType;
			public uint AppStatus;
			public uint TSSessionId;

			[MarshalAs(UnmanagedType.Bool)]
			public bool bRestartable;
		}

		public struct RM_UNIQUE_PROCESS
		{
			public int dwProcessId;
			public global::System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
		}

		[DllImport("user32.dll")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport("user32.dll")]
		private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

		[DllImport("Kernel32.dll", SetLastError=false)]
		private static extern bool AttachConsole(int processId);

		[DllImport("Kernel32.dll", SetLastError=false)]
		private static extern bool FreeConsole();

		[DllImport("rstrtmgr.dll", CharSet=CharSet.Unicode)]
		public static extern int RmRegisterResources(
			uint pSessionHandle,
			uint nFiles,
			string[] rgsFilenames,
			uint nApplications,
			[In] RM_UNIQUE_PROCESS[] rgApplications,
			uint nServices,
			string[] rgsServiceNames
		);

		[DllImport("rstrtmgr.dll", CharSet=CharSet.Auto)]
		public static extern int RmStartSession(out uint pSessionHandle, int dwSessionFlags, string strSessionKey);

		[DllImport("rstrtmgr.dll")]
		public static extern int RmEndSession(uint pSessionHandle);

		/// <summary>
		/// pnProcInfo carries the capacity of rgAffectedApps in and the number of entries filled
		/// out; pnProcInfoNeeded reports how many entries the full list needs.
		/// </summary>
		[DllImport("rstrtmgr.dll")]
		public static extern int RmGetList(
			uint dwSessionHandle,
			out uint pnProcInfoNeeded,
			ref uint pnProcInfo,
			[In, Out] RM_PROCESS_INFO[] rgAffectedApps,
			ref uint lpdwRebootReasons
		);

		public static void ShowWindowToFront(IntPtr hWnd)
		{
			SetForegroundWindow(hWnd);
			ShowWindow(hWnd, 9 /*SW_RESTORE*/);
		}

		public static void AttachConsole()
		{
			AttachConsole(-1 /*ATTACH_PARENT_PROCESS*/);
			Console.WriteLine();
		}

		public static void DetachConsole()
		{
			// After the console is freed, Console output goes to a new writer over the standard
			// output stream; a StreamWriter does not flush automatically by default.
			FreeConsole();
			Console.SetOut(new StreamWriter(Console.OpenStandardOutput()));
		}
	}
}
