/*
 * Data contract for uploading a stored translation file into a Crowdin file.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results.Crowdin
{
    [DataContract]
    public class CrowdinUploadTranslation
    {
        [DataMember(Name = "storageId")]
        public long StorageId { get; set; }

        [DataMember(Name = "fileId")]
        public long FileId { get; set; }

        /// <summary>
        /// The property name differs from the JSON key "importEqSuggestions", which is what gets
        /// serialized.
        /// </summary>
        [DataMember(Name = "importEqSuggestions")]
        public bool AllowTargetTranslationToMatchSource { get; set; }
    }
}
