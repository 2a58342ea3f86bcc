/*
 * Records when deferred validation started, as encrypted UTC ticks in the current user's registry,
 * and reports whether that moment lies within the last day. SetDefferedLicense writes the stamp,
 * GetStatus reads it and ResetDefferedLicense deletes it.
 */
using System;
using System.ComponentModel.Composition;
using System.Text;
using Soltenor.Server.Contracts.CryptoServices;
using Soltenor.Utilities.Registry;

namespace Soltenor.Licenses.Services
{
    [Export(typeof(IDefferedLicenseValidationService))]
    internal class DefferedLicenseValidationService : IDefferedLicenseValidationService
    {
        private readonly IRegistryUtility _registryUtility;

        private readonly byte[] _iv = Encoding.ASCII.GetBytes("IV_PLACEHOLDER__");
        private readonly byte[] _key = Encoding.ASCII.GetBytes("KEY_PLACEHOLDER_________________");

        private const string DefferedKeyPath = @"Software\Dorvilio\Soltenor\Deffered";

        [ImportingConstructor]
        public DefferedLicenseValidationService(IRegistryUtility registryUtility)
        {
            _registryUtility = registryUtility;
        }

        public DefferedValidationStatus GetStatus()
        {
            try
            {
                var value = _registryUtility.GetValue<byte[]>(Microsoft.Win32.RegistryHive.CurrentUser, DefferedKeyPath);
                // No stored value means deferral was never set or has been reset.
                if (value == null) return DefferedValidationStatus.None;

                var aesService = new AesCryptoService(_key, _iv);
               var temp = long.Parse(aesService.Decrypt(value));
               // A stamp older than one day is Expired; e.g. a stamp from 25 hours ago is Expired
               // and one from 23 hours ago is Valid.
               return temp < DateTime.UtcNow.AddDays(-1).Ticks ? DefferedValidationStatus.Expired : DefferedValidationStatus.Valid;
            }
            catch
            {
                // A value that fails to decrypt or parse is treated as absent, not as expired.
                return DefferedValidationStatus.None;
            }
        }

        public void SetDefferedLicense()
        {
            var currentDate = DateTime.UtcNow;

            var aesService = new AesCryptoService(_key, _iv);
            // Each call overwrites the stamp, which restarts the one-day window.
            _registryUtility.SetValue(Microsoft.Win32.RegistryHive.CurrentUser, DefferedKeyPath, aesService.Encrypt(currentDate.Ticks.ToString()));
        }

        public void ResetDefferedLicense()
        {
            _registryUtility.DeleteValue(Microsoft.Win32.RegistryHive.CurrentUser, DefferedKeyPath);
        }
    }
}
