/*
 * Three states of a deferred license check; None covers both a missing stamp and one that could
 * not be read.
 */
namespace Soltenor.Licenses
{
    public enum DefferedValidationStatus
    {
        None = 0,
        Valid = 1,
        Expired = 2
    }
}
