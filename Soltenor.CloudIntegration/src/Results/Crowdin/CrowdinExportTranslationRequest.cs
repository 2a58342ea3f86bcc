/*
 * Data contract serialized as a Crowdin translation export request, naming one target language, an
 * output format and the 64-bit ids of the files involved.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results.Crowdin
{
    [DataContract]
    public class CrowdinExportTranslationRequest
    {
        [DataMember(Name = "targetLanguageId")]
        public string TargetLanguageId { get; set; }

        [DataMember(Name = "format")]
        public string Format { get; set; }

        [DataMember(Name = "fileIds")]
        public long[] FileIds { get; set; }
    }
}
