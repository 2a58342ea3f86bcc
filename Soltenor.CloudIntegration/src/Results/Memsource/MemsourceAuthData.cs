/*
 * Login payload whose fields are serialized as userName, password, then userUid.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results.Memsource
{
    [DataContract]
    public class MemsourceAuthData
    {
        [DataMember(Name="userName", Order = 0)]
        public string UserName { get; set; }

        [DataMember(Name = "password", Order = 1)]
        public string Password { get; set; }

        /// <summary>
        /// With EmitDefaultValue off, a null uid is left out, so a plain login sends only two
        /// fields.
        /// </summary>
        [DataMember(Name = "userUid", Order = 2, EmitDefaultValue = false)]
        public string UserUid { get; set; }
    }
}
