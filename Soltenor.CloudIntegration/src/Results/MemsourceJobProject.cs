/*
 * Binds the project a job refers to, reading the uid key into UID along with name.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results
{
    [DataContract]
    public class MemsourceJobProject
    {
        [DataMember(Name = "uid")]
        public string UID { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }
    }
}
