using System;

namespace Soltenor.API.Licenses
{
    /// <summary>
    /// Identifies this running instance to the licence server, so seats taken on one machine can
    /// be told apart.
    /// </summary>
    public interface ISessionIdentityService
    {
        /// <summary>Machine, user and logon session together.</summary>
        string SessionKey { get; }

        string MachineId { get; }

        string UserSid { get; }

        /// <summary>New for each start of the program.</summary>
        Guid InstanceId { get; }

        /// <summary>Milliseconds since this process started.</summary>
        long UptimeMs { get; }
    }
}
