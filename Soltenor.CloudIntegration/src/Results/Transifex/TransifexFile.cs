/*
 * Binds a file entry by its slug and name, together with its source language code and the
 * languages available for it. Each available language is a TransifexLanguage carrying only a code.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results.Transifex
{
    [DataContract]
    public class TransifexFile
    {
        [DataMember(Name = "slug")]
        public string Slug { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "source_language_code")]
        public string SourceLanguageCode { get; set; }

        [DataMember(Name = "available_languages")]
        public TransifexLanguage[] AvailableLanguages { get; set; }
    }
}
