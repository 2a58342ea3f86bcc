/*
 * Protector operations that the license services use, implemented over the native library by
 * WinLicenseSDKWrapper.
 */
namespace Soltenor.Licenses.SDK
{
    public interface IWinlicenseSdk
    {
        bool IsRegistered();

        string GetWinLicenseStatus();

        string GetInfo();

        void RemoveKey();

        WinlicenseKeyStatus SaveKey(string key);

        void RestartApplication();
    }
}
