/*
 * Pairs one check error kind with its penalty-score settings as a bindable row. The settings view
 * model builds one row per error kind of the selected check, and both setters go through the base
 * SetProperty.
 */
using Soltenor.Core.AppSettings.SpecificSettings.TQA;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Mvvm;

namespace Soltenor.Presentation.TQA
{
    public class TQAErrorGroup : ViewModelBase
    {
        private TQAPenaltyScores _scores;
        private CheckErrorKind _errorKind;

        public TQAPenaltyScores Scores
        {
            get => _scores;
            set => SetProperty(ref _scores, value);
        }

        public CheckErrorKind ErrorKind
        {
            get => _errorKind;
            set => SetProperty(ref _errorKind, value);
        }
    }
}
