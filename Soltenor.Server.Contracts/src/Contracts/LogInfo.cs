/*
 * Request that reports an exception's type, message and stack trace, the same three for an inner
 * exception, and the client version and user.
 */
using System;
using System.Runtime.Serialization;

namespace Soltenor.Server.Contracts.Contracts
{
    // info about user error + stacktrace
    [DataContract]
    public class LogInfo : BaseRequestInfo
    {
        [DataMember]
        public string Type { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public string StackTrace { get; set; }

        [DataMember]
        public string InnerType { get; set; }

        [DataMember]
        public string InnerMessage { get; set; }

        [DataMember]
        public string InnerStackTrace { get; set; }

        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public string UserName { get; set; }

        /// <summary>
        /// Not serialized, and judged on InnerType alone: an inner message without an inner type
        /// still counts as no inner exception.
        /// </summary>
        public bool HasInner => !String.IsNullOrEmpty(InnerType);
    }
}
