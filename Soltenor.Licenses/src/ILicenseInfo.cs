/*
 * Read-only license view that LicenseInfo implements and the license services hand to callers.
 */
namespace Soltenor.Licenses
{
    public interface ILicenseInfo
    {
        string Key { get; }

        string User { get; }

        string Company { get; }

        string Owner { get; }

        LicenseRestriction Restrictions { get; }

        bool IsRegistered { get; }
    }
}
