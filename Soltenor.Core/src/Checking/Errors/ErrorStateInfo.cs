/*
 * Holds what the user set on one error, its ignored flag and comment, both serialized as data
 * members.
 */
using System.Runtime.Serialization;

namespace Soltenor.Core.Checking.Errors
{
    [DataContract]
    public class ErrorStateInfo
    {
        [DataMember]
        public bool IsIgnored { get; set; }
        [DataMember]
        public string Comment { get; set; }

        public ErrorStateInfo(bool isIgnored, string comment)
        {
            IsIgnored = isIgnored;
            Comment = comment;
        }
    }
}
