/*
 * Status codes returned by the protector's status call; WinLicenseSDKWrapper casts members to int
 * and compares them with the raw result, so each number must match the native value.
 */
namespace Soltenor.Licenses
{
    /// <summary>
    /// the license status returned from winlicense
    /// </summary>
    public enum LicenseStatus
    {
        /// <summary>
        /// Zero, the enum's default value, means trial.
        /// </summary>
        IsTrial = 0,
        IsRegistered = 1,
        InvalidLicense = 2,
        InvalidHardwareLicense = 3,
        NoMoreHwdChanges = 4,
        LicenseExpired = 5,
        InvalidCountryLicense = 6,
        LicenseStolen = 7,
        WrongLicenseExp = 8,
        WrongLicenseHardware = 9,
        IsRegisteredNotActivated = 10,
        IsRegisteredAndActivated = 1,
        NoMoreInstancesAllowed = 12,
        NetworkNoServerRunning = 13,
        InstallLicenseDateExpired = 14,
        LicenseDisabledInstance = 15
    }
}
