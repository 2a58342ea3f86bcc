using System.Runtime.InteropServices;
using System.Text;

namespace Soltenor.Licenses.SDK
{
    /// <summary>
    /// Entry points of the native licence protector library. The library ships beside the program;
    /// where it is missing, the first call throws DllNotFoundException.
    /// </summary>
    internal static class WinlicenseSDK
    {
        private const string Library = "WinlicenseSDK.dll";

        [DllImport(Library)]
        public static extern int WLRegGetStatus(ref int extendedInfo);

        [DllImport(Library, CharSet = CharSet.Unicode)]
        public static extern bool WLRegGetLicenseInfoW(StringBuilder name, StringBuilder company, StringBuilder customData);

        [DllImport(Library)]
        public static extern bool WLRegRemoveCurrentKey();

        [DllImport(Library, CharSet = CharSet.Unicode)]
        public static extern bool WLRegNormalKeyInstallToRegistryW(string key);
    }
}
