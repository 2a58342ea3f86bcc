/*
 * Ordered source-target pair of non-null languages, equal to another pair when both sides match by
 * language Id.
 */
using System;

namespace Soltenor.Utilities.Languages
{
    [global::System.Diagnostics.DebuggerDisplay("(({Source.Id}) {Source.EnglishName} - ({Target.Id}) {Target.EnglishName}")]
    public class LanguagePair
    {
        public Language Source
        {
            get;
            private set;
        }

        public Language Target
        {
            get;
            private set;
        }

        public LanguagePair(Language source, Language target)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            Source = source;
            Target = target;
        }

        public override bool Equals(object obj)
        {
            var languagePair = obj as LanguagePair;
            return languagePair != null && languagePair.Source.Equals(Source) && languagePair.Target.Equals(Target);
        }

        public override int GetHashCode()
        {
            // XOR makes reversed pairs hash alike although they are not equal, and a pair with the
            // same language on both sides hashes to zero.
            return Source.GetHashCode() ^ Target.GetHashCode();
        }

        /// <summary>
        /// Relies on Language.Unresolved, which that class's static initialization supplies before
        /// this field is set.
        /// </summary>
        public static LanguagePair Unresolved = new LanguagePair(Language.Unresolved, Language.Unresolved);
    }
}
