/*
 * Binds a task's string id and its two separate state flags, isCompleted and isFailed.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results
{
    [DataContract]
    public class SmartcatTask
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "isCompleted")]
        public bool IsCompleted { get; set; }

        [DataMember(Name = "isFailed")]
        public bool IsFailed { get; set; }
    }
}
