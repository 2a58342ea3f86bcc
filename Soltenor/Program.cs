/*
 * Entry point: the command line goes first to AppRestart and the protection guard, then is parsed;
 * a parse failure ends the process, and otherwise Run builds and runs the App.
 */
using System;
using System.Runtime.CompilerServices;
using Soltenor.Core.Exceptions;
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
            StartArguments arguments;
            try
            {
                arguments = StartArguments.Parse(args);
            }
            catch (CommandLineException e)
            {
                Console.Error.WriteLine(e.Message);
                // A bad command line prints only its message to standard error and exits with code
                // 2, before any window exists.
                return 2;
            }
            return Run(arguments);
        }

        // Kept apart from Main so that no WPF type is touched before the licence guard has run.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int Run(StartArguments arguments)
        {
            // The App's Run result becomes the process exit code.
            return new App(arguments).Run();
        }
    }
}
