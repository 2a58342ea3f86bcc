/*
 * Holds one grammar error span with its suggestions, grouping suggestion pairs by the text they
 * would change so each key maps to every legend offered for it.
 */
using System;
using System.Collections.Generic;

namespace Soltenor.Com.Host.WordGrammarCheck
{
    class ErrorData
    {
        public int ErrorStart { get; private set; }
        public int ErrorEnd { get; private set; }
        public Dictionary<string, List<string>> ErrorSuggestions { get; private set; }

        /// <summary>
        /// Both positions are stored one lower than given, so a start of 5 becomes 4.
        /// </summary>
        public ErrorData(int errorStart, int errorEnd, List<Tuple<string, string>> suggestions)
        {
            this.ErrorStart = errorStart - 1;
            this.ErrorEnd = errorEnd - 1;
            this.ErrorSuggestions = new Dictionary<string, List<string>>();
            this.FillSuggestions(suggestions);
        }

        /// <summary>
        /// Keys the dictionary by the error text alone, with an empty suggestion list.
        /// </summary>
        public ErrorData(int errorStart, int errorEnd, string error)
        {
            this.ErrorStart = errorStart - 1;
            this.ErrorEnd = errorEnd - 1;
            this.ErrorSuggestions = new Dictionary<string, List<string>>() {
                { error, new List<string>(0) }
            };
        }

        private void FillSuggestions(List<Tuple<string, string>> suggestions)
        {
            foreach( var suggestion in suggestions)
            {
                var legend = suggestion.Item1;
                var stringToChange = suggestion.Item2;
                // A repeated string to change appends its legend to the existing list instead of
                // adding a second key.
                if (this.ErrorSuggestions.ContainsKey(stringToChange))
                {
                    this.ErrorSuggestions[stringToChange].Add(legend);
                }
                else
                {
                    this.ErrorSuggestions.Add(stringToChange, new List<string>() { legend });
                }
            }
        }

        /// <summary>
        /// Shared instance with both positions at 0 and no suggestions.
        /// </summary>
        public static ErrorData Undefined = new ErrorData(1, 1, new List<Tuple<string, string>>());
    }
}
