/*
 * ConsistencyTuView is a read-only record of a translation unit flagged by a consistency check,
 * holding its source and target texts and the error kind. ConsistencyTuViewModel wraps one for
 * display. It maps the inherited Source and Target segments onto "similar" and "inconsistency"
 * roles according to whether the kind is a target inconsistency. Change notifications are raised
 * when segments are replaced or refreshed from a newer model. Equality of the model is delegated
 * to the view, so a rebuilt model for the same finding compares equal.
 */
using System.Collections.Generic;
using Soltenor.Core.Checking.Errors;

namespace Soltenor.Core.Segments
{
    public class ConsistencyTuView
    {
        public ITranslationUnit Tu { get; private set; }
        public string SourceText { get; private set; }
        public string TargetText { get; private set; }
        public CheckErrorKind Kind { get; private set; }
        public bool IsProtected { get; private set; }

        public ConsistencyTuView(ITranslationUnit tu, string sourceText, string targetText, CheckErrorKind kind, bool isProtected)
        {
            Tu = tu;
            SourceText = sourceText;
            TargetText = targetText;
            Kind = kind;
            IsProtected = isProtected;
        }

        /// <summary>
        /// IsProtected is left out, so two views that differ only in protection are equal.
        /// GetHashCode uses the same four fields, which keeps it consistent with Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            var m = obj as ConsistencyTuView;
            if (m == null)
                return false;
            return Kind == m.Kind && TargetText == m.TargetText && SourceText == m.SourceText
                   && Tu.Equals(m.Tu);
        }

        public override int GetHashCode()
        {
            return Tu.GetHashCode() ^ SourceText.GetHashCode() ^ TargetText.GetHashCode() ^ Kind.GetHashCode();
        }
    }

    public class ConsistencyTuViewModel : TuViewModel
    {
        public ConsistencyError Error { get; set; }
        public ConsistencyTuView TuView { get; private set; }

        /// <summary>
        /// Fixed at construction from the error kind; it decides which side counts as inconsistent
        /// and whether a fix is possible.
        /// </summary>
        private readonly bool _isTargetInconsistency;
        public string SourceText { get; private set; }
        public string TargetText { get; private set; }

        public SegmentViewModel SimilarSegment
        {
            // For a target inconsistency the source is the similar segment and the target is the
            // inconsistent one; for any other kind the roles are swapped.
            get => _isTargetInconsistency ? Source : Target;
            set
            {
                if (_isTargetInconsistency)
                    SetSource(value);
                else
                    SetTarget(value);
            }
        }

        public SegmentViewModel InconsistencySegment
        {
            get => _isTargetInconsistency ? Target : Source;
            set
            {
                if (_isTargetInconsistency)
                    SetTarget(value);
                else
                    SetSource(value);
            }
        }

        public bool IsFixable => _isTargetInconsistency;

        private ApplyFixBlock _applyFixBlock = ApplyFixBlock.NotFixable;

        public ApplyFixBlock ApplyFixBlock
        {
            get => _applyFixBlock;
            set
            {
                // AllowApplyFix is derived from this value, so its notification is raised only
                // when SetProperty reports an actual change.
                if (base.SetProperty(ref _applyFixBlock, value))
                {
                    OnPropertyChanged(nameof(AllowApplyFix));
                }
            }
        }

        /// <summary>
        /// Any block value other than None disables applying the fix.
        /// </summary>
        public bool AllowApplyFix => ApplyFixBlock == ApplyFixBlock.None;

        private void SetSource(SegmentViewModel model)
        {
            Source = model;
            OnPropertyChanged(nameof(Source));
        }

        private void SetTarget(SegmentViewModel model)
        {
            Target = model;
            OnPropertyChanged(nameof(Target));
        }

        public ConsistencyTuViewModel(ConsistencyTuView tuView, List<SegmentRange> sourceHighlights,
            List<SegmentRange> targetHighlights)
            : base(tuView.Tu, sourceHighlights, targetHighlights)
        {
            TuView = tuView;
            SourceText = tuView.SourceText;
            TargetText = tuView.TargetText;
            // Kinds are compared by Id, not by reference.
            _isTargetInconsistency = tuView.Kind.Id == ErrorKind.Consistency.TargetInconsistency.Id;
        }

        /// <summary>
        /// Requires a model for an equal unit. The view, texts and both segments are copied from
        /// it, while Error, ApplyFixBlock and the role flag stay as they were. The role properties
        /// are notified too, because they read Source and Target.
        /// </summary>
        public void UpdateFrom(ConsistencyTuViewModel fresh)
        {
            if (fresh == null)
            {
                throw new System.ArgumentNullException(nameof(fresh));
            }
            if (!fresh.Tu.Equals(Tu))
            {
                throw new System.ArgumentException("Only a unit of the same translation unit can be applied", nameof(fresh));
            }
            TuView = fresh.TuView;

            SourceText = fresh.SourceText;
            TargetText = fresh.TargetText;
            Source = fresh.Source;
            Target = fresh.Target;
            OnPropertyChanged(nameof(Source));
            OnPropertyChanged(nameof(Target));
            OnPropertyChanged(nameof(SourceText));
            OnPropertyChanged(nameof(TargetText));
            OnPropertyChanged(nameof(SimilarSegment));
            OnPropertyChanged(nameof(InconsistencySegment));
        }

        public override bool Equals(object obj)
        {
            var m = obj as ConsistencyTuViewModel;
            // Two models over equal views are equal even if their segments or fix state differ.
            return m != null && TuView.Equals(m.TuView);
        }

        public override int GetHashCode()
        {
            return TuView.GetHashCode();
        }
    }
}
