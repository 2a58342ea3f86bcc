using System;
using System.Runtime.CompilerServices;
using Soltenor.Licenses.SDK;

namespace Soltenor
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            AppRestart.WaitForPredecessorExit(args);
            ProtectionGuard.EnsureProtectorPresent();
            return Run();
        }

        // Kept apart from Main so that no WPF type is touched before the licence guard has run.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int Run()
        {
            return new App().Run();
        }
    }
}
