/*
 * Data contract for a user record, mapping the JSON field userName.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results
{
    [DataContract]
    public class CloudUser
    {
        [DataMember(Name = "userName")]
        public string UserName { get; set; }
    }
}
