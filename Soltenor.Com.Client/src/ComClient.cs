/*
 * Creates typed spelling and grammar service clients. Each one wraps a dispatcher that
 * ClientDispatcher.Create builds from the host executable path and a service name string.
 */
namespace Soltenor.Com.Client
{
    using System.IO;
    using System.Reflection;

    using Soltenor.Com.Shmeme;

    public static class ComClient
    {
        #region Constants

        private const string HostExec = "Soltenor.Com.Host.exe";

        #endregion

        #region Methods

        private static string GetHostExecPath()
        {
            // Looks for the host executable in the directory of the assembly running this code,
            // not in the process working directory.
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), HostExec);
        }

        public static WordSpellingService CreateWordAutomation()
        {
            return new WordSpellingService(ClientDispatcher.Create(GetHostExecPath(), "WordAutomation"));
        }

        public static WordGrammar.WordGrammarService GreateGrammarAutomation()
        {
            return new WordGrammar.WordGrammarService(ClientDispatcher.Create(GetHostExecPath(), "GrammarAutomation"));
        }

        #endregion
    }
}
