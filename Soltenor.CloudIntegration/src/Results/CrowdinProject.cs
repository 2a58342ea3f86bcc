/*
 * Binds a project's numeric id, identifier and name. Its languages arrive as plain ids under
 * sourceLanguageId and targetLanguageIds, which are held in SourceLanguage and TargetLanguages.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results
{
    [DataContract]
    public class CrowdinProject
    {
        [DataMember(Name = "id")]
        public long Id { get; set; }

        [DataMember(Name = "identifier")]
        public string Identifier { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "sourceLanguageId")]
        public string SourceLanguage { get; set; }

        [DataMember(Name = "targetLanguageIds")]
        public string[] TargetLanguages { get; set; }
    }
}
