/*
 * Reports a target whose tag-free text is longer than the allowed length.
 */
using System.Collections.Generic;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;

namespace Soltenor.Formal.Checks.Miscellaneous
{
    class SegmentsMaxLengthCheck : BaseCheck
    {
        private readonly int _maxLength;

        public SegmentsMaxLengthCheck(int maxLength)
        {
            _maxLength = maxLength;
        }

        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            var segmentView = unit.Target.Views.OmitTags;
            // A unit's own MaxLength, when set, overrides the configured limit.
            var maxLength = unit.MaxLength ?? _maxLength;
            // Text exactly at the limit passes: with a limit of 10, 10 characters give no error
            // and 11 do. The flagged range is taken from the view at the limit offset.
            if (segmentView.Text.Length - maxLength > 0)
            {
                yield return CheckErrorFactory.CreateCommon(ErrorKind.Formal.Miscellaneous.LimitedSegmentLength, unit, null,
                    new List<SegmentRange>{segmentView.GetRange(maxLength)});
            }
        }
    }
}
