using Soltenor.Core.Mvvm;
using Soltenor.Utilities.Languages;

namespace Soltenor.Presentation.Languages.ViewModels
{
    /// <summary>
    /// A language offered for a column, with the role it plays and whether a column is mapped to it.
    /// </summary>
    public class LanguageViewModel : ViewModelBase
    {
        private bool _isMapped;

        public LanguageViewModel(Language language, LangKind kind)
        {
            Language = language;
            Kind = kind;
        }

        public Language Language { get; }

        public LangKind Kind { get; }

        public bool IsMapped
        {
            get => _isMapped;
            set => SetProperty(ref _isMapped, value);
        }
    }
}
