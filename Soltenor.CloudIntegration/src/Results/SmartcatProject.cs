/*
 * Binds a project's id and name, plus the array of its documents, each read as a SmartcatDocument
 * from the documents key.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results
{
    [DataContract]
    public class SmartcatProject
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "documents")]
        public SmartcatDocument[] Documents { get; set; }
    }
}
