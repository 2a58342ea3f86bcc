/*
 * Offers word-form lookup and editing on top of a cache service, and controls which storage that
 * cache reads from. SetStorage opens a storage for a path under a lock, registers it with the
 * cache and reports the outcome. Every failure tears the current storage down, so the three
 * current-storage fields end up either all set or all cleared. Lookups, saves, deletes and flushes
 * go straight to the cache and act on whatever storage was set last.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.DataStorage.Domain;
using Soltenor.DataStorage.Factories;
using Soltenor.DataStorage.Storages;
using Soltenor.DataStorage.Repositories;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Terminology.WordForms.Models;
using Soltenor.Terminology.WordForms.Services.Interfaces;
using Soltenor.Terminology.WordForms.Storage;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.System;

using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Logs;
using System.IO;
using Soltenor.Core.Exceptions;

namespace Soltenor.Terminology.WordForms.Services.Implementations
{
    [Export(typeof(IWordFormsService))]
    class WordFormService : IWordFormsService
    {
        private readonly IStorageFactory _storageFactory;
        private readonly IConfigSettings _appSettings;
        private readonly ICacheWordFormService _cacheWordFormService;
        /// <summary>
        /// Serializes SetStorage, including any default-storage rebuild it triggers, so two callers
        /// cannot open or dispose storages at the same time.
        /// </summary>
        private readonly object _setStorageLock = new object();

        /// <summary>
        /// These three describe the open storage; they are written only under _setStorageLock and
        /// are cleared together by DisposeCurrentStorage.
        /// </summary>
        private IStorage _currentStorage;
        private string _currentStoragePath;
        private SetStorageResult _currentStorageResult;

        [ImportingConstructor]
        public WordFormService(IStorageFactory storageFactory, ISystemUtils systemUtils, IConfigSettings appSettings, ICacheWordFormService cacheWordFormService)
        {
            _storageFactory = storageFactory;
            _appSettings = appSettings;
            _cacheWordFormService = cacheWordFormService;
        }

        public SetStorageResult SetStorage(string path)
        {
            lock (_setStorageLock)
            {
                // A repeat call for the same path, compared case-insensitively, reuses the open
                // storage and returns the earlier result object instead of reopening it.
                if (_currentStorage != null && _currentStorageResult != null && !string.IsNullOrEmpty(_currentStoragePath) &&
                    string.Equals(_currentStoragePath, path, StringComparison.OrdinalIgnoreCase))
                {
                    return _currentStorageResult;
                }

                var setStorageResult = new SetStorageResult();
                try
                {
                    // The old storage is released before the new one is opened, so a failed open
                    // leaves no storage set rather than the previous one.
                    DisposeCurrentStorage();
                    _currentStorage = _storageFactory.GetStorage(path, _appSettings.Paths.AppData, new WordFormsDatabaseSchema());
                    _currentStoragePath = path;
                    SetRepository(_currentStorage);
                    setStorageResult.IsStorageSet = true;
                    setStorageResult.StoragePath = _currentStorage.StoragePath;
                    // True when the path the factory ended up using differs from the requested
                    // path; this comparison is case-sensitive.
                    setStorageResult.IsLocationChanged = _currentStorage.StoragePath != path;
                    setStorageResult.IsRecoveredFromCorruption = _currentStorage.IsRecoveredFromCorruption;
                    setStorageResult.CorruptedBackupPath = _currentStorage.CorruptedBackupPath;
                    _currentStorageResult = setStorageResult;
                }
                catch (LicenseRestrictionException)
                {
                    // Each recognized failure sets its own flag and leaves IsStorageSet false.
                    DisposeCurrentStorage();
                    setStorageResult.ShareAccessDenied = true;
                }
                catch (NetworkBusyException)
                {
                    DisposeCurrentStorage();
                    setStorageResult.IsTransientFailure = true;
                }
                catch (EmptyDatabaseException)
                {
                    DisposeCurrentStorage();
                    // Only an empty database at the default path is rebuilt; an empty database
                    // anywhere else just returns an unset result.
                    if (string.Equals(path, _appSettings.Paths.TerminologyStorageDefaultPath, StringComparison.OrdinalIgnoreCase))
                    {
                        RecreateDefaultStorage(path, setStorageResult);
                    }
                }
                catch (Exception e)
                {
                    try
                    {
                        // Unrecognized failures are appended to a log file in the app data folder;
                        // any error while writing that file is ignored so the teardown below still
                        // runs.
                        System.IO.File.AppendAllText(
                            System.IO.Path.Combine(_appSettings.Paths.AppData, "wordforms-debug.log"),
                            $"{DateTime.Now}: SetStorage failed for path '{path}'\n{e}\n\n");
                    }
                    catch { /* diagnostic logging is best-effort */ }
                    DisposeCurrentStorage();
                }
                return setStorageResult;
            }
        }

        /// <summary>
        /// Deletes the default storage file and opens it again through the same factory call. The
        /// recovery fields of the result stay at their defaults. A second failure is logged and
        /// leaves no storage set.
        /// </summary>
        private void RecreateDefaultStorage(string path, SetStorageResult result)
        {
            try
            {
                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                }
                _currentStorage = _storageFactory.GetStorage(path, _appSettings.Paths.AppData, new WordFormsDatabaseSchema());
                _currentStoragePath = path;
                SetRepository(_currentStorage);
                result.IsStorageSet = true;
                result.StoragePath = _currentStorage.StoragePath;
                result.IsLocationChanged = _currentStorage.StoragePath != path;
                _currentStorageResult = result;
            }
            catch (Exception retryError)
            {
                CrashFileLogger.Log(retryError, "WordFormService.RecreateDefaultStorage: " + path);
                DisposeCurrentStorage();
            }
        }

        /// <summary>
        /// The fields are cleared before teardown so state is reset even if disposal throws, and
        /// with nothing open the method returns early, so a second call does nothing. The cache's
        /// repository is reset before the provider is disposed, and each step is caught on its own
        /// so one failure does not skip the other.
        /// </summary>
        private void DisposeCurrentStorage()
        {
            var storage = _currentStorage;
            _currentStorage = null;
            _currentStoragePath = null;
            _currentStorageResult = null;
            if (storage == null)
            {
                return;
            }
            try { _cacheWordFormService.ResetRepository(); }
            catch (Exception e) { CrashFileLogger.Log(e, "WordFormService.DisposeCurrentStorage.ResetRepository"); }
            try { (storage.GetProvider() as IDisposable)?.Dispose(); }
            catch (Exception e) { CrashFileLogger.Log(e, "WordFormService.DisposeCurrentStorage"); }
        }

        /// <summary>
        /// Returns null when no storage is set or when the last SetStorage failed.
        /// </summary>
        public IStorage GetCurrentStorage()
        {
            return _currentStorage;
        }

        public IEnumerable<WordForm> GetForms(string word, Language language)
        {
            return _cacheWordFormService.GetForms(word, language);
        }

        public WordForm Get(string word, Language language)
        {
            // Null when the cache has no form for the word.
            return GetForms(word, language).FirstOrDefault();
        }

        public IEnumerable<WordForm> GetForms(IEnumerable<string> words, Language language)
        {
            // Deferred: each word is looked up only when the result is enumerated, and again on
            // every enumeration.
            return words.SelectMany(w => GetForms(w, language));
        }

        /// <summary>
        /// Returns the input words plus the correct forms found for them, space-normalized,
        /// trimmed, without empties, and lowercased with the language's culture unless
        /// case-sensitive. Duplicates are removed before normalizing: for example, "Run" and a
        /// correct form "run " both survive Union, then both come out as "run".
        /// </summary>
        public IEnumerable<string> GetNormalizedVariations(List<string> words, Language language, bool isCaseSensitive)
        {
            var wordForms = GetForms(words, language);

            var correct = wordForms.SelectMany(f => f.CorrectForms);
            var union = words.Union(correct);
            var result = union.Select(v => v.NormalizedSpaces().Trim()).Where(v => !string.IsNullOrEmpty(v));
            if (!isCaseSensitive)
            {
                result = result.Select(v => v.ToLower(language.Culture));
            }

            return result;
        }

        public void Save(WordForm wordForm)
        {
            _cacheWordFormService.Save(wordForm);
        }
        /// <summary>
        /// Each form is saved through its own cache call, in order; no transaction is opened here.
        /// </summary>
        public void Save(IEnumerable<WordForm> wordForms)
        {
            foreach (var wordForm in wordForms)
            {
                _cacheWordFormService.Save(wordForm);
            }
        }

        public IEnumerable<WordForm> GetAll()
        {
            return _cacheWordFormService.GetAll();
        }

        public void ClearAll()
        {
            _cacheWordFormService.ClearAll();
        }

        public void Delete(WordForm wordForm)
        {
            _cacheWordFormService.Delete(wordForm);
        }

        public void Flush()
        {
            _cacheWordFormService.Flush();
        }
        
        /// <summary>
        /// Points the cache at the given storage; every lookup and save after this goes to it.
        /// </summary>
        private void SetRepository(IStorage storage)
        {
            _cacheWordFormService.SetRepository(storage);
        }

    }
}
