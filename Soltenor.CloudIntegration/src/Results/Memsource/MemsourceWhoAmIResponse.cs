/*
 * Data contracts for the who-am-I reply, bundling the user record, a CSRF token, the edition name
 * and the organization.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results.Memsource
{
    [DataContract]
    public class MemsourceWhoAmIResponse
    {
        [DataMember(Name = "user")]
        public MemsourceUser User { get; set; }
        /// <summary>
        /// Kept as an opaque string; nothing here parses it.
        /// </summary>
        [DataMember(Name = "csrfToken")]
        public string CsrfToken { get; set; }
        [DataMember(Name = "edition")]
        public MemsourceEdition Edition { get; set; }
        [DataMember(Name = "organization")]
        public MemsourceOrganization Organization { get; set; }
    }

    [DataContract]
    public class MemsourceEdition
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }
    }
}
