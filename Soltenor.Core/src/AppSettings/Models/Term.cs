/*
 * Serializable glossary term for a source and target language pair, with lists of correct and
 * forbidden translations. Equality and hashing use only the source term text and the two language
 * ids.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Soltenor.Core.AppSettings.Models
{
    [DataContract]
    public class Term
    {
        [DataMember]
        public int SourceLanguageId { get; set; }

        [DataMember]
        public int TargetLanguageId { get; set; }

        [DataMember]
        public string SourceTerm { get; set; }

        [DataMember]
        public List<string> CorrectTranslations { get; set; }

        [DataMember]
        public List<string> ForbiddenTranslations { get; set; }

        [DataMember]
        public string ReferenceGlossary { get; set; }

        [DataMember]
        public string Notes { get; set; }

        /// <summary>
        /// A blank source term alone makes the term invalid. Otherwise it is invalid only when both
        /// lists exist and are empty; if either list is null, the lists never make it invalid.
        /// </summary>
        public bool IsInvalid => string.IsNullOrWhiteSpace(SourceTerm) || (CorrectTranslations != null && CorrectTranslations.Count == 0 && ForbiddenTranslations != null && ForbiddenTranslations.Count == 0);

        public Term()
        {
            CorrectTranslations = new List<string>();
            ForbiddenTranslations = new List<string>();
        }

        public override bool Equals(object obj)
        {
            // A non-Term argument makes the cast throw InvalidCastException, while null yields
            // false. Term text is compared ordinally and case-sensitively.
            Term target = (Term)obj;
            return obj == this || ((target != null) && string.Equals(SourceTerm, target.SourceTerm) && SourceLanguageId == target.SourceLanguageId && TargetLanguageId == target.TargetLanguageId);
        }

        /// <summary>
        /// Hashing on SourceTerm alone fits Equals, since equal terms always share the same
        /// SourceTerm.
        /// </summary>
        public override int GetHashCode()
        {
            if (SourceTerm == null)
            {
                return 0;
            }

            return SourceTerm.GetHashCode();
        }
    }
}
