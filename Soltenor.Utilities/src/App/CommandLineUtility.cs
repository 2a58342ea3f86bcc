/*
 * Records whether the app runs in command-line mode, then calls the matching WinApi attach or
 * detach console routine; the flag is stored before that call.
 */
using Soltenor.Utilities.WinApi;

namespace Soltenor.Utilities.App
{
    public static class CommandLineUtility
    {
        public static bool IsCommandLineMode { get; private set; }

        public static void SetCommandLineMode(bool isCommandLineMode)
        {
            IsCommandLineMode =  isCommandLineMode;

            if (IsCommandLineMode)
            {
                WinApi.WinApi.AttachConsole();
            }
            else
            {
                WinApi.WinApi.DetachConsole();
            }
        }
    }
}
