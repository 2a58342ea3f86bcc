/*
 * Keeps up to five recent language pairs in memory. They are loaded from the recent languages file
 * on first use, and the whole file is rewritten after each addition. GetLanguageHistory returns
 * the same list instance that AddLanguagePairToHistory changes, so callers holding it see later
 * additions. A failed read gives an empty history; a failed write is logged, and the in-memory
 * list keeps the change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Presentation.Languages.Interfaces;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.Logs;
using Soltenor.Utilities.System;

namespace Soltenor.Presentation.Languages.Implementations
{
    /// <summary>
    /// The recently applied language pairs, newest first, kept in the recent languages file as
    /// "source;target" language codes, one pair a line.
    /// </summary>
    [Export(typeof(ILanguageHistoryService))]
    internal class LanguageHistoryService : ILanguageHistoryService
    {
        private const int LimitPairsInHistory = 5;
        private readonly ISystemUtils _systemUtils;
        private readonly IConfigSettings _settings;
        private readonly ILanguageService _languageService;
        private readonly Lazy<List<LanguagePair>> _recentPairs;

        [ImportingConstructor]
        public LanguageHistoryService(ISystemUtils systemUtils, IConfigSettings settings, ILanguageService languageService)
        {
            _systemUtils = systemUtils;
            _settings = settings;
            _languageService = languageService;
            // The file is read only on the first access to the list, and lines beyond the limit
            // are dropped.
            _recentPairs = new Lazy<List<LanguagePair>>(() => GetHistory().Take(LimitPairsInHistory).ToList());
        }

        public IEnumerable<LanguagePair> GetLanguageHistory()
        {
            return _recentPairs.Value;
        }

        public void AddLanguagePairToHistory(LanguagePair languagePair)
        {
            // Removing first moves an existing pair to the front instead of adding it twice;
            // Remove compares pairs through LanguagePair's Equals.
            _recentPairs.Value.Remove(languagePair);
            // Drops the oldest entry when the list is full. Example: with A, B, C, D, E and a new
            // F, E at index 4 is removed and F inserted at 0, giving F A B C D. Re-adding C
            // instead gives C A B D E, with no removal.
            if (_recentPairs.Value.Count >= LimitPairsInHistory)
                _recentPairs.Value.RemoveAt(LimitPairsInHistory - 1);
            _recentPairs.Value.Insert(0, languagePair);
            try
            {
                // Each pair is saved as its source and target codes joined by a semicolon, the
                // form that GetHistory splits.
                _systemUtils.File.WriteAllLines(_settings.Paths.AppDataRecentLanguages,
                    _recentPairs.Value.Select(x => x.Source.Code + ";" + x.Target.Code));
            }
            catch (Exception ex) when (ex is UnauthorizedAccessException || ex is IOException)
            {
                CrashFileLogger.LogToFile(ex, "LanguageHistoryService.Save");
            }
        }

        private IEnumerable<LanguagePair> GetHistory()
        {
            try
            {
                if (!_systemUtils.File.Exists(_settings.Paths.AppDataRecentLanguages))
                    return Enumerable.Empty<LanguagePair>();
                // Lines that do not split into exactly two parts are skipped. ToList runs the
                // whole read inside the try, so a failure while resolving the codes also yields an
                // empty history.
                return _systemUtils.File.ReadAllLines(_settings.Paths.AppDataRecentLanguages)
                    .Select(x => x.Split(';'))
                    .Where(x => x.Length == 2)
                    .Select(x => new LanguagePair(_languageService.Get(x[0], false), _languageService.Get(x[1], false)))
                    .ToList();
            }
            catch
            {
                return Enumerable.Empty<LanguagePair>();
            }
        }
    }
}
