/*
 * Caches the first license info it builds and serves it until Invalidate clears it, so later reads
 * skip the protector call.
 */
using System.ComponentModel.Composition;

namespace Soltenor.Licenses.Services
{
    [Export(typeof(ILicenseService))]
    internal class LicenseService : ILicenseService
    {
        private readonly ILicenseInfoService _licenseInfoService;
        private ILicenseInfo _info;

        [ImportingConstructor]
        public LicenseService(ILicenseInfoService licenseInfoService)
        {
            _licenseInfoService = licenseInfoService;
        }

        public ILicenseInfo GetInfo()
        {
            // A null result from the info service is not cached, so the next call asks again.
            return _info ?? (_info = _licenseInfoService.GetInfo());
        }

        public void Invalidate()
        {
            _info = null;
        }
    }
}
