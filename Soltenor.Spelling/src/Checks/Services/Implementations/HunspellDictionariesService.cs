/*
 * Keeps a map from languages to Hunspell .dic/.aff file pairs and turns each pair into a
 * spell-checking helper. LoadDictionaries scans the local dictionaries folder and registers each
 * pair whose file name resolves to a known language. When a helper is requested, ResolveDictionary
 * picks the language or its parent. If that dictionary is not registered yet, it downloads and
 * unzips the archive, registers the new files and builds a DevExpress spell checker around them.
 * Failures come back as dedicated helper objects (corrupted, not supported, cannot download)
 * instead of exceptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.XtraSpellChecker;
using DevExpress.XtraSpellChecker.Parser;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Spelling.Checks.Helpers.Implementations;
using Soltenor.Spelling.Checks.Helpers.Interfaces;
using Soltenor.Spelling.Checks.Services.Interfaces;
using Soltenor.Spelling.Domain;
using Soltenor.Spelling.Domain.Criterias;
using Soltenor.Spelling.Resources;
using Soltenor.Core.Tasks;
using Soltenor.Core.Tasks.TaskProgress;
using Soltenor.Core.Tasks.TaskProgress.Service;
using Soltenor.Core.Tasks.TaskProgress.Service.Interfaces;
using Soltenor.Utilities.Compression;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.Logs;
using Soltenor.Utilities.Network;
using Soltenor.Utilities.System;

namespace Soltenor.Spelling.Checks.Services.Implementations
{
    [Export]
    [Export(typeof(IDictionariesService))]
    class HunspellDictionariesService : BaseDictionariesService
    {
        /// <summary>
        /// Lowercase dictionary names, in the form GetDictionaryName produces, that may be
        /// downloaded; a language whose name is not here can only be served through its parent.
        /// </summary>
        private static readonly HashSet<string> _availableDictionaries = new HashSet<string>
        {
            "af", "am", "ar", "az", "be", "bg", "bn", "br", "bs", "ca", "cs", "cy", "da", "de", "de_at", "de_ch", "el", "en", "en_au", "en_ca", "en_gb", "en_nz", "en_za", "es", "es_ar", "es_bo", "es_ca", "es_cl", "es_co", "es_cr", "es_do", "es_ec", "es_gt", "es_hn", "es_mx", "es_ni", "es_pa", "es_pe", "es_pr", "es_py", "es_sv", "es_uy", "et", "eu", "fa", "fo", "fr", "fy", "ga", "gd", "gu", "he", "hi", "hr", "hu", "hy", "id", "is", "it", "ja", "kk", "kn", "ko", "ky", "lo", "lt", "lv", "mg", "mk", "ml", "mn", "mr", "ms", "nl", "nn", "no", "oc", "or", "pa", "pl", "pt", "pt_br", "pt_gz", "ro", "ru", "rw", "sa", "se", "si", "sk", "sl", "sq", "sr", "st", "sv", "sv_fi", "sw", "ta", "ta_in", "te", "th", "tk", "tn", "tr", "ts", "uk", "ur", "uz", "vi", "xh", "zu"
        };
        private readonly INetworkFactory _networkManagerFactory;
        private readonly IZipUtility _zipUtils;
        private readonly IProgressService _progressService;
        private readonly ILogger _logger;

        [ImportingConstructor]
        public HunspellDictionariesService(IConfigSettings settings,
                                           ISystemUtils systemUtils,
                                           INetworkFactory networkManagerFactory,
                                           IZipUtility zipUtils,
                                           ILanguageService languageService,
                                           IDictionaryHelperFactory dictionaryHelperFactory,
                                           IProgressService progressService,
                                           ILogger logger)
            : base(settings, systemUtils, languageService, dictionaryHelperFactory)
        {
            _networkManagerFactory = networkManagerFactory;
            _zipUtils = zipUtils;
            _progressService = progressService;
            _logger = logger;
        }

        public override void LoadDictionaries()
        {
            // Scans every subfolder, lowercasing extensions so ".DIC" and ".dic" match alike;
            // ToList makes the disk scan run once although the result is filtered twice below.
            var regionalizedFiles = _systemUtils.Directory.GetFiles(_settings.Paths.AppDataHunspellDictionaries, "*.*", System.IO.SearchOption.AllDirectories)
                                      .Select(f => new { f, ext = _systemUtils.Path.GetExtension(f).ToLower() })
                                      .Where(c => c.ext == ".dic" || c.ext == ".aff")
                                      .GroupBy(c => c.ext, c => c.f)
                                      .Select(fileGroup => new { Type = fileGroup.Key, Files = fileGroup })
                                      .ToList();

            var dicFiles = regionalizedFiles
                                            .Where(x => x.Type == ".dic")
                                            .SelectMany(x => x.Files);

            var affFiles = regionalizedFiles
                                            .Where(x => x.Type == ".aff")
                                            .SelectMany(x => x.Files);

            LoadDictionaries(dicFiles, affFiles);
        }

        private void LoadDictionaries(IEnumerable<string> dicFiles, IEnumerable<string> affFiles)
        {
            // Pairs each .dic with the .aff whose name without extension is exactly equal
            // (case-sensitive), after turning the name into a language ("en_gb" is looked up as
            // "en-gb"); names resolving to no language, or lacking a matching .aff, are skipped.
            foreach (var dictionaryPath in dicFiles.Select(f => new { Path = f, fileName = _systemUtils.Path.GetFileNameWithoutExtension(f) })
                .Select(c => new { c, language = GetLanguage(c.fileName) })
                .Where(c => c.language.Id != Language.Unresolved.Id)
                .Select(c => new { c, aff = affFiles.FirstOrDefault(x => _systemUtils.Path.GetFileNameWithoutExtension(x) == c.c.fileName) })
                .Where(c => !string.IsNullOrEmpty(c.aff))
                .Select(c => new { c.c.language, Dictionary = new HunspellDictionaryPath(c.c.c.Path, c.aff) }))
            {
                // An existing entry is replaced, so when several pairs map to one language the
                // last one enumerated wins.
                _dictionaries.AddOrUpdate(dictionaryPath.language, dictionaryPath.Dictionary, (x, y) => y);
            }
        }

        protected override IDictionaryHelper CreateDictionaryHelper(SpellingLanguageCriteria criteria, HunspellDictionaryPath paths)
        {
            var culture = criteria.Language.Culture;

            var dictionary = new HunspellDictionary(paths.Main, paths.Affixes, culture);
            try
            {
                // A throw here, or a false Loaded below, both yield a CorruptedDictionaryHelper,
                // so this method returns a checker only around a dictionary that loaded.
                dictionary.Load();
            }
            catch (Exception ex)
            {
                _logger.Error(new Exception("Corrupted dictionary: " + paths.Affixes, ex));
                return new CorruptedDictionaryHelper();
            }

            if (!dictionary.Loaded)
            {
                return new CorruptedDictionaryHelper();
            }

            // Shared dictionaries are turned off so this checker consults only the dictionary
            // added next.
            var spellChecker = new SpellCheckerBase { Culture = culture, UseSharedDictionaries = false };
            spellChecker.Dictionaries.Add(dictionary);

            var helper = new DictionaryHelper(spellChecker, DictionaryCollection.Empty);

            return _dictionaryHelperFactory.CreateHelper(helper);
        }

        protected override IDictionaryHelper ResolveDictionary(SpellingLanguageCriteria criteria)
        {
            var language = criteria.Language;
            // Example: "en-GB" gives "en_gb", which is listed, so this block is skipped; an
            // unlisted name falls back to a parent already registered, otherwise to a downloadable
            // parent, otherwise to NotSupportedDictionaryHelper.
            if (!_availableDictionaries.Contains(GetDictionaryName(language)))
            {
                if (_dictionaries.ContainsKey(language.Parent))
                {
                    return CreateDictionaryHelper(criteria, _dictionaries[language.Parent]);
                }

                if (!_availableDictionaries.Contains(GetDictionaryName(language.Parent)))
                {
                    return new NotSupportedDictionaryHelper();
                }

                // From here on language is the parent, so the download and the file paths use the
                // parent's dictionary name.
                language = criteria.Language.Parent;
            }

            var taskProgressText = string.Format(Messages.DownloadingDictionary, language.EnglishName);
            // A registered language skips the download; otherwise it runs under a progress display
            // and .Result blocks the calling thread until it finishes, its boolean deciding
            // success.
            var result = _dictionaries.ContainsKey(language)
                                     || _progressService.RunProgressAsync(Download(GetDictionaryName(language)), new Core.Tasks.TaskCriteria(), new ProgressOptions(taskProgressText)).Result;
            if (!result)
            {
                return new CannotDownloadDictionaryHelper();
            }

            // Paths are built for the resolved language but also stored under the originally
            // requested one.
            return CreateDictionaryHelper(criteria, CreateDictionaryPath(criteria.Language, language));
        }

        protected override string GetDictionaryName(Language language)
        {
            // Example: "de-DE" becomes "de_de", whose two halves match, so the name is "de";
            // "pt-BR" stays "pt_br".
            var dictionaryName = language.Code.Replace("-", "_").ToLower();
            var splittedDictionaryName = dictionaryName.Split('_');
            if (splittedDictionaryName.Length == 2 && splittedDictionaryName[0] == splittedDictionaryName[1])
            {
                return splittedDictionaryName[0];
            }

            return dictionaryName;
        }

        protected Language GetLanguage(string dictionaryFileName)
        {
            // Reverses GetDictionaryName's separator change: file "pt_br" is looked up as "pt-br".
            return _languageService.Get(dictionaryFileName.Replace("_", "-"), true);
        }

        private async Task Download(string dictionaryName)
        {
            using (var networkManager = _networkManagerFactory.Create())
            {
                // The archive name is the dictionary name plus ".zip", appended to the site's
                // dictionary base address.
                string url = $"{Soltenor.Utilities.Network.Urls.Site.HunspellDictionariesUrl}{dictionaryName}.zip";
                var file = await networkManager.DownloadData(url);
                // Null data becomes an exception so the download task faults instead of completing
                // as if it succeeded.
                if (file == null)
                {
                    throw new Exception();
                }

                // The archive goes to a temporary file and is extracted into the dictionaries
                // folder, where CreateDictionaryPath expects a subfolder named after the
                // dictionary.
                var path = _systemUtils.Path.GetTempFileName();
                _systemUtils.File.WriteAllBytes(path, file);
                _zipUtils.Decompress(path, _settings.Paths.AppDataHunspellDictionaries);
            }
        }

        private HunspellDictionaryPath CreateDictionaryPath(Language originalLanguage, Language dictionaryLanguage)
        {
            var dictionaryName = GetDictionaryName(dictionaryLanguage);
            // Expected layout after extraction: <dictionaries folder>/<name>/<name>.dic and .aff,
            // for example de/de.dic and de/de.aff.
            var dic = _systemUtils.Path.Combine(_settings.Paths.AppDataHunspellDictionaries, dictionaryName, $"{dictionaryName}" + ".dic");
            var aff = _systemUtils.Path.Combine(_settings.Paths.AppDataHunspellDictionaries, dictionaryName, $"{dictionaryName}" + ".aff");
            // Registers the pair under the language its file name resolves to, which can differ
            // from dictionaryLanguage.
            LoadDictionaries(new[] { dic }, new[] { aff });
            // The inner GetOrAdd runs first: if dictionaryLanguage has no entry of its own it
            // takes its parent's; the outer call then stores that same path under the original
            // language unless it already has one.
            return _dictionaries.GetOrAdd(originalLanguage, _dictionaries.GetOrAdd(dictionaryLanguage, x => _dictionaries[x.Parent]));
        }
    }
}
