/*
 * Rebuilds a grammar error so it carries only its first suggestion, or an empty string when there
 * is none, plus an empty suggestion list. Tu, highlights and wrong word are copied from the input.
 * One lazily created instance is shared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Errors;

namespace Soltenor.Core.ErrorConverters.Converters
{
    class RussianGrammarConverter : IErrorConverter
    {
        private static IErrorConverter _instance;
        public static IErrorConverter Instance => _instance ?? (_instance = new RussianGrammarConverter());

        private RussianGrammarConverter()
        {
        }

        public GrammarError Convert(GrammarError error)
        {
            string firstSuggestion = error.Suggestions.FirstOrDefault() ?? string.Empty;
            return new GrammarError(error.Tu, error.Source.Highlights, error.Target.Highlights, error.WrongWord, firstSuggestion, new List<string>());
        }
    }
}
