/*
 * Plain holder for a validation status, free-form data and a message.
 */
using Soltenor.Server.Contracts.Contracts.Results;

namespace Soltenor.Licenses
{
    public class LicenseResult
    {
        public ValidationLicenseStatus Status { get; set; }
        public object[] Data { get; set; }
        public string Message { get; set; }
    }
}
