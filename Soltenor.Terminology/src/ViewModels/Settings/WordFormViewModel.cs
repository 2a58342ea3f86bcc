/*
 * Wraps a WordForm for editing and writes each real property change straight into that WordForm or
 * its WordModel, then raises FormChanged with the WordForm. Each form list given to a setter goes
 * to MergeForms. MergeForms applies one add, removal or rename to the stored form models, then
 * rebuilds both cached string lists from those models. The constructor assigns Language and both
 * form lists through their setters, so they run the same sync code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Mvvm;
using Soltenor.Terminology.WordForms.Models;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Languages;

namespace Soltenor.Terminology.ViewModels.Settings {
    public class WordFormViewModel : ViewModelBase {
        /// <summary>
        /// Resolved once through the service locator when the type is first used, and shared by
        /// every instance.
        /// </summary>
        private static readonly ILanguageService _languageService = CommonServiceLocator.ServiceLocator.Current.GetInstance<ILanguageService>();

        private Language _language;
        /// <summary>
        /// Rebuilt from the form models at the end of each MergeForms call, so it reflects the
        /// models rather than the list last assigned.
        /// </summary>
        private List<string> _correctForms;
        private List<string> _incorrectForms;

        public event Action<WordForm> FormChanged;

        public WordForm WordForm { get; private set; }

        public bool IsCorrectWord { get; private set; }

        public string Word {
            get { return WordForm.Word; }
            set {
                if (WordForm.Word != value) {
                    WordForm.Word = value;
                    OnPropertyChanged(nameof(Word));
                    RaiseFormChanged();
                }
            }
        }

        public Language Language {
            get { return _language; }
            set {
                // Only when SetProperty reports a change is the new language's Id copied into
                // WordModel.Lcid and FormChanged raised.
                if (SetProperty(ref _language, value, nameof(Language))) {
                    WordForm.WordModel.Lcid = _language.Id;
                    RaiseFormChanged();
                }
            }
        }

        public List<string> CorrectForms {
            get { return _correctForms; }
            set {
                // A null list or the cached instance itself is ignored. Any other list goes
                // through MergeForms, and afterwards the getter returns the rebuilt cache, not
                // this list.
                if (_correctForms != value && value != null) {
                    MergeForms(value, true);
                    OnPropertyChanged(nameof(CorrectForms));
                    RaiseFormChanged();
                }
            }
        }

        public List<string> IncorrectForms {
            get { return _incorrectForms; }
            set {
                if (_incorrectForms != value && value != null) {
                    MergeForms(value, false);
                    OnPropertyChanged(nameof(IncorrectForms));
                    RaiseFormChanged();
                }
            }
        }

        public bool IsCaseSensitive {
            get { return WordForm.WordModel.IsCaseSensitive; }
            set {
                if (WordForm.WordModel.IsCaseSensitive != value) {
                    WordForm.WordModel.IsCaseSensitive = value;
                    OnPropertyChanged(nameof(IsCaseSensitive));
                    RaiseFormChanged();
                }
            }
        }

        public WordFormViewModel(WordForm wordForm, bool isCorrectWord) {
            WordForm = wordForm;
            Language = _languageService.Get(wordForm.Lcid, true);
            IsCorrectWord = isCorrectWord;
            CorrectForms = wordForm.CorrectForms.ToList();
            IncorrectForms = wordForm.IncorrectForms.ToList();
        }

        private void RaiseFormChanged() {
            FormChanged.Raise(WordForm);
        }

        private void MergeForms(List<string> changedForms, bool isCorrect) {
            var originalFormModels = isCorrect ? WordForm.CorrectFormModels : WordForm.IncorrectFormModels;
            // Assumes one edit per call: a longer list means one form was added, a shorter one
            // means forms were removed, and the same length means one form was renamed.
            if (originalFormModels.Count != changedForms.Count) {
                // Form added/removed
                if (changedForms.Count > originalFormModels.Count) {
                    // Added
                    var addedForm = changedForms.Except(originalFormModels.Select(f => f.Form)).FirstOrDefault();
                    // Only the first form missing from the models is added; for example, models
                    // [a, b] with list [a, b, c] add c.
                    var newFormModel = new WordFormModel(WordForm.WordModel.Id)
                    {
                        Form = addedForm,
                        IsCorrect = isCorrect
                    };
                    originalFormModels.Add(newFormModel);
                }
                else {
                    // Removed
                    foreach (var formModel in originalFormModels.Where(f => !changedForms.Contains(f.Form)).ToList()) {
                        // The matches are copied with ToList first, so the collection is not
                        // changed while it is enumerated; models [a, b, c] with list [a, c] remove
                        // b.
                        originalFormModels.Remove(formModel);
                    }
                }
            }
            else {
                // Form changed
                var originalForms = isCorrect ? WordForm.CorrectForms : WordForm.IncorrectForms;
                var changedForm = changedForms.FirstOrDefault(f => !originalFormModels.Select(of => of.Form).Contains(f));
                if (!string.IsNullOrEmpty(changedForm)) {
                    // The index in the new list is used for both the model and the string list, so
                    // their positions must line up; models [a, b] with list [a, x] set index 1 to
                    // x. An empty or absent changed form leaves both untouched.
                    var index = changedForms.IndexOf(changedForm);
                    originalFormModels[index].Form = changedForm;
                    originalForms[index] = changedForm;
                }
            }

            _correctForms = WordForm.CorrectFormModels.Select(f => f.Form).ToList();
            _incorrectForms = WordForm.IncorrectFormModels.Select(f => f.Form).ToList();
        }
    }
}
