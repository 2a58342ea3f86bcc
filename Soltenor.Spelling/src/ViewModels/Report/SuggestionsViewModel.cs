using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Mvvm;

namespace Soltenor.Spelling.ViewModels.Report
{
    /// <summary>
    /// The suggestions for one misspelled word; the default one is offered first.
    /// </summary>
    public class SuggestionsViewModel : ViewModelBase
    {
        private string _default;

        public SuggestionsViewModel(List<string> suggestions)
        {
            Suggestions = suggestions ?? new List<string>();
            _default = Suggestions.FirstOrDefault();
        }

        public List<string> Suggestions { get; }

        public string Default
        {
            get => _default;
            private set => SetProperty(ref _default, value);
        }

        /// <summary>
        /// Makes the suggestion the default and moves it to the top of the list.
        /// </summary>
        public void SetDefault(string suggestion)
        {
            Suggestions.Remove(suggestion);
            Suggestions.Insert(0, suggestion);
            Default = suggestion;
        }

        /// <summary>
        /// Gives the suggestion the letter case of the misspelled word: all capitals, or a capital
        /// first letter; otherwise the suggestion as it is.
        /// </summary>
        public static string PrepareSuggestion(string wrongWord, string suggestion)
        {
            if (string.IsNullOrEmpty(wrongWord) || string.IsNullOrEmpty(suggestion))
            {
                return suggestion;
            }

            if (wrongWord.Length > 1 && wrongWord.Where(char.IsLetter).All(char.IsUpper))
            {
                return suggestion.ToUpper();
            }

            return char.IsUpper(wrongWord[0]) ? char.ToUpper(suggestion[0]) + suggestion.Substring(1) : suggestion;
        }
    }
}
