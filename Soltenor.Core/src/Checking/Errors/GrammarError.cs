/*
 * Represents a grammar finding with the fixed grammar error kind, the offending word, a
 * description and an observable list of suggestions whose first entry is preselected.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Soltenor.Core.Segments;
using Soltenor.Utilities.Extensions;

namespace Soltenor.Core.Checking.Errors
{
    public class GrammarError : CheckError
    {
        public string WrongWord { get; set; }
        public string Description { get; private set; }
        public ObservableCollection<string> Suggestions { get; private set; }

        private string _selectedSuggestion;
        public string SelectedSuggestion
        {
            get { return _selectedSuggestion; }
            // The selection is only stored and announced through change notification.
            set { SetProperty(ref _selectedSuggestion, value); }
        }

        public GrammarError(ITranslationUnit tu, List<SegmentRange> sourceHighlights, List<SegmentRange> targetHighlights, string wrongWord, string description,
            List<string> suggestions) : base(ErrorKind.Grammar.GrammarKind, tu, sourceHighlights, targetHighlights)
        {
            WrongWord = wrongWord;
            Description = description;
            Suggestions = suggestions.AsObservable();
            // An empty suggestion list leaves SelectedSuggestion null.
            SelectedSuggestion = Suggestions.FirstOrDefault();
        }
    }
}
