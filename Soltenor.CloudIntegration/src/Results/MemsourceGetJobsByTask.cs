/*
 * Job parts array, read from a JSON field named jobParts after the property.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results
{
    [DataContract]
    public class MemsourceGetJobsByTask
    {
        [DataMember]
        public MemsourceJobPart[] jobParts { get; set; }
    }
}
