/*
 * Bindable model for mapping glossary file columns to glossary fields. It holds the source and
 * target languages plus, for each of the term, correct translation, forbidden translation and
 * notes columns, a chosen header and a list of preview strings. Every setter goes through the base
 * SetProperty with its own backing field, so all ten properties share that behaviour. No property
 * computes or validates anything, and the model itself does not tie a header to its preview list.
 */
using System.Collections.Generic;
using Soltenor.Core.Mvvm;
using Soltenor.Presentation.Languages.ViewModels;

namespace Soltenor.Terminology.Domain.Glossaries
{
    public class GlossaryColumnsMappingModel : ViewModelBase
    {
        private LanguageViewModel _sourceLanguage;
        private LanguageViewModel _targetLanguage;

        /// <summary>
        /// Header and preview fields come in pairs, one pair per column kind.
        /// </summary>
        private string _termColumnHeader;
        private List<string> _termPreview;

        private string _correctColumnHeader;
        private List<string> _correctPreview;

        private string _forbiddenColumnHeader;
        private List<string> _forbiddenPreview;

        private string _notesColumnHeader;
        private List<string> _notesPreview;

        public LanguageViewModel SourceLanguage
        {
            get => _sourceLanguage;
            set => SetProperty(ref _sourceLanguage, value);
        }

        public LanguageViewModel TargetLanguage
        {
            get => _targetLanguage;
            set => SetProperty(ref _targetLanguage, value);
        }

        public string TermColumnHeader
        {
            get => _termColumnHeader;
            set => SetProperty(ref _termColumnHeader, value);
        }

        public List<string> TermPreview
        {
            get => _termPreview;
            set => SetProperty(ref _termPreview, value);
        }

        public string CorrectColumnHeader
        {
            get => _correctColumnHeader;
            set => SetProperty(ref _correctColumnHeader, value);
        }

        public List<string> CorrectPreview
        {
            get => _correctPreview;
            set => SetProperty(ref _correctPreview, value);
        }

        public string ForbiddenColumnHeader
        {
            get => _forbiddenColumnHeader;
            set => SetProperty(ref _forbiddenColumnHeader, value);
        }

        public List<string> ForbiddenPreview
        {
            get => _forbiddenPreview;
            set => SetProperty(ref _forbiddenPreview, value);
        }

        public string NotesColumnHeader 
        {
            get => _notesColumnHeader;
            set => SetProperty(ref _notesColumnHeader, value);
        }

        public List<string> NotesPreview
        {
            get => _notesPreview;
            set => SetProperty(ref _notesPreview, value);
        }
    }
}
