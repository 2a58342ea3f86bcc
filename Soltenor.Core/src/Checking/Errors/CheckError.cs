/*
 * Base for check errors, tying a unit's highlights to a stored ignore flag and comment. ApplyState
 * builds an ErrorState key from the kind id, the unit's FullPath and Index, and the start of each
 * target highlight's first range. It then loads any stored flag and comment from the shared
 * IErrorStateService. Later changes to IsIgnored or Comment are written back through that service
 * only when the value actually changes. Equality combines kind, the base view model's equality
 * and, for fixable errors, the fixers' preview segments.
 */
using CommonServiceLocator;
using System;
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Extensions;

namespace Soltenor.Core.Checking.Errors
{
    public abstract class CheckError : TuViewModel
    {
        public bool IsIgnored
        {
            get { return _isIgnored; }
            set
            {
                // The service is told only when SetProperty reports a change; before ApplyState,
                // _state is null and the service returns without storing anything.
                if (SetProperty(ref _isIgnored, value))
                {
                    _stateService.ChangeState(_state, _isIgnored);
                }
            }
        }

        public string Comment
        {
            get { return _comment; }
            set
            {
                if (SetProperty(ref _comment, value))
                {
                    _stateService.ChangeState(_state, _comment);
                }
            }
        }

        public bool IsFixable { get; protected set; }
        internal void DisableAutoFix()
        {
            IsFixable = false;
        }
        protected ErrorState _state;
        /// <summary>
        /// Resolved once through the service locator when the type is initialized, so every error
        /// shares one state service.
        /// </summary>
        internal static IErrorStateService _stateService = ServiceLocator.Current.GetInstance<IErrorStateService>();
        private bool _isIgnored;
        private string _comment;

        public string FactoryKey { get; internal set; }

        public string IgnoreRuleName { get; private set; }

        public CheckErrorKind Kind { get; private set; }

        public string KindMessage => Kind.Message;

        protected CheckError(CheckErrorKind kind, ITranslationUnit tu, List<SegmentRange> sourceHighlights, List<SegmentRange> targetHighlights) : base(tu, sourceHighlights, targetHighlights)
        {
            Kind = kind;
            IsFixable = false;
        }

        /// <summary>
        /// Writes the field directly instead of using the IsIgnored setter, so nothing is recorded
        /// in the state service; only change notifications are raised.
        /// </summary>
        public void SetAutoIgnored(string ruleName = null)
        {
            _isIgnored = true;
            IgnoreRuleName = ruleName;
            OnPropertyChanged("IsIgnored");
            OnPropertyChanged("IgnoreRuleName");
        }

        internal void ApplyState()
        {
            _state = CreateState();
            var state = _stateService.GetInfo(_state);
            // When nothing is stored, both properties keep their defaults (false and null), so no
            // change reaches the service.
            IsIgnored = state != null && state.IsIgnored;
            Comment = state?.Comment;
        }

        protected virtual ErrorState CreateState()
        {
            // Ranges holds the start of the first range of every target highlight and skips empty
            // highlights, e.g. highlights starting at 4 and 17 give [4, 17]. Target.Highlights is
            // read without a null check.
            var state = new ErrorState(Kind.Id, FullPath, Index) { Ranges = Target.Highlights.Select(x => x.Ranges.FirstOrDefault()).Where(x => x != null).Select(x => x.Start).ToArray() };

            return state;
        }

        public override bool Equals(Object obj)
        {
            if (obj == null || obj.GetType() != GetType())
            {
                return false;
            }

            var other = (CheckError)obj;

            var thisFixable = this as FixableError;
            var otherFixable = other as FixableError;

            // Preview comparison applies only when both are FixableError; since the exact types
            // matched above, either both are or neither is.
            bool areErrorsSame = thisFixable == null || otherFixable == null || AreFixesSame(thisFixable, otherFixable);

            return other.Kind.Id == Kind.Id  &&  base.Equals(obj) && areErrorsSame;
        }

        public override int GetHashCode()
        {
            // Combines the base hash with the kind id; the preview compared in Equals is not
            // hashed, which only makes equal hashes more common, never unequal ones.
            return base.GetHashCode() ^ Kind.Id.GetHashCode();
        }

        private static bool AreFixesSame(FixableError first, FixableError second)
        {
            return first.Fixer.Preview.Segment.Equals(second.Fixer.Preview.Segment);
        }
    }
}
