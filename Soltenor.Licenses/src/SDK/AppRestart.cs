/*
 * Restarts the running executable through a handshake. The old process starts a copy of itself
 * with a "-waitpid <id>" argument and then exits. The new process calls WaitForPredecessorExit at
 * startup, which blocks until the old process is gone or the timeout passes. The two methods agree
 * only through the shared key and that argument format.
 */
using System;
using System.Diagnostics;

namespace Soltenor.Licenses.SDK
{
    public static class AppRestart
    {
        private const string WaitPidKey = "waitpid";
        private const int PredecessorExitTimeoutMs = 15000;

        public static void RestartCurrentApplication()
        {
            var current = Process.GetCurrentProcess();
            var path = current.MainModule?.FileName;

            // Without a module path there is nothing to launch, so the current process keeps
            // running.
            if (string.IsNullOrEmpty(path)) return;

            try
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = path,
                    Arguments = "-" + WaitPidKey + " " + current.Id,
                    UseShellExecute = true
                });
            }
            catch (Exception)
            {
                // If the successor cannot be started, keep running.
                return;
            }

            // Exits only after the successor has started, so a failed launch leaves the current
            // process running.
            Environment.Exit(0);
        }

        public static void WaitForPredecessorExit(string[] args)
        {
            if (args == null) return;

            // Stops one short of the end because the pid comes from the following argument; e.g.
            // "-waitpid 42" or "/WAITPID 42" waits for process 42, and a non-numeric pid returns
            // without waiting.
            for (var i = 0; i < args.Length - 1; i++)
            {
                if (!string.Equals(args[i].TrimStart('-', '/'), WaitPidKey, StringComparison.OrdinalIgnoreCase)) continue;
                if (int.TryParse(args[i + 1], out var pid)) WaitForExit(pid);
                return;
            }
        }

        private static void WaitForExit(int pid)
        {
            try
            {
                using (var predecessor = Process.GetProcessById(pid))
                {
                    predecessor.WaitForExit(PredecessorExitTimeoutMs);
                }
            }
            catch (ArgumentException) { /* predecessor already exited */ }
            catch (InvalidOperationException) { /* could not observe the process; do not block */ }
        }
    }
}
