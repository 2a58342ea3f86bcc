/*
 * Flags a target whose tag-free text is longer than its source by more than a configured margin.
 * The margin is either a percentage of the source length or a fixed character count. Settings are
 * read once at construction, and the error kind carries the margin in use.
 */
using System.Collections.Generic;
using Soltenor.Core.AppSettings.SpecificSettings.Formals;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;

namespace Soltenor.Formal.Checks.Miscellaneous
{
    class TargetSegmentGreaterThanSourceCheck : BaseCheck
    {
        private readonly int _percentValue;
        private readonly int _symbolValue;
        /// <summary>
        /// True selects the percentage margin, false the fixed character count.
        /// </summary>
        private readonly bool _isCheckByPercent;

        public TargetSegmentGreaterThanSourceCheck(MiscellaneousSettings settings)
        {
            _isCheckByPercent = settings.TargetSegmentGreaterThanSourcePercentType.Value;
            _percentValue = settings.TargetSegmentGreaterThanSourcePercentValue.Value;
            _symbolValue = settings.TargetSegmentGreaterThanSourceSymbolValue.Value;
        }

        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            var sourceLength = unit.Source.Views.OmitTags.Text.Length;
            var targetLength = unit.Target.Views.OmitTags.Text.Length;

            if (CheckDifferences(sourceLength, targetLength))
            {
                yield return CheckErrorFactory.CreateCommon(GetErrorKind(), unit);
            }
        }

        private CheckErrorKind GetErrorKind()
        {
            if (!_isCheckByPercent)
            {
                return ErrorKind.Formal.Miscellaneous.GetTargetSegmentGreaterByThresholdCheckErrorKind(_symbolValue);
            }

            return ErrorKind.Formal.Miscellaneous.GetTargetSegmentGreaterByPercentCheckErrorKind(_percentValue);
        }

        private bool CheckDifferences(int sourceLength, int targetLength)
        {
            double thresholdValue;
            if (_isCheckByPercent)
            {
                // In percent mode, a source of 200 at 10 percent gives a threshold of 220.
                var percent = sourceLength * _percentValue / 100d;
                thresholdValue = sourceLength + percent;
            }
            else
            {
                thresholdValue = sourceLength + _symbolValue;
            }
            // The target must be strictly greater than the threshold: a target of 220 passes and
            // 221 is flagged. In count mode, a source of 50 with a margin of 5 flags targets of 56
            // or more.
            return thresholdValue < targetLength;
        }
    }
}
