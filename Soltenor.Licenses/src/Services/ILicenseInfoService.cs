/*
 * Contract whose implementation builds license info from the protector on every call.
 */
namespace Soltenor.Licenses.Services
{
    public interface ILicenseInfoService
    {
        ILicenseInfo GetInfo();
    }
}
