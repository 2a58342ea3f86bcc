using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Soltenor.Server.Contracts.Contracts.Results
{
    // info about version
    [DataContract]
    public class VersionNewsResult
    {
        /// <summary>
        /// Any list may be null; IsEmpty treats null and empty alike and ignores Message, so a
        /// result carrying only a message counts as empty.
        /// </summary>
        [DataMember] public List<string> Features { get; set; }
        [DataMember] public List<string> Checks { get; set; }
        [DataMember] public List<string> Improvements { get; set; }

        // there is no news, user is up to date, don't display news message
        public bool IsEmpty =>
            (Features == null || Features.Count == 0) &&
            (Checks == null || Checks.Count == 0) &&
            (Improvements == null || Improvements.Count == 0);

        // message from server response
        [DataMember]
        public string Message { get; set; }
    }
}
