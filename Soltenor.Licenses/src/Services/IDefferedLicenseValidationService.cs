/*
 * Contract for storing, checking and clearing the deferred validation stamp.
 */
namespace Soltenor.Licenses.Services
{
    public interface IDefferedLicenseValidationService
    {
        DefferedValidationStatus GetStatus();

        void SetDefferedLicense();

        void ResetDefferedLicense();
    }
}
