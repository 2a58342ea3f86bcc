/*
 * A spelling engine has a name and a type, Start and Stop calls, a list of supported languages, a
 * per-language availability result, and single-word checking.
 */
using System.Collections.Generic;
using Soltenor.Spelling.Domain;
using Soltenor.Utilities.Languages;

namespace Soltenor.Spelling.Checks.Engines.Interfaces
{
    public interface ISpellingEngine
    {
        string EngineName { get; }
        SpellingEngineType EngineType { get; }
        void Start();
        void Stop();
        IEnumerable<Language> GetAvailableLanguages();
        ResolveSpellingLanguageResult CheckSpellingAvailability(Language language);
        CheckSpellingResult Check(string word, SpellingOptions options);
    }
}
