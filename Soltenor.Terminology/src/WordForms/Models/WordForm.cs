/*
 * Pairs a WordModel with its spelling variants, split by IsCorrect into two observable
 * collections. Each collection has a plain list of form strings that is rebuilt whenever the
 * collection raises CollectionChanged. Word reads and writes the wrapped model's BaseWord
 * directly.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Soltenor.Utilities.Extensions;

namespace Soltenor.Terminology.WordForms.Models
{
    public class WordForm
    {
        /// <summary>
        /// Builds a fresh instance on every read, so callers never share or mutate one common empty
        /// form.
        /// </summary>
        public static WordForm EmptyForm => new WordForm(new WordModel(), new List<WordFormModel>());

        public WordModel WordModel { get; private set; }

        public string Word
        {
            get { return WordModel.BaseWord; }
            set { WordModel.BaseWord = value; }
        }

        public bool IsCaseSensitive => WordModel.IsCaseSensitive;
        public int Lcid => WordModel.Lcid;
        public ObservableCollection<WordFormModel> CorrectFormModels { get; private set; }

        public List<string> CorrectForms { get; private set; }

        public ObservableCollection<WordFormModel> IncorrectFormModels { get; private set; }
        public List<string> IncorrectForms { get; private set; }

        public bool IsDeleted { get; set; }

        public WordForm(WordModel word, List<WordFormModel> forms)
        {
            WordModel = word;

            CorrectFormModels = forms.Where(f => f.IsCorrect).AsObservable();
            // Only changes to the collection itself rebuild CorrectForms; editing Form on a model
            // already in the collection leaves the list as it was.
            CorrectFormModels.CollectionChanged += (o, e) => CorrectForms = CorrectFormModels.Select(f => f.Form).ToList();
            CorrectForms = CorrectFormModels.Select(f => f.Form).ToList();

            IncorrectFormModels = forms.Where(f => f.IsCorrect == false).AsObservable();
            IncorrectFormModels.CollectionChanged += (o, e) => IncorrectForms = IncorrectFormModels.Select(f => f.Form).ToList();
            IncorrectForms = IncorrectFormModels.Select(f => f.Form).ToList();
        }
    }
}
