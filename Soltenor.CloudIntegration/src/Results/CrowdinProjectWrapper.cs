/*
 * Envelope whose data member holds one project record.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results
{
    [DataContract]
    public class CrowdinProjectWrapper
    {
        [DataMember(Name = "data")]
        public CrowdinProject Data { get; set; }
    }
}
