/*
 * Serializable settings that name an MS SQL server and database and whether integrated security is
 * used.
 */
using System.Runtime.Serialization;

namespace Soltenor.DataStorage.Domain
{
    [DataContract]
    public class MsSqlStorageData
    {
        [DataMember]
        public string ServerAddress { get; set; }
        [DataMember]
        public string DatabaseName { get; set; }
        [DataMember]
        public bool IntegratedSecurity { get; set; }
    }
}
