/*
 * Binds a project from the keys id, identifier, name, sourceLanguage and targetLanguages. Unlike
 * CrowdinProject, the languages here are nested CrowdinGraphQLLanguage objects, not plain id
 * strings.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results.Crowdin
{
    [DataContract]
    public class CrowdinGraphQLProject
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "identifier")]
        public string Identifier { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "sourceLanguage")]
        public CrowdinGraphQLLanguage SourceLanguage { get; set; }

        [DataMember(Name = "targetLanguages")]
        public CrowdinGraphQLLanguage[] TargetLanguages { get; set; }
    }
}
