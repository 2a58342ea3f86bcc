/*
 * Wraps one translation unit that has a pending target edit, for display next to the target's
 * original form. UpdateChangeState rebuilds both sides of that comparison and publishes them
 * through Unit, OriginalTarget and LastChange. The constructor calls it once, so those properties
 * are set as soon as the object exists, and it can be called again to refresh them after further
 * edits.
 */
using System;
using System.Collections.Generic;
using Soltenor.Core.Mvvm;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Differs;
using Soltenor.Core.Services;

namespace Soltenor.Presentation.Report.PendingChanges
{
    public class PendingChangeViewModel : ViewModelBase
    {
        private readonly ITokenizationService _tokenizationService;

        private DateTime            _lastChange;
        private TuViewModel         _unitViewModel;
        private SegmentViewModel    _originalTarget;

        public DateTime LastChange
        {
            get => _lastChange;
            set => SetProperty(ref _lastChange, value);
        }

        public TuViewModel Unit
        {
            get => _unitViewModel;
            set
            {
                // Source and Target read through Unit, so listeners are told they changed only
                // when SetProperty reports a new Unit.
                if (SetProperty(ref _unitViewModel, value))
                {
                    OnPropertyChanged(nameof(Source));
                    OnPropertyChanged(nameof(Target));
                }
            }
        }

        public SegmentViewModel Source => Unit.Source;

        public SegmentViewModel Target => Unit.Target;

        public SegmentViewModel OriginalTarget
        {
            get => _originalTarget;
            private set => SetProperty(ref _originalTarget, value);
        }

        public ITranslationUnit TranslationUnit { get; private set; }

        public PendingChangeViewModel(ITranslationUnit tu, ITokenizationService tokenizationService)
        {
            _tokenizationService = tokenizationService;

            TranslationUnit = tu;
            UpdateChangeState();
        }

        public void UpdateChangeState()
        {
            // Rebuilds the untouched target from its original elements, then diffs its view
            // against the current target view. The diff's Changed side feeds Unit and its Original
            // side feeds OriginalTarget.
            var original = new Segment(TranslationUnit.Target.GetOriginalElements(), false, TranslationUnit.Target.LanguageService);
            var views = new SegmentViewDiffer(original.Views.Original, TranslationUnit.Languages.Target, _tokenizationService)
                .GetDifferences(TranslationUnit.Target.Views.Original, TranslationUnit.Languages.Target);

            Unit = new TuViewModel(TranslationUnit, new List<SegmentRange>(), views.Changed);
            OriginalTarget = new SegmentViewModel(original, TranslationUnit.Languages.Target, views.Original);
            // When the target carries no modified date, the current UTC time is used instead.
            LastChange = TranslationUnit.Target.ModifiedDate ?? DateTime.UtcNow;
        }
    }
}
