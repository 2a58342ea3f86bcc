/*
 * Checks the text FloatingSlotMessages.BusyMessage builds from a refused floating-slot result:
 * each busy slot is named by machine and user, one with the minutes until it frees and the other
 * with the version holding it.
 */
using System;
using System.Collections.Generic;
using Soltenor.API.Licenses;
using Soltenor.Server.Contracts.Contracts;
using Soltenor.Server.Contracts.Contracts.Results;
using Xunit;

namespace Soltenor.Tests.Licensing
{
    public class FloatingSlotMessagesTests
    {
        [Fact]
        public void BusyMessageNamesEachHolderWithMinutesAndVersion()
        {
            var now = new DateTime(2026, 1, 1, 12, 0, 0);
            var message = FloatingSlotMessages.BusyMessage(new AcquireFloatingResult(false)
            {
                ServerTime = now,
                BusySlots = new List<SlotInfo>
                {
                    new SlotInfo { MachineName = "pc-1", UserName = "ann", SlotStatus = BusySlotStatus.ReservedForLegacyClients, FreeAt = now.AddSeconds(90) },
                    new SlotInfo { MachineName = "pc-2", UserName = "bob", SlotStatus = BusySlotStatus.UsedByLegacyClient, Version = "9.1" }
                }
            });

            Assert.Contains("pc-1 - ann (", message);
            // FreeAt is 90 seconds after ServerTime, and 1.5 minutes is expected to show as 2 min.
            Assert.Contains("2 min", message);
            Assert.Contains("pc-2 - bob (", message);
            Assert.Contains("9.1", message);
        }
    }
}
