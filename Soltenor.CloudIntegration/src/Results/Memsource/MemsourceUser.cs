/*
 * Data contract for a Memsource user record, the type of the "user" field in
 * MemsourceWhoAmIResponse.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results.Memsource
{
    [DataContract]
    public class MemsourceUser
    {
        /// <summary>
        /// Both id and uid arrive as strings; the properties Id and Uid differ only by letter case,
        /// so tell them apart by their JSON names.
        /// </summary>
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "uid")]
        public string Uid { get; set; }

        [DataMember(Name = "userName")]
        public string UserName { get; set; }

        [DataMember(Name = "firstName")]
        public string FirstName { get; set; }

        [DataMember(Name = "lastName")]
        public string LastName { get; set; }

        [DataMember(Name = "role")]
        public string Role { get; set; }
    }
}
