/*
 * One page of a paged project listing, with the same shape as the job page: total elements and
 * pages, page size, page number, and the project items read from the content field.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results
{
    [DataContract]
    public class MemsourceProjects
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
        public List<MemsourceProjectItem> Items { get; set; }
    }
}
