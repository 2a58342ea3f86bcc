/*
 * Wraps a Term for editing. The constructor copies its fields into properties, and each setter
 * writes a changed value back into the same Term, so the wrapped object tracks every edit.
 * IDataErrorInfo reports a blank source term or a term with neither correct nor forbidden
 * translations.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.Mvvm;
using TerminologyResources = Soltenor.Core.Resources.Terminology;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Languages;

namespace Soltenor.Terminology.ViewModels.Settings {
    public class TermViewModel : ViewModelBase, IDataErrorInfo {
        #region Constructors and Destructors

        /// <summary>
        /// A blank term with Language.Unresolved for both languages and empty text and lists.
        /// </summary>
        public TermViewModel() : this(new Term {
            SourceLanguageId = Language.Unresolved.Id,
            TargetLanguageId = Language.Unresolved.Id,
            SourceTerm = string.Empty,
            CorrectTranslations = new List<string>(),
            ForbiddenTranslations = new List<string>(),
            ReferenceGlossary = string.Empty,
            Notes = string.Empty
        }) {
        }

        /// <summary>
        /// Null translation lists become empty lists. Each copy made by ToList is passed through
        /// its setter, which on a reported change stores that same list back into Term.
        /// </summary>
        public TermViewModel(Term term) {
            Term = term;
            SourceLanguageId = term.SourceLanguageId;
            TargetLanguageId = term.TargetLanguageId;
            Source = term.SourceTerm;
            Correct = term.CorrectTranslations != null ? term.CorrectTranslations.ToList() : new List<string>();
            Forbidden = term.ForbiddenTranslations != null ? term.ForbiddenTranslations.ToList() : new List<string>();
            ReferenceGlossary = term.ReferenceGlossary;
            // Keeps only the file name of the reference path, e.g. "glossaries/terms.xlsx" gives
            // "terms.xlsx".
            GlossaryName = Path.GetFileName(term.ReferenceGlossary);
            Notes = term.Notes;
        }

        #endregion

        #region Properties

        private int _sourceLanguageId;

        public int SourceLanguageId {
            get => _sourceLanguageId;
            set {
                if( SetProperty(ref _sourceLanguageId, value) ) {
                    Term.SourceLanguageId = value;
                }
            }
        }

        private int _targetLanguageId;

        public int TargetLanguageId {
            get => _targetLanguageId;
            set {
                if( SetProperty(ref _targetLanguageId, value) ) {
                    Term.TargetLanguageId = value;
                }
            }
        }

        private string _source;

        public string Source {
            get => _source;
            set {
                // The comparison uses the normalized, trimmed text, so input that differs only in
                // outer whitespace raises no change and leaves Term.SourceTerm unchanged.
                string v = value.NormalizedSpaces().Trim();
                
                if( SetProperty(ref _source, v) ) {
                    Term.SourceTerm = _source;
                }
            }
        }

        private List<string> _correct;

        public List<string> Correct {
            get => _correct;
            set {
                if( SetProperty(ref _correct, value) ) {
                    Term.CorrectTranslations = value;
                }
            }
        }

        private List<string> _forbidden;

        public List<string> Forbidden {
            get => _forbidden;
            set {
                if( SetProperty(ref _forbidden, value) ) {
                    Term.ForbiddenTranslations = value;
                }
            }
        }

        /// <summary>
        /// Set only by the constructor and never written back to Term.
        /// </summary>
        public string ReferenceGlossary { get; private set; }

        public string GlossaryName { get; private set; }

        private string _notes;

        public string Notes {
            get => _notes;
            set {
                if( SetProperty(ref _notes, value) ) {
                    Term.Notes = value;
                }
            }
        }

        public Term Term { get; private set; }

        #region Implementation of IDataErrorInfo

        /// <summary>
        /// Correct and Forbidden report the same error, so both fields show it while both lists are
        /// empty.
        /// </summary>
        public string this[string columnName] {
            get {
                if( columnName == nameof(Source) ) {
                    return string.IsNullOrWhiteSpace(Source) ? TerminologyResources.TermFieldIsEmpty : null;
                }

                if( columnName is nameof(Correct) or nameof(Forbidden) ) {
                    if( Correct.Count == 0 && Forbidden.Count == 0 ) {
                        return TerminologyResources.TargetNeeded;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// No object-level error; all validation is per property.
        /// </summary>
        public string Error => null;

        #endregion
        #endregion
    }
}
