/*
 * Setting Language loads that dictionary's words into an editable collection. The add and remove
 * commands change only that collection. The dictionary itself is written only when Save runs,
 * which compares the edited list with the stored one.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Soltenor.Core.Messaging;
using Soltenor.Core.Mvvm;
using Soltenor.Core.Prism.Commands;
using Soltenor.Spelling.Checks.Helpers.Interfaces;
using Soltenor.Spelling.Domain;
using Soltenor.Spelling.Models;
using Soltenor.Utilities.Languages;

namespace Soltenor.Spelling.ViewModels.Report
{
    /// <summary>
    /// Edits the user dictionary of one language. Saving writes the word list back and announces
    /// each added and removed word, so the spelling errors of those words are checked again.
    /// </summary>
    [Export]
    public class UserDictionaryEditorViewModel : ViewModelBase
    {
        private readonly IDictionaryHelperFactory _dictionaryHelperFactory;
        private readonly IEventBus _eventBus;
        private Language _language;
        private UserDictionaryWord _selectedWord;

        [ImportingConstructor]
        public UserDictionaryEditorViewModel(IDictionaryHelperFactory dictionaryHelperFactory, IEventBus eventBus)
        {
            _dictionaryHelperFactory = dictionaryHelperFactory;
            _eventBus = eventBus;
            // The new empty word is also selected, so it can be typed into straight away and
            // RemoveWordCommand becomes enabled.
            AddWordCommand = new RelayCommand(() => Words.Add(SelectedWord = new UserDictionaryWord()));
            // Remove is enabled only while a word is selected.
            RemoveWordCommand = new RelayCommand(() => Words.Remove(SelectedWord), () => SelectedWord is object);
            SaveCommand = new RelayCommand(Save);
        }

        /// <summary>
        /// Setting the language loads the words of its user dictionary.
        /// </summary>
        public Language Language
        {
            get => _language;
            set
            {
                SetProperty(ref _language, value);
                // Each change of language rereads the dictionary, so unsaved edits made for the
                // previous language are dropped.
                var words = _dictionaryHelperFactory.GetUserDictionaryHelper(value).GetAllWords().Select(w => new UserDictionaryWord { Word = w });
                Words = new ObservableCollection<UserDictionaryWord>(words);
                // Words is replaced rather than refilled, and its private setter raises no
                // notification, so the change is announced here.
                OnPropertyChanged(nameof(Words));
            }
        }

        public ObservableCollection<UserDictionaryWord> Words { get; private set; } = new ObservableCollection<UserDictionaryWord>();

        public UserDictionaryWord SelectedWord
        {
            get => _selectedWord;
            set => SetProperty(ref _selectedWord, value);
        }

        public ICommand AddWordCommand { get; }

        public ICommand RemoveWordCommand { get; }

        public ICommand SaveCommand { get; }

        private void Save()
        {
            var helper = _dictionaryHelperFactory.GetUserDictionaryHelper(Language);
            var before = helper.GetAllWords().ToList();
            // Words are trimmed, blank ones are dropped and duplicates are kept once; for example
            // [" Cat", "cat ", ""] becomes ["Cat", "cat"], because Distinct compares
            // case-sensitively.
            var after = Words.Select(w => w.Word?.Trim()).Where(w => !string.IsNullOrEmpty(w)).Distinct().ToList();
            helper.UpdateWords(after);

            // Added words are those in the new list but not in the old one. This comparison is
            // case-sensitive, while each message carries the lower-cased word.
            foreach (var word in after.Except(before))
            {
                _eventBus.Publish(new UserDictionaryChangedMessage(word.ToLower(), Language) { IsNew = true });
            }

            // Words deleted in the editor are announced as removed, after all the added ones.
            foreach (var word in before.Except(after))
            {
                _eventBus.Publish(new UserDictionaryChangedMessage(word.ToLower(), Language) { IsRemoved = true });
            }
        }
    }
}
