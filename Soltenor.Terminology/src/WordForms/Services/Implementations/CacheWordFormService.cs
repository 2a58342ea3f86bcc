/*
 * Keeps an in-memory cache of words and their forms that callers edit locally, and synchronizes it
 * with a words repository and a word-forms repository. SetRepository opens both repositories and
 * loads the cache. Save and Delete change only the cache, stamping ModifiedDateTime as they go.
 * UpdateDatabase runs on three event-bus messages and on Flush: it gathers repository rows and
 * cached entries changed since the last sync, merges them, writes them in one transaction and
 * reloads the cache. _repositoryLock serializes repository swaps and syncs, while Save, Delete and
 * the readers work on the concurrent dictionaries outside the lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.Messages.Report;
using Soltenor.Core.Messaging;
using Soltenor.DataStorage.Helpers;
using Soltenor.DataStorage.Storages;
using Soltenor.Terminology.WordForms.Models;
using Soltenor.Terminology.WordForms.Services.Interfaces;
using Soltenor.Utilities.Logs;
using Soltenor.Utilities.Languages;
using Word = Soltenor.Terminology.WordForms.Models.WordModel;

namespace Soltenor.Terminology.WordForms.Services.Implementations
{
    [Export(typeof(ICacheWordFormService))]
    class CacheWordFormService : ICacheWordFormService
    {
        /// <summary>
        /// Handed to every repository created in SetRepository.
        /// </summary>
        private readonly IQueryHelper _queryHelper;

        /// <summary>
        /// Null until SetRepository succeeds, and again after ResetRepository or a failed sync;
        /// UpdateDatabase skips syncing while either repository is null.
        /// </summary>
        private IWordsRepository _wordsRepository;

        private IWordFormsRepository _wordFormsRepository;

        /// <summary>
        /// Cached words keyed by Id; entries Save flags as deleted stay here until the next reload
        /// drops them.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, Word> _wordsCache;

        /// <summary>
        /// Cached forms keyed by their own Id; each points to its word through WordId.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, WordFormModel> _wordFormsCache;

        /// <summary>
        /// Stays at DateTime.MinValue until the first load. Both change queries compare against it,
        /// so local entries stamped at or after it and repository words newer than it count as
        /// changes.
        /// </summary>
        private DateTime _lastSyncTime;

        private readonly object _repositoryLock = new object();

        [ImportingConstructor]
        public CacheWordFormService(IQueryHelper queryHelper, IEventBus eventBus)
        {
            _queryHelper = queryHelper;
            _wordsCache = new ConcurrentDictionary<Guid, Word>();
            _wordFormsCache = new ConcurrentDictionary<Guid, WordFormModel>();

            // Each of the three messages starts a sync; the string is used only in the crash-log
            // text.
            eventBus.Subscribe<StartCheckingMessage>(this, _ => UpdateDatabase("StartCheckingMessage"));
            eventBus.Subscribe<ReportClosedMessage>(this, _ => UpdateDatabase("ReportClosedMessage"));
            eventBus.Subscribe<WordFormEditorClosed>(this, _ => UpdateDatabase("WordFormEditorClosed"));
        }

        /// <summary>
        /// Disposes any previous repositories, opens new ones from the storage provider and reloads
        /// the cache. If the load throws, the new repositories are disposed and nulled and the
        /// cache emptied before the exception is rethrown, so later syncs do nothing.
        /// </summary>
        public void SetRepository(IStorage storage)
        {
            lock (_repositoryLock)
            {
                if (_wordsRepository != null)
                {
                    _wordsRepository.Dispose();
                }

                if (_wordFormsRepository != null)
                {
                    _wordFormsRepository.Dispose();
                }

                _wordsRepository = new WordsRepository(storage.GetProvider(), _queryHelper);
                _wordFormsRepository = new WordFormsRepository(storage.GetProvider(), _queryHelper);

                try
                {
                    ClearAll();
                    FillCache();
                    // Set after the fill so that only edits made from now on count as local
                    // changes.
                    _lastSyncTime = DateTime.UtcNow;
                }
                catch
                {
                    _wordsRepository.Dispose();
                    _wordFormsRepository.Dispose();
                    _wordsRepository = null;
                    _wordFormsRepository = null;
                    ClearAll();
                    throw;
                }
            }
        }

        public void ResetRepository()
        {
            lock (_repositoryLock)
            {
                // Dispose errors are swallowed so the reset always ends with null repositories and
                // an empty cache.
                try { _wordsRepository?.Dispose(); } catch { }
                try { _wordFormsRepository?.Dispose(); } catch { }
                _wordsRepository = null;
                _wordFormsRepository = null;
                ClearAll();
            }
        }

        /// <summary>
        /// If another live cached word with a different Id has the same base word, language and
        /// case sensitivity, and this word is not deleted, the incoming forms are merged into that
        /// word and this word is not cached. Otherwise this word and its forms replace their cache
        /// entries.
        /// </summary>
        public void Save(WordForm wordForm)
        {
            var word = wordForm.WordModel;

            // FirstOrDefault returns a default pair when nothing matches, so Key is then
            // Guid.Empty.
            var existWordForm = _wordsCache.FirstOrDefault(x => x.Key != word.Id &&
                x.Value.BaseWord == word.BaseWord && x.Value.Lcid == word.Lcid && x.Value.IsCaseSensitive == word.IsCaseSensitive &&
                !x.Value.IsDeleted);

            if (existWordForm.Key != Guid.Empty && !word.IsDeleted)
            {
                var existingWordForms = _wordFormsCache.Values.Where(f => f.WordId == existWordForm.Value.Id && !f.IsDeleted).ToList();

                foreach (var form in wordForm.CorrectFormModels.Union(wordForm.IncorrectFormModels))
                {
                    // Adds only texts not already present with the same IsCorrect value. Example:
                    // the existing word has correct "ran"; incoming correct "ran" and incorrect
                    // "runned" add only "runned", because there are no existing incorrect forms
                    // and All over an empty set is true.
                    if (existingWordForms.Where(x => x.IsCorrect == form.IsCorrect).All(x => x.Form != form.Form))
                    {
                        var newWordForm = new WordFormModel(existWordForm.Value.Id)
                        {
                            IsCorrect = form.IsCorrect,
                            Form = form.Form
                        };

                        // A new key stores this instance; an existing key stores a clone instead.
                        _wordFormsCache.AddOrUpdate(newWordForm.Id, newWordForm, (x, y) => (WordFormModel) newWordForm.Clone());
                        // Forms are not scanned by time, so stamping the word is what lets
                        // GetLatestLocalChanges pick up the new form at the next sync.
                        existWordForm.Value.ModifiedDateTime = DateTime.UtcNow;
                    }
                }
            }
            else
            {
                word.ModifiedDateTime = DateTime.UtcNow;
                _wordsCache.AddOrUpdate(word.Id, word, (x, y) => (Word) word.Clone());

                List<WordFormModel> formsToSave = wordForm.CorrectFormModels.Union(wordForm.IncorrectFormModels).ToList();
                // Cached forms of this word that are missing from the list, compared by
                // List.Contains and so by the model's Equals.
                var toDelete = _wordFormsCache.Values.Where(f => f.WordId == word.Id && !formsToSave.Contains(f)).ToList();
                // Flagged rather than removed so the next sync writes the deletion to the
                // repository.
                toDelete.ForEach(f => f.IsDeleted = true);

                foreach (WordFormModel toDeleteForm in toDelete)
                {
                    toDeleteForm.ModifiedDateTime = DateTime.UtcNow;
                    _wordFormsCache.AddOrUpdate(toDeleteForm.Id, toDeleteForm, (x, y) => (WordFormModel)toDeleteForm.Clone());
                }

                foreach (WordFormModel form in formsToSave)
                {
                    form.ModifiedDateTime = DateTime.UtcNow;
                    _wordFormsCache.AddOrUpdate(form.Id, form, (x, y) => (WordFormModel)form.Clone());
                }

                // A word already stored in the repository that is left with no live forms is
                // itself flagged deleted; a new word with no forms stays live.
                if (!word.IsNew && !_wordFormsCache.Values.Any(f => f.WordId == word.Id && !f.IsDeleted))
                {
                    word.ModifiedDateTime = DateTime.UtcNow;
                    word.IsDeleted = true;
                    _wordsCache.AddOrUpdate(word.Id, word, (x, y) => (Word) word.Clone());
                }
            }
        }

        /// <summary>
        /// Because the word is flagged first, Save takes its replacing branch and stores every form
        /// with its deleted flag set.
        /// </summary>
        public void Delete(WordForm wordForm)
        {
            wordForm.WordModel.IsDeleted = true;
            foreach (WordFormModel form in wordForm.CorrectFormModels)
            {
                form.IsDeleted = true;
            }

            foreach (WordFormModel form in wordForm.IncorrectFormModels)
            {
                form.IsDeleted = true;
            }

            Save(wordForm);
        }

        /// <summary>
        /// Leaves the repositories and _lastSyncTime untouched.
        /// </summary>
        public void ClearAll()
        {
            _wordsCache.Clear();
            _wordFormsCache.Clear();
        }

        public void Flush()
        {
            UpdateDatabase("Flush");
        }

        public IEnumerable<WordForm> GetAll()
        {
            List<Word> words = _wordsCache.Values.Where(w => !w.IsDeleted).ToList();
            // Keeps only live forms whose word is also live.
            List<WordFormModel> wordForms = _wordFormsCache.Values.Where(wf => !wf.IsDeleted && words.Select(w => w.Id).Contains(wf.WordId)).ToList();
            return CreateWordForms(words, wordForms);
        }

        public IEnumerable<WordForm> GetForms(string word, Language language)
        {
            // Base word is compared case-insensitively with the invariant culture, and language by
            // Lcid; IsCaseSensitive is not checked here.
            List<Word> words = _wordsCache.Values.Where(w => !w.IsDeleted && w.BaseWord.Equals(word, StringComparison.InvariantCultureIgnoreCase) && w.Lcid == language.Id).ToList();
            List<WordFormModel> wordForms = _wordFormsCache.Values.Where(wf => !wf.IsDeleted && words.Select(w => w.Id).Contains(wf.WordId)).ToList();
            return CreateWordForms(words, wordForms);
        }

        private static IEnumerable<WordForm> CreateWordForms(List<Word> words, List<WordFormModel> wordForms)
        {
            // Select is deferred, so WordForm objects are built from these snapshot lists each
            // time the result is enumerated.
            return words.Select(w => new WordForm(w, wordForms.Where(f => f.WordId == w.Id).ToList()));
        }

        /// <summary>
        /// Unlike SetRepository, failures here are logged and not rethrown. The repositories are
        /// disposed and nulled and the cache emptied, so every later call returns at once until
        /// SetRepository runs again.
        /// </summary>
        private void UpdateDatabase(string trigger = "<unknown>")
        {
            lock (_repositoryLock)
            {
                if (_wordsRepository == null || _wordFormsRepository == null)
                {
                    return;
                }

                try
                {
                    UpdateDatabaseCore();
                }
                catch (Exception ex)
                {
                    CrashFileLogger.Log(ex, "CacheWordFormService.UpdateDatabase trigger='" + trigger + "'");
                    try
                    {
                        _wordsRepository?.Dispose();
                    }
                    catch { }
                    try
                    {
                        _wordFormsRepository?.Dispose();
                    }
                    catch { }
                    _wordsRepository = null;
                    _wordFormsRepository = null;
                    ClearAll();
                }
            }
        }

        /// <summary>
        /// Both change sets are read before anything is written. After the writes, the whole cache
        /// is rebuilt from the repository, so cached objects are replaced by freshly loaded ones.
        /// </summary>
        private void UpdateDatabaseCore()
        {
            List<WordForm> databaseChanges = GetLatestDatabaseChanges();
            List<WordForm> localChanges = GetLatestLocalChanges();
            var changesQueue = new Queue<WordForm>(Merge(localChanges, databaseChanges));

            if (changesQueue.Count > 0)
            {
                // Counts failures per word Id. A failing entry goes back to the end of the queue:
                // after failure 1 and failure 2 it is re-queued, and at failure 3 it is logged and
                // dropped. The transaction is still committed.
                var retryCounts = new Dictionary<Guid, int>();
                _wordsRepository.BeginTransaction();

                while (changesQueue.Count > 0)
                {
                    WordForm modifiedWordForm = changesQueue.Dequeue();

                    try
                    {
                        _wordsRepository.Save(modifiedWordForm.WordModel);
                        // Cleared only after a successful save. If a form save throws, the word
                        // row has already been written and the whole entry is retried.
                        modifiedWordForm.WordModel.IsNew = false;
                        foreach (WordFormModel wordForm in modifiedWordForm.CorrectFormModels.Union(modifiedWordForm.IncorrectFormModels))
                        {
                            _wordFormsRepository.Save(wordForm);
                            wordForm.IsNew = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        Guid offendingId = modifiedWordForm.WordModel.Id;
                        if (!retryCounts.ContainsKey(offendingId))
                        {
                            retryCounts[offendingId] = 0;
                        }
                        retryCounts[offendingId]++;
                        if (retryCounts[offendingId] < 3)
                        {
                            changesQueue.Enqueue(modifiedWordForm);
                        }
                        else
                        {
                            CrashFileLogger.Log(ex, "CacheWordFormService.UpdateDatabaseCore dropped word '" + offendingId + "'");
                        }
                    }
                }

                _wordsRepository.CommitTransaction();
            }

            // FillCache skips deleted rows, so entries flagged deleted leave the cache here.
            ClearAll();
            FillCache();
            _lastSyncTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Reloads the in-memory words/word-forms caches from the underlying
        /// repositories, skipping deleted rows.
        /// </summary>
        private void FillCache()
        {
            // If either repository is null, the method returns without loading, leaving the cache
            // as the caller left it.
            var repoWords = _wordsRepository == null ? null : System.Linq.Enumerable.ToList(_wordsRepository.GetAll());
            var repoForms = _wordFormsRepository == null ? null : System.Linq.Enumerable.ToList(_wordFormsRepository.GetAll());
            if (repoWords == null || repoForms == null)
            {
                return;
            }
            var wordsToCache = repoWords.Where(w => w != null && !w.IsDeleted).ToList();
            var formsToCache = repoForms.Where(wf => wf != null && !wf.IsDeleted).ToList();
            foreach (var word in wordsToCache)
            {
                word.IsNew = false;
                // TryAdd keeps the first entry when an Id repeats.
                _wordsCache.TryAdd(word.Id, word);
            }
            foreach (var form in formsToCache)
            {
                form.IsNew = false;
                _wordFormsCache.TryAdd(form.Id, form);
            }
        }

        private List<WordForm> GetLatestDatabaseChanges()
        {
            var databaseChanges = new List<WordForm>();
            // Words changed in the repository since the last sync, each paired with all of its
            // stored forms.
            foreach (var word in _wordsRepository.GetWordsYongerThan(_lastSyncTime).ToList())
            {
                var wordForms = _wordFormsRepository.GetForms(word.Id);
                databaseChanges.Add(new WordForm(word, wordForms.ToList()));
            }

            return databaseChanges;
        }

        private List<WordForm> GetLatestLocalChanges()
        {
            var latestLocal = new List<WordForm>();
            // Uses >= so entries stamped exactly at the sync time still count.
            foreach (Word word in _wordsCache.Values.Where(v => v.ModifiedDateTime >= _lastSyncTime))
            {
                // Deleted forms are included so their deletion is written too.
                var wordForms = _wordFormsCache.Values.Where(f => f.WordId == word.Id);
                latestLocal.Add(new WordForm(word, wordForms.ToList()));
            }
            return latestLocal;
        }

        // Merge words
        private List<WordForm> Merge(List<WordForm> localForms, List<WordForm> remoteForms)
        {
            if (!remoteForms.Any())
                return localForms.ToList();

            if (!localForms.Any())
                return new List<WordForm>();

            var duplicateFormsFromRemote = ProcessRemoteForms(remoteForms);

            foreach (WordForm localForm in localForms)
            {
                WordForm match = remoteForms.FirstOrDefault(f =>
                    f.Word == localForm.Word && f.Lcid == localForm.Lcid && f.IsCaseSensitive == localForm.IsCaseSensitive);

                if (match == null)
                {
                    duplicateFormsFromRemote.Add(localForm);
                    continue;
                }

                List<WordFormModel> result = MergeWordForms(localForm.CorrectFormModels.Union(localForm.IncorrectFormModels).ToList(), match.CorrectFormModels.Union(match.IncorrectFormModels).ToList());
                // Keeps the local word model but takes the merged form list.
                duplicateFormsFromRemote.Add(new WordForm(localForm.WordModel, result));
            }

            return duplicateFormsFromRemote;
        }

        /// <summary>
        /// For each remote word, collects the cached forms of every matching cached word and drops
        /// those whose text equals any remote form, whether correct or incorrect. The remaining
        /// local-only forms are emitted under a copy of the remote word. Example: remote "run" has
        /// "ran"; a cached duplicate with another Id has "ran" and "runs"; the result holds only
        /// "runs", now pointing at the remote Id.
        /// </summary>
        private List<WordForm> ProcessRemoteForms(List<WordForm> remoteForms)
        {
            var duplicateFormsFromRemote = new List<WordForm>();
            foreach (WordForm remote in remoteForms)
            {
                // A remote word matches a cached word by Id or by base word, language and case
                // sensitivity, as in Merge.
                List<Word> localSameWords = _wordsCache.Values.Where(w =>
                    w.Id == remote.WordModel.Id || (w.BaseWord == remote.Word && w.Lcid == remote.Lcid && w.IsCaseSensitive == remote.IsCaseSensitive)).ToList();

                List<WordFormModel> localWordForms = _wordFormsCache.Values.Where(wf => localSameWords.Select(w => w.Id).Contains(wf.WordId)).ToList();

                foreach (WordFormModel remoteWordForm in remote.CorrectFormModels.Union(remote.IncorrectFormModels).ToList())
                {
                    List<Guid> sameFormIds = localWordForms.Where(f => f.Form == remoteWordForm.Form).Select(f => f.Id).ToList();
                    localWordForms.RemoveAll(f => sameFormIds.Contains(f.Id)); // remote always wins - remove local if same
                }

                // This copy keeps the identity and language fields, the remote deleted flag and
                // its modified time.
                var word = new Word
                {
                    Id = remote.WordModel.Id,
                    BaseWord = remote.WordModel.BaseWord,
                    IsCaseSensitive = remote.WordModel.IsCaseSensitive,
                    Lcid = remote.WordModel.Lcid,
                    IsDeleted = remote.WordModel.IsDeleted,
                    ModifiedDateTime = remote.WordModel.ModifiedDateTime,
                    IsNew = false
                };

                // Changes the cached form objects themselves, moving forms of a duplicate local
                // word onto the remote word's Id so they are saved under it.
                localWordForms.ForEach(f => f.WordId = word.Id);
                if (localWordForms.Any())
                {
                    duplicateFormsFromRemote.Add(new WordForm(word, localWordForms.ToList()));
                }
            }

            return duplicateFormsFromRemote;
        }

        /// <summary>
        /// Remote forms win unless a local form with the same text has a later ModifiedDateTime, in
        /// which case its IsCorrect and IsDeleted are copied onto the remote form. Local forms with
        /// no remote text match are appended. Only the first local match per text is removed from
        /// the list, which the caller passes as a fresh list.
        /// </summary>
        private static List<WordFormModel> MergeWordForms(List<WordFormModel> localWordForms, List<WordFormModel> remoteWordForms)
        {
            var mergedForms = new List<WordFormModel>();
            foreach (WordFormModel remoteForm in remoteWordForms)
            {
                WordFormModel localForm = localWordForms.FirstOrDefault(f => f.Form == remoteForm.Form);
                if (localForm != null)
                {
                    // Strict < means equal times keep the remote values. Example: remote "ran"
                    // correct at 10:00 and local "ran" incorrect at 10:05 give "ran" incorrect.
                    remoteForm.IsCorrect = remoteForm.ModifiedDateTime < localForm.ModifiedDateTime ? localForm.IsCorrect : remoteForm.IsCorrect;
                    remoteForm.IsDeleted = remoteForm.ModifiedDateTime < localForm.ModifiedDateTime ? localForm.IsDeleted : remoteForm.IsDeleted;
                    localWordForms.Remove(localForm);
                }

                mergedForms.Add(remoteForm);
            }

            mergedForms.AddRange(localWordForms);

            return mergedForms;
        }
    }
}
