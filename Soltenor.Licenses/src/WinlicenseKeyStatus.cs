/*
 * Outcome of installing a key: whether the install succeeded and whether the stored key changed.
 */
namespace Soltenor.Licenses
{
    public class WinlicenseKeyStatus
    {
        public bool Success { get; set; }
        public bool Renewed { get; set; }
    }
}
