using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Com.Client;
using Soltenor.Com.Host.WordGrammarCheck;

namespace Soltenor.Com.Host
{
    /// <summary>
    /// Exported to MEF under the contract name "GrammarAutomation", the service
    /// ComClient.GreateGrammarAutomation asks the host for.
    /// </summary>
    [Export("GrammarAutomation")]
    internal class WordGrammarImplementation : WordGrammar.IWordGrammarService, IDisposable
    {
        private const char Delimiter = '|';
        private GrammarChecker _checker;

        public CheckResponse CheckGrammar(CheckRequest checkRequest)
        {
            var errors = _checker.CheckGrammar(checkRequest.Word, checkRequest.LanguageId);
            return CheckResponse.CreateBuilder()
                .SetCorrect(errors.Count == 0)
                .AddRangeSuggestions(errors.SelectMany(ToSuggestions))
                .Build();
        }

        /// <summary>
        /// Gives "start|end|description|suggestion" (0-based, end inclusive), the form the client's
        /// grammar engine parses: one entry per explanation of each replacement in ErrorSuggestions,
        /// and one with an empty description for a replacement without any. ErrorData.Undefined
        /// holds no replacement, so it gives no entry and the client reports an undefined error.
        /// </summary>
        internal static IEnumerable<string> ToSuggestions(ErrorData error)
        {
            return error.ErrorSuggestions.SelectMany(suggestion =>
                (suggestion.Value.Count == 0 ? new List<string> { string.Empty } : suggestion.Value)
                .Select(description => string.Join(Delimiter.ToString(), error.ErrorStart, error.ErrorEnd, description, suggestion.Key)));
        }

        public StartResponse Start(None none)
        {
            // A checker left from an earlier Start is closed first, so no second Word is left.
            Stop(none);
            _checker = new GrammarChecker();
            return StartResponse.CreateBuilder().AddRangeLanguageId(_checker.GetLanguageIds()).Build();
        }

        public None Stop(None none)
        {
            if (_checker != null)
            {
                _checker.Dispose();
                _checker = null;
            }
            return none;
        }

        public None Close(None none)
        {
            return Stop(none);
        }

        public void Dispose()
        {
            Stop(None.DefaultInstance);
        }
    }
}
