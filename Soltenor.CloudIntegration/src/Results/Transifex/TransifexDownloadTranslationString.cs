/*
 * Data contract for one downloaded Transifex string: its key, its context, the source text and the
 * translated text, read from snake_case JSON keys.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results.Transifex
{
    [DataContract]
    public class TransifexDownloadTranslationString
    {
        [DataMember(Name = "key")]
        public string Key { get; set; }

        [DataMember(Name = "context")]
        public string Context { get; set; }

        [DataMember(Name = "source_string")]
        public string SourceString { get; set; }

        [DataMember(Name = "translation")]
        public string Translation { get; set; }
    }
}
