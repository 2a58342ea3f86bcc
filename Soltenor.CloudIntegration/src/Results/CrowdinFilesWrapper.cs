/*
 * Envelope whose data member holds one file record.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results
{
    [DataContract]
    public class CrowdinFilesWrapper
    {
        [DataMember(Name = "data")]
        public CrowdinFile Data { get; set; }
    }
}
