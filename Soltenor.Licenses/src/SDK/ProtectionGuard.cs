using System;

namespace Soltenor.Licenses.SDK
{
    // Exits the process when the Winlicense native library cannot be loaded.
    public static class ProtectionGuard
    {
        /// <summary>
        /// Any call into the native library triggers loading it; only a missing DLL exits, and
        /// other exceptions propagate.
        /// </summary>
        public static void EnsureProtectorPresent()
        {
            try
            {
                var opc = 0;
                WinlicenseSDK.WLRegGetStatus(ref opc);
            }
            catch (DllNotFoundException)
            {
                // Exit code 1 distinguishes this from the normal exit 0 used by restart.
                Environment.Exit(1);
            }
        }
    }
}
