/*
 * Starts and stops a license session and reports through IsSlotHeld whether a slot is held.
 * TryEnsureSlot takes the files involved and returns a bool, passing a message for the user
 * through an out parameter.
 */
using System.Collections.Generic;

namespace Soltenor.Core.Licensing
{
    public interface ILicenseSessionService
    {
        LicenseSessionStartResult Start();

        void Stop();

        bool IsSlotHeld { get; }

        bool TryEnsureSlot(IReadOnlyCollection<string> files, out string userMessage);
    }
}
