/*
 * Binds one document's string id, name and fullPath. sourceLanguage and targetLanguage are single
 * strings, so each document carries exactly one language pair.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results
{
    [DataContract]
    public class SmartcatDocument
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "sourceLanguage")]
        public string SourceLanguage { get; set; }

        [DataMember(Name = "targetLanguage")]
        public string TargetLanguage { get; set; }

        [DataMember(Name = "fullPath")]
        public string FullPath { get; set; }
    }
}
