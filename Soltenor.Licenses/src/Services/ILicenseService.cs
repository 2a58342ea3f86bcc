/*
 * Cached access to license info; Invalidate makes the next read rebuild it.
 */
namespace Soltenor.Licenses.Services
{
    public interface ILicenseService
    {
        ILicenseInfo GetInfo();

        void Invalidate();
    }
}
