/*
 * Carries the result of a license API call: a success flag, a message, the highest available
 * version and any user messages.
 */
using System.Collections.Generic;
using Soltenor.Server.Contracts.Contracts.Results;

namespace Soltenor.API.Licenses.Results
{
    public class LicenseApiResult
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public string MaxAvailableVersion { get; set; }
        public IList<UserMessageInfo> UserMessages { get; set; }
    }
}
