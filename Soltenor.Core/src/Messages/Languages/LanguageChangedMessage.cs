/*
 * Carries one Language, set by the constructor and read-only from outside.
 */
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.Messages.Languages
{
    public class LanguageChangedMessage
    {
        public Language Language { get; private set; }

        public LanguageChangedMessage(Language language)
        {
            Language = language;
        }
    }
}
