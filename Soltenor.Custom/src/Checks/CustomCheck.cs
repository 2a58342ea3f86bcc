/*
 * Runs user-defined search rules against translation units, with the rules grouped by target
 * language code. The constructor indexes the entries by each code they target, so one entry can
 * sit under several codes. Both the checkability test and the recheck gather the unit's target
 * language plus all its parents from the language service, so a rule set on a parent code also
 * applies to its child languages. Each collected entry is searched in the unit, and only entries
 * whose search returns ranges produce an error.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.AppSettings.SpecificSettings.Custom;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services.Searchers;
using Soltenor.Utilities;
using Soltenor.Utilities.Languages;
using Soltenor.Core.Segments;

namespace Soltenor.Custom.Checks
{
    // ReSharper disable once ClassNeverInstantiated.Global
    /// <inheritdoc />
    public class CustomCheck : BaseCheck
    {
        private readonly ISearchManager _searchManager;
        private readonly ILanguageService _languageService;
        /// <summary>
        /// Maps a language code to the entries that list it; e.g. entries A{de,fr} and B{de} give
        /// de→[A,B] and fr→[A].
        /// </summary>
        private readonly Dictionary<string, List<CustomCheckEntry>> _entriesByLanguage;

        /// <inheritdoc />
        public CustomCheck(List<CustomCheckEntry> entries, ISearchManager searchManager, ILanguageService languageService)
        {
            // Codes are deduplicated first because ToDictionary throws on a repeated key.
            var lanCodes = entries.SelectMany(e => e.TargetLanguageIds.Value).Distinct().ToList();
            _entriesByLanguage = lanCodes.ToDictionary(code => (string)code, code => entries.Where(e => e.TargetLanguageIds.Value.Contains(code)).ToList());

            _searchManager = searchManager;
            _languageService = languageService;
        }
        
        /// <inheritdoc />
        protected override bool IsCheckableTu(ITranslationUnit tu)
        {
            var languages = _languageService.GetAllParents(tu.Languages.Target).ToList();
            // The target itself is added after its parents, so an entry set directly on the target
            // language also counts.
            languages.Add(tu.Languages.Target);

            // True as soon as any one of the collected languages has at least one entry.
            return languages.Any(l => _entriesByLanguage.Keys.Contains(l.Code));
        }

        /// <inheritdoc />
        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            // A null result from Search means no hit, so that entry yields no error; the error
            // kind combines the entry name and the localized target language name, keyed by the
            // entry id.
            return GetEntries(unit.Languages.Target)
                .Select(entry => new { entry, ranges = _searchManager.Search(unit, entry.CheckType.Value, entry.SourceSettings, entry.TargetSettings) })
                .Where(e => e.ranges != null)
                .Select(e => CheckErrorFactory.CreateCustom(
                    new CheckErrorKind($"{e.entry.Name.Value} ({unit.Languages.Target.LocalizedName})", e.entry.Id.Value),
                    unit,
                    e.ranges.Source,
                    e.ranges.Target
                ));
        }

        /// <summary>
        /// Collects entries for the language and all its parents; an entry listed under two of
        /// these codes is returned only once.
        /// </summary>
        private List<CustomCheckEntry> GetEntries(Language language)
        {
            var languages = _languageService.GetAllParents(language).ToList();
            languages.Add(language);

            var entries = new List<CustomCheckEntry>();
            foreach (var lg in languages)
            {
                if (_entriesByLanguage.ContainsKey(lg.Code))
                {
                    entries.AddRange(_entriesByLanguage[lg.Code]);
                }
            }

            return entries.Distinct().ToList();
        }
    }
}
