/*
 * Files list response: an array of data-wrapped file entries plus the offset and limit pagination
 * block.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results
{
    [DataContract]
    public class CrowdinGetFilesResult
    {
        [DataMember(Name = "data")] 
        public CrowdinFilesWrapper[] Files { get; set; }

        [DataMember(Name = "pagination")]
        public CrowdinPagination Pagination { get; set; }
    }
}
