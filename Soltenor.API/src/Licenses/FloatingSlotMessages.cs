/*
 * Builds user-facing text for a failed floating-slot acquire. BusyMessage places a
 * newline-separated list into the BusyFloat resource text. Each busy slot in that list shows as
 * machine - user (status), and the status wording depends on the slot type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Soltenor.API.Resources;
using Soltenor.Server.Contracts.Contracts;
using Soltenor.Server.Contracts.Contracts.Results;
using Soltenor.Utilities.Extensions;

namespace Soltenor.API.Licenses
{
    public static class FloatingSlotMessages
    {
        public static string BusyMessage(AcquireFloatingResult result)
        {
            return string.Format(LicensesStatus.BusyFloat, BusySlotsDescription(result.BusySlots, result.ServerTime));
        }

        public static string BusySlotsDescription(IEnumerable<SlotInfo> slots, DateTime? serverTime)
        {
            // A null slot list yields null rather than an empty string.
            if (slots == null)
            {
                return null;
            }

            return slots.Select(x => string.Format("{0} - {1} ({2})", x.MachineName, x.UserName, DescribeSlotStatus(x, serverTime))).ToDelimitedString(Environment.NewLine);
        }

        private static string DescribeSlotStatus(SlotInfo slot, DateTime? serverTime)
        {
            switch (slot.SlotStatus)
            {
                case BusySlotStatus.ReservedForLegacyClients:
                    if (slot.FreeAt.HasValue && serverTime.HasValue)
                    {
                        // Minutes until the slot frees, rounded up with a floor of 1: a FreeAt 2.1
                        // minutes after serverTime gives 3, and a FreeAt already past gives 1.
                        var minutes = (int)Math.Ceiling((slot.FreeAt.Value - serverTime.Value).TotalMinutes);
                        if (minutes < 1)
                        {
                            minutes = 1;
                        }

                        return string.Format(LicensesStatus.SlotStatusReserved, minutes);
                    }

                    // Without both FreeAt and the server time, the minute count is shown as "?".
                    return string.Format(LicensesStatus.SlotStatusReserved, "?");
                case BusySlotStatus.UsedByLegacyClient:
                    return string.Format(LicensesStatus.SlotStatusLegacy, slot.Version);
                default:
                    return LicensesStatus.SlotStatusWorking;
            }
        }
    }
}
