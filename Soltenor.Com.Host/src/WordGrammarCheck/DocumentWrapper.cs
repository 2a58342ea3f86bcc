/*
 * Checks text for grammar errors by driving a document, created through ApplicationWrapper, with
 * late-bound calls. Callers load text with SetContent and then call CheckContent, which turns each
 * reported grammatical error into an ErrorData. It finds the flagged span by selecting characters
 * one at a time and checking whether the "Grammar" command bar shows suggestion controls. If
 * errors are reported but none of them yields a suggestion, CheckContentHeuristic replaces the
 * document text with growing word windows and re-checks each window. Dispose marks the document as
 * saved, closes it, and then disposes the application.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Soltenor.Com.Host.WordGrammarCheck
{
    class DocumentWrapper : IDisposable
    {
        const string GrammarBarName = "Grammar";
        const int SuggestionControlId = 0;

        /// <summary>
        /// Late-bound document object from the application, so each member below is resolved only
        /// at run time.
        /// </summary>
        readonly dynamic _document;
        readonly ApplicationWrapper _application;

        public DocumentWrapper()
        {
            _application = new ApplicationWrapper();
            _document = _application.CreateDocument();
        }

        public void ClearContent()
        {
            // Deletes everything from the start to the end of the content, so the next SetContent
            // starts from an empty document.
            _document.Range(_document.Content.Start, _document.Content.End).Delete();
        }

        public void SetContent(string content, int languageId)
        {
            var range = _document.Range(_document.Content.Start, _document.Content.End);
            range.Text = content;
            // Sets the language on the same range that received the text, so later grammar checks
            // use that language.
            range.LanguageID = languageId;
        }

        /// <summary>
        /// The ids of the languages Word has a grammar dictionary for.
        /// </summary>
        public List<int> GetGrammarLanguageIds()
        {
            var languageIds = new List<int>();
            foreach (var language in _document.Application.Languages)
            {
                if (language.ActiveGrammarDictionary != null)
                {
                    // Each language's ID is cast to int so it can be stored in the typed list.
                    languageIds.Add((int)language.ID);
                }
            }
            return languageIds;
        }

        public List<ErrorData> CheckContent()
        {
            // Turns on grammar marking and turns off spelling marking before the error collection
            // is read.
            SetUpGrammarCheck();

            var grammaticalErrors = new List<ErrorData>();
            foreach (var error in _document.GrammaticalErrors)
            {
                grammaticalErrors.Add(ProcessError(error));
            }

            // Falls back to the heuristic only when errors exist and none has suggestions; an
            // empty collection never triggers the fallback because of the Count check.
            if (_document.GrammaticalErrors.Count > 0 && grammaticalErrors.All(x => x.ErrorSuggestions.Count == 0))
            {
                return CheckContentHeuristic();
            }
            return grammaticalErrors;
        }

        public List<ErrorData> CheckContentHeuristic()
        {
            // The original error count caps how many windows are recorded, and both loops stop
            // once it is reached.
            var errorCount = _document.GrammaticalErrors.Count;
            var grammar = new List<ErrorData>(errorCount);
            var range = _document.Range(_document.Content.Start, _document.Content.End);
            var content = range.Text;
            var languageId = range.LanguageID;
            var content_split = content.Split(' ');
            var remaining = content;

            // Windows grow from two words up to the whole text. With "a b c", size 2 tries "a b"
            // and then "b c", and size 3 tries "a b c".
            for (var windowSize = 2; windowSize <= content_split.Length && grammar.Count < errorCount; windowSize++)
            {
                var searchStart = 0;
                var shift = 0;
                while (shift < content_split.Length && grammar.Count < errorCount)
                {
                    var index = shift;
                    var new_words = 0;
                    var windowText = new StringBuilder();
                    while (new_words < windowSize && index < content_split.Length)
                    {
                        windowText.Append(content_split[index] + " ");
                        new_words++;
                        index++;
                    }

                    // Each window replaces the whole document text, so the original content is no
                    // longer in the document after this method runs.
                    ClearContent();
                    string current_string = windowText.ToString().TrimEnd();
                    SetContent(current_string, languageId);
                    SetUpGrammarCheck();

                    if (_document.GrammaticalErrors.Count > 0)
                    {
                        // Looks the window up in the original text starting at searchStart, so a
                        // repeated phrase maps to a later occurrence.
                        var position = content.IndexOf(current_string, searchStart);
                        if (position == -1)
                        {
                            // Ends the scan for this window size only; the outer loop then tries
                            // the next size.
                            break;
                        }

                        // Start is position + 1, a 1-based index. For "x y" at index 4 the span is
                        // 5 to 7.
                        grammar.Add(new ErrorData(position + 1, position + current_string.Length, current_string));
                        searchStart += current_string.Length;
                        var removeAt = remaining.IndexOf(current_string);
                        // Removes the flagged words from the remaining text and re-splits it, so
                        // the scan restarts at shift 0 over only the unflagged words.
                        remaining = remaining.Remove(removeAt, current_string.Length);
                        content_split = remaining.Split(' ');
                        shift = 0;
                    }
                    else
                    {
                        shift++;
                    }
                }
            }

            if (grammar.Count == 0)
            {
                // Returns ErrorData.Undefined rather than an empty list when no window was
                // flagged.
                grammar.Add(ErrorData.Undefined);
            }
            return grammar;
        }

        void SetUpGrammarCheck()
        {
            _document.ShowGrammaticalErrors = true; // Turn on grammatical checking
            _document.ShowSpellingErrors = false;
        }

        ErrorData ProcessError(dynamic error)
        {
            int errorStart = 1;
            int errorLength = 1;
            bool grammar = false;
            int errorWordlength;
            // Finds the first run of characters that shows suggestions. With 5 characters where
            // characters 2 and 3 show them, errorStart is 2 and errorLength is 3.
            for (errorWordlength = 1; errorWordlength <= error.Characters.Count; errorWordlength++)
            {
                var characters = error.Characters[errorWordlength];
                characters.Select(); // Hilite the error phrase in the current document.

                var hasSuggestions = HasSuggestions(_document.CommandBars[GrammarBarName]);
                if (hasSuggestions && !grammar)
                {
                    grammar = true;
                    errorStart = errorWordlength;
                }
                else if (!hasSuggestions && grammar)
                {
                    errorLength = errorWordlength - 1;
                    grammar = false;
                    break;
                }
            }

            // If the run reaches the last character, errorLength becomes 1 + Count - 1, which
            // equals Count.
            errorLength += grammar ? error.Characters.Count - 1 : 0;

            var suggestions = GetSuggestions(error, errorStart);
            // Create and return new ErrorData
            return new ErrorData(error.Start + errorStart, error.Start + errorLength, suggestions);
        }

        bool HasSuggestions(dynamic grammarBar)
        {
            foreach (var control in grammarBar.Controls)
            {
                if (control.Id == SuggestionControlId)
                { // 0 is the id for the SuggestionControl
                    return true;
                }
            }
            return false;
        }

        List<Tuple<string, string>> GetSuggestions(dynamic error, int errorStart)
        {
            var suggestions = new List<Tuple<string, string>>();
            // Re-selects the first character of the run so the command bar shows the suggestions
            // for that position.
            var errorWord = error.Characters[errorStart];

            // Hilite the error phrase in the current document.
            errorWord.Select();

            dynamic grammarBar = _document.CommandBars[GrammarBarName];
            foreach (var control in grammarBar.Controls)
            {
                if (control.Id == SuggestionControlId)
                {
                    suggestions.Add(new Tuple<string, string>(control.Caption, control.DescriptionText));
                }
            }
            return suggestions;
        }

        public void Dispose()
        {
            // It's important that we don't save the changes to the reference document
            _document.Saved = true;
            _document.Close();

            // The document is closed first, while the application it belongs to still exists.
            _application.Dispose();
        }
    }
}
