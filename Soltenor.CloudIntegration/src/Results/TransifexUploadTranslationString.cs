/*
 * Upload item pairing a source entity hash with its translation, set only through the constructor.
 */
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results
{
    [DataContract]
    public class TransifexUploadTranslationString
    {
        /// <summary>
        /// With no Name given, the member names themselves become the JSON keys, hence the
        /// lowercase property names.
        /// </summary>
        [DataMember]
        public string source_entity_hash { get; set; }

        [DataMember]
        public string translation { get; set; }

        public TransifexUploadTranslationString(string hash, string transl)
        {
            this.source_entity_hash = hash;
            this.translation = transl;
        }
    }
}
