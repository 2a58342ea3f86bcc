/*
 * Exposes the native protector calls as a MEF-exported service. It reads the stored key from the
 * current user's registry before and after an install to tell whether installing changed the key.
 */
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using Soltenor.Utilities.Registry;

namespace Soltenor.Licenses.SDK
{
    [Export(typeof(IWinlicenseSdk))]
    internal class WinLicenseSDKWrapper : IWinlicenseSdk
    {
        private readonly IRegistryUtility _registryUtility;

        [ImportingConstructor]
        public WinLicenseSDKWrapper(IRegistryUtility registryUtility)
        {
            _registryUtility = registryUtility;
        }

        public bool IsRegistered()
        {
            var opc = 0;
            var result = WinlicenseSDK.WLRegGetStatus(ref opc);
            // An expired license still counts as registered here; callers that need to tell the
            // two apart must use GetWinLicenseStatus.
            return result == (int)LicenseStatus.IsRegistered || result == (int)LicenseStatus.LicenseExpired;
        }

        public string GetWinLicenseStatus()
        {
            var opc = 0;
            var result = WinlicenseSDK.WLRegGetStatus(ref opc);
            // Joins the status and the extra code with a dot; e.g. result 1 and opc 0 give "1.0".
            return result + "." + opc;
        }

        public string GetInfo()
        {
            // Buffers the native call writes into; the large third buffer holds the extra info
            // that LicenseInfoService splits into languages and flags.
            var arglicregist = new StringBuilder(256);
            var arglicuser = new StringBuilder(256);
            var arglicextrainfo = new StringBuilder(10000);
            WinlicenseSDK.WLRegGetLicenseInfoW(arglicregist, arglicuser, arglicextrainfo);

            // One line each, so a comma inside user or company stays inside its field when
            // LicenseInfoService reads them.
            return string.Join("\n", arglicregist, arglicuser, arglicextrainfo);
        }

        public void RemoveKey()
        {
            WinlicenseSDK.WLRegRemoveCurrentKey();
        }

        public WinlicenseKeyStatus SaveKey(string key)
        {
            // Takes a snapshot before and after the install. Any byte-wise difference marks the
            // key as renewed, and a missing value compares as an empty array.
            var keyBeforeInstall = GetKeyFromRegistry();
            var installSuccess = WinlicenseSDK.WLRegNormalKeyInstallToRegistryW(key);
            var keyAfterInstall = GetKeyFromRegistry();
            var keyRenewed = !keyBeforeInstall.SequenceEqual(keyAfterInstall);

            return new WinlicenseKeyStatus()
            {
                Success = installSuccess,
                Renewed = keyRenewed
            };
        }

        public void RestartApplication()
        {
            AppRestart.RestartCurrentApplication();
        }

        private byte[] GetKeyFromRegistry()
        {
            return _registryUtility.GetValue<byte[]>(RegistryHive.CurrentUser, @"Software\Dorvilio\Soltenor", "license_120") ?? new byte[0];
        }
    }
}
