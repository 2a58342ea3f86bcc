/*
 * Offset and limit of one page in a list response, read from fields of those names.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results
{
    [DataContract]
    public class CrowdinPagination
    {
        [DataMember(Name = "offset")]
        public int Offset { get; set; }

        [DataMember(Name = "limit")]
        public int Limit { get; set; }
    }
}
