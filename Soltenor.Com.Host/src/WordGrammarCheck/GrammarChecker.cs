/*
 * Wraps one document that is reused for every check: each call clears it, loads the new text with
 * its language id and returns the errors it reports.
 */
using System;
using System.Collections.Generic;

namespace Soltenor.Com.Host.WordGrammarCheck
{
    class GrammarChecker : IDisposable
    {
        private readonly DocumentWrapper _document;

        public GrammarChecker()
        {
            _document = new DocumentWrapper();
        }
        
        public List<ErrorData> CheckGrammar(string text, int languageId)
        {
            _document.ClearContent();
            _document.SetContent(text, languageId);
            return _document.CheckContent();
        }

        public List<int> GetLanguageIds()
        {
            return _document.GetGrammarLanguageIds();
        }

        public void Dispose()
        {
            // Disposes the single wrapped document.
            _document.Dispose();
        }
    }
}
