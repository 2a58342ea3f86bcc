/*
 * Projects list response: an array of data-wrapped project entries plus the offset and limit
 * pagination block.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results
{
    [DataContract]
    public class CrowdinGetProjectsResult
    {
        [DataMember(Name = "data")] 
        public CrowdinProjectWrapper[] Projects { get; set; }
        [DataMember(Name = "pagination")] 
        public CrowdinPagination Pagination { get; set; }
    }
}
