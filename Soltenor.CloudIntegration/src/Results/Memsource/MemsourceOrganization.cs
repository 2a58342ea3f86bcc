/*
 * Binds an organization's id and name, both as strings, from the keys id and name.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results.Memsource
{
    [DataContract]
    public class MemsourceOrganization
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }
    }
}
