/*
 * Builds the identity values sent to the licence server from the machine-id utility, the current
 * Windows account and the current process. Every property is worked out again on each read, except
 * InstanceId, which is fixed when the object is created.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Security.Principal;
using Soltenor.Utilities.Enviroments;

namespace Soltenor.API.Licenses
{
    [Export(typeof(ISessionIdentityService))]
    internal class SessionIdentityService : ISessionIdentityService
    {
        private readonly IEnviromentUtility _enviromentUtility;
        private readonly Guid _instanceId = Guid.NewGuid();

        [ImportingConstructor]
        public SessionIdentityService(IEnviromentUtility enviromentUtility)
        {
            _enviromentUtility = enviromentUtility;
        }

        public string SessionKey
        {
            // The three parts are joined with '|'. For example, machine id M1 and process session
            // 2 give "M1|<sid>|2". A null UserSid leaves the middle part empty, as in "M1||2".
            get { return MachineId + "|" + UserSid + "|" + Process.GetCurrentProcess().SessionId; }
        }

        public string MachineId
        {
            get { return _enviromentUtility.GetMachineId(); }
        }

        public string UserSid
        {
            get
            {
                try
                {
                    // When the identity has no User, null is returned and the account-name
                    // fallback is not used.
                    return WindowsIdentity.GetCurrent().User?.Value;
                }
                catch (NotImplementedException)
                {
                    // Systems without Windows accounts have no SID; the account name stands in.
                    return Environment.UserDomainName + "\\" + Environment.UserName;
                }
            }
        }

        public Guid InstanceId
        {
            // Set once, when this object is created.
            get { return _instanceId; }
        }

        public long UptimeMs
        {
            // Subtracts the process start time from the local clock time now, so the result is in
            // local wall-clock terms.
            get { return (long)(DateTime.Now - Process.GetCurrentProcess().StartTime).TotalMilliseconds; }
        }
    }
}
