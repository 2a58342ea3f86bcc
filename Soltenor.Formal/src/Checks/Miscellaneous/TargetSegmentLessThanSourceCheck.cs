/*
 * Mirrors the longer-than check: flags a target whose tag-free text falls short of the source by
 * more than a configured margin. The margin is given as a percentage of the source length or as a
 * fixed character count. Values are captured at construction, and the error kind names the margin.
 */
using System.Collections.Generic;
using Soltenor.Core.AppSettings.SpecificSettings.Formals;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;

namespace Soltenor.Formal.Checks.Miscellaneous
{
    class TargetSegmentLessThanSourceCheck : BaseCheck
    {
        private readonly int _percentValue;
        private readonly int _symbolValue;
        /// <summary>
        /// True selects the percentage margin, false the fixed character count.
        /// </summary>
        private readonly bool _isCheckByPercent;

        public TargetSegmentLessThanSourceCheck(MiscellaneousSettings settings)
        {
            _isCheckByPercent = settings.TargetSegmentLessThanSourcePercentType.Value;
            _percentValue = settings.TargetSegmentLessThanSourcePercentValue.Value;
            _symbolValue = settings.TargetSegmentLessThanSourceSymbolValue.Value;
        }

        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            // As in the longer-than check, lengths come from the text without tags.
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
                return ErrorKind.Formal.Miscellaneous.GetTargetSegmentLessByThresholdCheckErrorKind(_symbolValue);
            }

            return ErrorKind.Formal.Miscellaneous.GetTargetSegmentLessByPercentCheckErrorKind(_percentValue);
        }

        private bool CheckDifferences(int sourceLength, int targetLength)
        {
            double thresholdValue;
            if (_isCheckByPercent)
            {
                var percent = sourceLength * _percentValue / 100d;
                // In percent mode, a source of 200 at 10 percent gives a threshold of 180.
                thresholdValue = sourceLength - percent;
            }
            else
            {
                thresholdValue = sourceLength - _symbolValue;
            }            
            // The target must be strictly below the threshold: a target of 180 passes and 179 is
            // flagged. A threshold at or below zero never flags anything, since lengths cannot be
            // negative. Examples are a source of 3 with a count of 5, or any percentage of 100 or
            // more.
            return thresholdValue > targetLength;
        }
    }
}
