/*
 * Holds a floating licence seat while files are checked. Start acquires the seat and begins a
 * heartbeat that reschedules itself. TryEnsureSlot calls Start again unless a seat is held and the
 * confirmed set reports no new files. Stop cancels the heartbeat and gives the seat back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;
using Soltenor.API.Licenses;
using Soltenor.API.Resources;
using Soltenor.Server.Contracts.Contracts.Results;
using Soltenor.Utilities.Storages;

namespace Soltenor.Core.Licensing
{
    /// <summary>
    /// Holds the seat of a floating licence while files are checked: acquires it for the files,
    /// keeps it with heartbeats and releases it on Stop. A licence that is not floating needs no seat.
    /// </summary>
    [Export(typeof(ILicenseSessionService))]
    internal class LicenseSessionService : ILicenseSessionService
    {
        private readonly ILicenseApi _licenseApi;
        private readonly IKeyStorage _keyStorage;
        /// <summary>
        /// Remembers the files for which a seat was confirmed, so TryEnsureSlot can ask whether a
        /// call brings new ones.
        /// </summary>
        private readonly ConfirmedFileSet _confirmedFiles = new ConfirmedFileSet();
        private Timer _heartbeat;

        [ImportingConstructor]
        public LicenseSessionService(ILicenseApi licenseApi, IKeyStorage keyStorage)
        {
            _licenseApi = licenseApi;
            _keyStorage = keyStorage;
        }

        public bool IsSlotHeld { get; private set; }

        public LicenseSessionStartResult Start()
        {
            // Without a floating licence work is allowed at once, no seat is taken and IsSlotHeld
            // is left as it is.
            if (!_licenseApi.GetLicenseInfo().Restrictions.IsFloating)
                return new LicenseSessionStartResult { CanWork = true };

            var result = _licenseApi.AcquireFloatingSlotEx(_keyStorage.GetKey());
            IsSlotHeld = result.IsSlotAvailable;
            if (IsSlotHeld)
            {
                // A zero delay runs the first heartbeat right away.
                ScheduleHeartbeat(0);
                return new LicenseSessionStartResult { CanWork = true };
            }

            // CanWork stays false here. A missing network takes precedence over an invalid start,
            // and any other failure yields the busy message.
            return new LicenseSessionStartResult
            {
                UserMessage = result.NetworkNotAvailable ? LicensesStatus.NoNetworkConnection
                    : result.Status == AcquireSlotStatus.InvalidStart ? LicensesStatus.LicenseInvalidStart
                    : FloatingSlotMessages.BusyMessage(result)
            };
        }

        public void Stop()
        {
            // The heartbeat is cancelled even when no seat is held, but the seat is released only
            // if one is.
            ScheduleHeartbeat(-1);
            if (!IsSlotHeld) return;
            IsSlotHeld = false;
            _licenseApi.ReleaseFloatingSlot(true, _keyStorage.GetKey());
        }

        public bool TryEnsureSlot(IReadOnlyCollection<string> files, out string userMessage)
        {
            userMessage = null;
            // With a licence that is not floating, IsSlotHeld stays false, so every call goes
            // through Start, which then allows work at once.
            if (IsSlotHeld && !_confirmedFiles.HasNewFiles(files)) return true;

            var start = Start();
            if (!start.CanWork)
            {
                userMessage = start.UserMessage;
                return false;
            }

            _confirmedFiles.Remember(files);
            return true;
        }

        /// <summary>
        /// A negative delay stops the heartbeat; otherwise the next one runs after that many seconds.
        /// </summary>
        private void ScheduleHeartbeat(int seconds)
        {
            _heartbeat?.Dispose();
            // A period of Timeout.InfiniteTimeSpan makes the timer fire once; Heartbeat schedules
            // the next one itself.
            _heartbeat = seconds < 0 ? null : new Timer(_ => Heartbeat(), null, TimeSpan.FromSeconds(seconds), Timeout.InfiniteTimeSpan);
        }

        private void Heartbeat()
        {
            var key = _keyStorage.GetKey();
            var result = _licenseApi.FloatingSlotHeartbeat(key);
            if (_licenseApi.LicenseStamp.Observe(result.LicenseStamp))
                _licenseApi.RevalidateKey(key);

            // Reacquire asks for the seat again and Superseded drops it; any other status keeps
            // the current state.
            if (result.Status == HeartbeatStatus.Reacquire)
                IsSlotHeld = _licenseApi.AcquireFloatingSlotEx(key).IsSlotAvailable;
            else if (result.Status == HeartbeatStatus.Superseded)
                IsSlotHeld = false;

            // The server's delay is raised to at least one second, so 0 becomes 1. Without a seat,
            // no further heartbeat is scheduled.
            if (IsSlotHeld) ScheduleHeartbeat(Math.Max(result.NextHeartbeatInSec, 1));
        }
    }
}
