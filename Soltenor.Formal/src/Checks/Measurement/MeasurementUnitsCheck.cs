using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;

namespace Soltenor.Formal.Checks.Measurement
{
    /// <summary>
    /// Runs the pair rule and the unit-only rule as one check and reports the ranges of both
    /// as a single error.
    /// </summary>
    internal class MeasurementUnitsCheck : BaseCheck
    {
        private readonly MeasurementUnitAreSameCheck _pairs;
        private readonly MeasurementUnitsOnlyCheck _bareUnits;

        public MeasurementUnitsCheck(MeasurementUnitAreSameCheck pairs, MeasurementUnitsOnlyCheck bareUnits)
        {
            _pairs = pairs;
            _bareUnits = bareUnits;
        }

        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            // The pair rule runs first because its covered spans tell the unit-only rule which
            // units already belong to a number.
            PairAnalysis pairs = _pairs.Analyze(unit);

            BareUnitsAnalysis bare = _bareUnits.Analyze(unit, pairs.CoveredSource, pairs.CoveredTarget);

            List<SegmentRange> sourceRanges = pairs.SourceRanges.Concat(bare.SourceRanges).ToList();
            List<SegmentRange> targetRanges = pairs.TargetRanges.Concat(bare.TargetRanges).ToList();

            if (sourceRanges.Count == 0 && targetRanges.Count == 0)
                return Enumerable.Empty<CheckError>();

            // Only the pair rule gives a fixer. The fix then covers the pair ranges even when the
            // error also holds unit-only ranges.
            CommonError resultError = pairs.Fixer != null
                ? CheckErrorFactory.CreateFixable(ErrorKind.Formal.Measurement.InconsistentMeasurementUnits, unit, sourceRanges, targetRanges, pairs.Fixer)
                : CheckErrorFactory.CreateCommon(ErrorKind.Formal.Measurement.InconsistentMeasurementUnits, unit, sourceRanges, targetRanges);

            // Either rule marking the issue as no error settles it; the pair rule's name takes precedence.
            if (pairs.MarkAsNoError || bare.MarkAsNoError)
                resultError.SetAutoIgnored(pairs.MatchedRuleName ?? bare.MatchedRuleName);

            return new[] { resultError };
        }
    }
}
