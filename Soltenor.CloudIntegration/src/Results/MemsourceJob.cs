/*
 * One page of a paged job listing: total elements and total pages, page size, page number, and the
 * job parts on that page, read from the content field.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results
{
    [DataContract]
    public class MemsourceJob
    {
        [DataMember(Name = "totalElements")]
        public int TotalElements { get; set; }

        [DataMember(Name = "totalPages")]
        public int TotalPages { get; set; }

        [DataMember(Name = "pageSize")]
        public int PageSize { get; set; }

        [DataMember(Name = "pageNumber")]
        public int PageNumber { get; set; }

        [DataMember(Name = "content")]
        public List<MemsourceJobPart> Parts { get; set; }
    }
}
