using Soltenor.API.Licenses.Results;
using Soltenor.Licenses;
using Soltenor.Server.Contracts.Contracts.Results;

namespace Soltenor.API.Licenses
{
    /// <summary>
    /// Client-side access to the license server for keys and floating seats.
    /// </summary>
    public interface ILicenseApi
    {
        ILicenseInfo GetLicenseInfo();
        LicenseApiResult ActivateKey(string key, string hardwareId = null);
        LicenseApiResult ValidateKey(string key, string hardwareId = null);
        /// <summary>
        /// The isFloating flag is passed along with the key, so callers state whether the license
        /// is floating.
        /// </summary>
        LicenseApiResult AcquireFloatingSlot(bool isFloating, string key, string hardwareId = null);
        LicenseApiResult ReleaseFloatingSlot(bool isFloating, string key, string hardwareId = null);

        /// <summary>Floating-slot acquire that returns the full result,
        /// including the busy slots - see AcquireFloatingResult.</summary>
        AcquireFloatingResult AcquireFloatingSlotEx(string key);

        /// <summary>Sends a heartbeat for an acquired floating slot.
        /// See FloatingSlotHeartbeatResult.</summary>
        FloatingSlotHeartbeatResult FloatingSlotHeartbeat(string key);

        /// <summary>The license-change stamp tracker - see
        /// LicenseStampTracker.</summary>
        LicenseStampTracker LicenseStamp { get; }

        /// <summary>Revalidates an existing key against the server
        /// (see RevalidateResult).</summary>
        RevalidateResult RevalidateKey(string key, string hardwareId = null);
    }
}
