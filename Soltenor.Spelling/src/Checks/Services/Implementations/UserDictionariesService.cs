/*
 * Manages per-language user dictionaries stored as "*.ucustom" files in the user dictionaries
 * folder. LoadDictionaries scans that folder, maps each file name to a language, and records the
 * file path in the shared _dictionaries map. When a language has no dictionary yet,
 * ResolveDictionary creates an empty file, registers it, and builds a helper. Building a helper
 * loads the file into a case-insensitive custom dictionary and fills its alphabet from the
 * criteria's character ranges. That dictionary is placed in a private checker and wrapped through
 * the helper factory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Text;
using DevExpress.XtraSpellChecker;
using DevExpress.XtraSpellChecker.Native;
using System.IO;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Spelling.Checks.Helpers.Interfaces;
using Soltenor.Spelling.Checks.Services.Interfaces;
using Soltenor.Spelling.Domain;
using Soltenor.Spelling.Domain.Criterias;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.System;

namespace Soltenor.Spelling.Checks.Services.Implementations
{
    [Export, Export(typeof(IDictionariesService))]
    internal class UserDictionariesService : BaseDictionariesService
    {
        [ImportingConstructor]
        public UserDictionariesService(IConfigSettings settings, ISystemUtils systemUtils, ILanguageService languageService, IDictionaryHelperFactory dictionaryHelperFactory)
            : base(settings, systemUtils, languageService, dictionaryHelperFactory)
        {
        }

        public override void LoadDictionaries()
        {
            // Only the folder's top level is searched, and the pattern also matches names with
            // text after ".ucustom".
            var files = _systemUtils.Directory.GetFiles(_settings.Paths.AppDataUserDictionaries, "*.ucustom*", SearchOption.TopDirectoryOnly);
            LoadDictionaries(files);
        }

        private void LoadDictionaries(IEnumerable<string> files)
        {
            // The name without its extension is the language lookup key, e.g. "fr.ucustom" gives
            // "fr". Files whose language is unresolved are dropped, and each path gets an empty
            // second path.
            var languages = files.Select(f => new {file = f, fileName = _systemUtils.Path.GetFileNameWithoutExtension(f)})
                                 .Select(c => new {file = c, language = _languageService.Get(c.fileName, true)})
                                 .Where(c => c.language.Id != Language.Unresolved.Id)
                                 .Select(c => new {language = c.language, dictionary = new HunspellDictionaryPath(c.file.file, string.Empty)});

            foreach (var l in languages)
            {
                // When two files map to the same language, the one processed later replaces the
                // earlier path.
                _dictionaries.AddOrUpdate(l.language, l.dictionary, (x, y) => y);
            }
        }

        protected override IDictionaryHelper CreateDictionaryHelper(SpellingLanguageCriteria criteria, HunspellDictionaryPath paths)
        {
            CultureInfo culture = criteria.Language.Culture;

            var customDictionary = new SpellCheckerCustomDictionary(paths.Main, culture)
            {
                CaseSensitive = false,
                Encoding = Encoding.UTF8
            };
            // Load has to run before FillAlphabet so the alphabet is applied to the loaded
            // dictionary.
            customDictionary.Load();
            FillAlphabet(customDictionary, criteria.Alphabet);

            // Shared dictionaries are turned off, so this checker consults only the user's custom
            // dictionary.
            var checker = new SpellCheckerBase
            {
                Culture = culture,
                UseSharedDictionaries = false
            };

            checker.Dictionaries.Add(customDictionary);

            var baseHelper = new DictionaryHelper(checker, DictionaryCollection.Empty);
            // The factory decides which IDictionaryHelper wraps the base helper.
            return _dictionaryHelperFactory.CreateHelper(baseHelper);
        }

        protected override IDictionaryHelper ResolveDictionary(SpellingLanguageCriteria criteria)
        {
            if (!_systemUtils.Directory.Exists(_settings.Paths.AppDataUserDictionaries))
            {
                _systemUtils.Directory.Create(_settings.Paths.AppDataUserDictionaries);
            }

            string dictionaryFullName = _systemUtils.Path.Combine(_settings.Paths.AppDataUserDictionaries, GetDictionaryName(criteria.Language));

            // The new file goes through the same registration path as files found by scanning.
            _systemUtils.File.Create(dictionaryFullName);
            LoadDictionaries(new[] { dictionaryFullName });

            // This reads back the path registered just above; GetOrAdd stores null if the language
            // produced no entry.
            return CreateDictionaryHelper(criteria, _dictionaries.GetOrAdd(criteria.Language, x => null));
        }

        protected override string GetDictionaryName(Language language)
        {
            // For example, a language with code "fr" maps to "fr.ucustom", which LoadDictionaries
            // resolves back to "fr".
            return $"{language.Code}.ucustom";
        }

        private static void FillAlphabet(SpellCheckerDictionaryBase dictionary, IEnumerable<AlphabetCharSet> alphabet)
        {
            var ms = new MemoryStream();

            using (var sw = new StreamWriter(ms, Encoding.UTF8))
            {
                var chars = GetChars(alphabet);
                sw.Write(chars);
                sw.Flush();
                // Rewinding is needed because the writer left the stream position at the end;
                // disposing the writer afterwards also closes the stream.
                ms.Position = 0;
                dictionary.FillAlphabetFromStream(ms);
            }
        }

        private static char[] GetChars(IEnumerable<AlphabetCharSet> alphabet)
        {
            // Each entry is an inclusive code range, e.g. Start 97 and Finish 99 give a count of 3
            // and the chars 'a', 'b', 'c'. A Finish below Start - 1 makes the count negative, and
            // Enumerable.Range then throws.
            return alphabet.Select(entry => new { entry, unicodeRange = Enumerable.Range(entry.Start, entry.Finish - entry.Start + 1) })
                           .SelectMany(c => c.unicodeRange, (c, charCode) => (char)charCode).ToArray();
        }
    }
}
