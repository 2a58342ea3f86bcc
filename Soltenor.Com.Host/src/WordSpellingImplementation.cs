/*
 * Runs a hidden Word instance through COM interop and uses one blank document in it as a scratch
 * buffer for spell checks. Each check writes the requested word into that document, sets its
 * language and asks Word for spelling suggestions, passing the first custom dictionary if there is
 * one. Start creates Word and the document, and Stop closes and releases both. The shared _status
 * field tells the check methods whether they must start Word first. A COM failure during a check
 * triggers restarts, limited to three until more than 300 seconds pass since the last one; after
 * that the original exception is rethrown.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Word;
using Soltenor.Com.Client;

namespace Soltenor.Com.Host
{
    /// <summary>
    /// Exported to MEF under the contract name "WordAutomation" rather than by type.
    /// </summary>
    [Export("WordAutomation")]
    internal class WordSpellingImplementation : IWordSpellingService, IDisposable
    {
        private LoadStatus _status = LoadStatus.NotLoaded;
        /// <summary>
        /// Seconds after the last restart once which the counter is cleared; for example, a failure
        /// 301 seconds after the last restart starts again from zero restarts.
        /// </summary>
        private const int RestartCountResetCooldown = 300;
        /// <summary>
        /// Once _restartCount reaches 3, failures are rethrown instead of retried, until the
        /// cooldown clears the counter.
        /// </summary>
        private const int AllowedRestartCount = 3;
        private _Application _application;
        private _Document _document;
        private int _restartCount;
        /// <summary>
        /// Starts at the default DateTime, far in the past, so the first failure or load always
        /// clears the counter.
        /// </summary>
        private DateTime _lastRestart;

        /// <summary>
        /// A correctly spelled word gets only the correct flag; suggestions are gathered only when
        /// Word reports an error.
        /// </summary>
        public CheckResponse CheckWord(CheckRequest checkRequest)
        {
            EnsureLoaded();
            var checkResponse = CheckResponse.CreateBuilder();
            try
            {
            var wordRange = _document.Content;
            // Assigning Text replaces the whole document body with the word. WholeStory then
            // stretches the range over the entire document, so the language and the check cover
            // exactly that text.
            wordRange.Text = checkRequest.Word;
            wordRange.WholeStory();
            wordRange.LanguageID = (WdLanguageID) checkRequest.LanguageId;
            // FirstOrDefault yields null when the custom dictionary collection is empty, and that
            // null is passed on as the dictionary argument.
            var spellingSuggestions = wordRange.GetSpellingSuggestions(_application.CustomDictionaries.Cast<object>().FirstOrDefault());
                if (spellingSuggestions.SpellingErrorType == WdSpellingErrorType.wdSpellingCorrect)
                {
                    return checkResponse.SetCorrect(true).Build();
                }
                foreach (SpellingSuggestion spellingSuggestion in spellingSuggestions)
                {
                    checkResponse.AddSuggestions(spellingSuggestion.Name);
                }
                return checkResponse.SetCorrect(false).Build();
            }
            catch (COMException)
            {
                // Marking the instance failed makes the restart loop below run even though the
                // previous Start left it Loaded.
                _status = LoadStatus.LoadFailed;
                if ((DateTime.Now - _lastRestart).TotalSeconds > RestartCountResetCooldown)
                {
                    _restartCount = 0;
                }

                // Each Restart that succeeds sets Loaded and ends the loop after one pass; a Start
                // that throws leaves the loop through the exception.
                while (_restartCount < AllowedRestartCount && _status != LoadStatus.Loaded)
                {
                    Restart();
                }

                if (_status == LoadStatus.Loaded)
                {
                    // Retries on the fresh instance. A repeated failure lands here again, but
                    // _lastRestart was just set, so the counter is not cleared. After three
                    // restarts the loop is skipped and the exception is rethrown, which bounds the
                    // recursion.
                    return CheckWord(checkRequest);
                }
                // Rethrows the original COMException with its stack once no restarts remain.
                throw;
            }
        }

        /// <summary>
        /// Unlike CheckWord, this method always fills the suggestion list and reports the correct
        /// flag alongside it.
        /// </summary>
        public CheckResponse GetSuggestions(CheckRequest checkRequest)
        {
            EnsureLoaded();
            var checkResponse = CheckResponse.CreateBuilder();
            try
            {
                var wordRange = _document.Content;
                wordRange.Text = checkRequest.Word;
                wordRange.WholeStory();
                wordRange.LanguageID = (WdLanguageID) checkRequest.LanguageId;
                var spellingSuggestions = wordRange.GetSpellingSuggestions(_application.CustomDictionaries.Cast<object>().FirstOrDefault());
                checkResponse.SetCorrect(spellingSuggestions.SpellingErrorType == WdSpellingErrorType.wdSpellingCorrect);
                foreach (SpellingSuggestion spellingSuggestion in spellingSuggestions)
                {
                    checkResponse.AddSuggestions(spellingSuggestion.Name);
                }
                return checkResponse.Build();
            }
            catch (COMException)
            {
                _status = LoadStatus.LoadFailed;
                if ((DateTime.Now - _lastRestart).TotalSeconds > RestartCountResetCooldown)
                {
                    _restartCount = 0;
                }
                while (_restartCount < AllowedRestartCount && _status != LoadStatus.Loaded)
                {
                    Restart();
                }

                if (_status == LoadStatus.Loaded)
                {
                    // Retried like CheckWord and bounded by the same counter.
                    return GetSuggestions(checkRequest);
                }
                throw;
            }
        }

        /// <summary>
        /// Called before every check; it starts Word on first use or after a Stop.
        /// </summary>
        private void EnsureLoaded()
        {
            if (_status != LoadStatus.Loaded || _document == null || _application == null)
            {
                if ((DateTime.Now - _lastRestart).TotalSeconds > RestartCountResetCooldown)
                {
                    _restartCount = 0;
                }
                // If the status is Loaded but a reference is null, this loop does not run and the
                // check below throws.
                while (_restartCount < AllowedRestartCount && _status != LoadStatus.Loaded)
                {
                    Restart();
                }
                // Throws when the restart budget is spent, for example on a fourth attempt within
                // 300 seconds of the last of three restarts.
                if (_status != LoadStatus.Loaded || _document == null || _application == null)
                    throw new InvalidOperationException("Word automation host is not loaded, spelling check cannot be performed");
            }
        }

        private void Restart()
        {
            Start(None.DefaultInstance);
            // The counter and timestamp change only after Start returns, so a Start that throws is
            // not counted.
            _restartCount++;
            _lastRestart = DateTime.Now;
        }

        /// <summary>
        /// Called by Restart and through the RPC dispatch. It returns the IDs of installed
        /// languages that have an active spelling dictionary.
        /// </summary>
        public StartResponse Start(None none)
        {
            try
            {
                // A Word left from an earlier Start is quit first. Stop throws if Word is already
                // gone. In that case the references are dropped instead of closed.
                Stop(none);
            }
            catch (COMException)
            {
                _document = null;
                _application = null;
                _status = LoadStatus.NotLoaded;
            }
            StartResponse.Builder start = StartResponse.CreateBuilder();
            // The interop coclass creates Word by its CLSID (000209FF-0000-0000-C000-000000000046).
            var application = new Application();
            // Keeps the Word window hidden.
            application.Visible = false;
            _application = application;
            // This blank document is the scratch buffer the check methods overwrite.
            _document = _application.Documents.Add();
            foreach (Language language in _application.Languages)
            {
                if (language.ActiveSpellingDictionary != null)
                {
                    // The WdLanguageID value is sent as an integer, the same form
                    // CheckRequest.LanguageId is cast back from.
                    start.AddLanguageId((int)language.ID);
                }
            }
            _status = LoadStatus.Loaded;
            return start.Build();
        }

        /// <summary>
        /// After the first call both references are null, so later calls only reset the status.
        /// </summary>
        public None Stop(None none)
        {
            // Boxed false for the by-ref SaveChanges argument, so the scratch text is discarded.
            object saveChanges = false;
            if (_document != null)
            {
                _document.Close(ref saveChanges, Type.Missing, Type.Missing);
                if (Marshal.IsComObject(_document)) Marshal.ReleaseComObject(_document);
                _document = null;
            }
            if (_application != null)
            {
                // Word is quit only if no other documents remain open in it; otherwise only this
                // reference is dropped.
                if (_application.Documents.Count == 0)
                {
                    _application.Quit(ref saveChanges, Type.Missing, Type.Missing);
                    if (Marshal.IsComObject(_application)) Marshal.ReleaseComObject(_application);
                }
                _application = null;
            }
            _status = LoadStatus.NotLoaded;
            return none;
        }

        /// <summary>
        /// Identical to Stop; both names are part of the service interface.
        /// </summary>
        public None Close(None none)
        {
            return Stop(none);
        }

        /// <summary>
        /// Quits Word when the owner disposes this object, for example a Dispatch or ServerStub
        /// created with disposal enabled.
        /// </summary>
        public void Dispose()
        {
            Stop(None.DefaultInstance);
        }
    }
}
