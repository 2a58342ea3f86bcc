/*
 * Holds the languages to pick from and the chosen source and target, raising each change through
 * SetProperty for the bound view. SetLanguagePair swaps the incoming languages for their equal
 * instances in the list, so the chosen value is the same object the list holds. GetLanguagePair
 * builds a new pair from the current choice.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.Mvvm;
using Soltenor.Utilities.Languages;

namespace Soltenor.Presentation.Languages.ViewModels
{
    /// <summary>
    /// The languages to choose a source and a target from, starting from the given pair.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SelectLanguagesViewModel : ViewModelBase
    {
        private Language _sourceLanguage;
        private Language _targetLanguage;

        [ImportingConstructor]
        public SelectLanguagesViewModel(ILanguageService languageService)
        {
            // Sorted by display name once, at construction; the list is not refreshed afterwards.
            Languages = languageService.GetAll(true).OrderBy(x => x.LocalizedName).ToList();
        }

        public List<Language> Languages { get; }

        public Language SourceLanguage
        {
            get => _sourceLanguage;
            set => SetProperty(ref _sourceLanguage, value);
        }

        public Language TargetLanguage
        {
            get => _targetLanguage;
            set => SetProperty(ref _targetLanguage, value);
        }

        public void SetLanguagePair(LanguagePair languagePair)
        {
            // Picks the equal item from Languages so the selection is an object the list holds; a
            // language not in the list is kept as given.
            SourceLanguage = Languages.FirstOrDefault(x => x.Equals(languagePair.Source)) ?? languagePair.Source;
            TargetLanguage = Languages.FirstOrDefault(x => x.Equals(languagePair.Target)) ?? languagePair.Target;
        }

        public LanguagePair GetLanguagePair() => new LanguagePair(SourceLanguage, TargetLanguage);
    }
}
