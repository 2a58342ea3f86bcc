/*
 * Pairs a number found in a segment with its range and the measurement units it may be in, so
 * numbers can be compared by value and unit. A number may carry several candidate units. The first
 * candidate becomes MeasurementUnit, and equality accepts any candidate id the two numbers share.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.AppSettings.ViewModels.Measurements;
using Soltenor.Core.Segments;

namespace Soltenor.Formal.Common
{
    class NumberInUnits
    {
        public SegmentRange Range { get; private set; }
        public decimal Digits { get; private set; }
        public MeasurementViewModel MeasurementUnit { get; private set; }
        public IReadOnlyList<MeasurementViewModel> Candidates { get; private set; }

        /// <summary>
        /// A null unit becomes an empty candidate list, which leaves MeasurementUnit null.
        /// </summary>
        public NumberInUnits(decimal digits, SegmentRange range, MeasurementViewModel measurementUnit)
            : this(digits, range, measurementUnit != null ? new[] { measurementUnit } : new MeasurementViewModel[0])
        {
        }

        public NumberInUnits(decimal digits, SegmentRange range, IReadOnlyList<MeasurementViewModel> candidates)
        {
            Range = range;
            Digits = digits;
            Candidates = candidates ?? new MeasurementViewModel[0];
            MeasurementUnit = Candidates.FirstOrDefault();
        }

        public bool SharesUnitWith(NumberInUnits other)
        {
            return other != null && Candidates.Any(c => other.Candidates.Any(o => o.Id == c.Id));
        }

        public override bool Equals(object obj)
        {
            var other = obj as NumberInUnits;
            if (other == null)
                return false;

            // Numbers with no unit equal each other whatever their digits, and never equal a
            // number that has a unit.
            if (MeasurementUnit == null || other.MeasurementUnit == null)
                return MeasurementUnit == null && other.MeasurementUnit == null;

            // For example, 5 with candidates [m, mi] equals 5 with [mi], because the mi ids match.
            return Digits == other.Digits && SharesUnitWith(other);
        }

        /// <summary>
        /// Hashes the digits only, so equal objects still hash alike even though units compare by
        /// any shared candidate; numbers with no unit, which are all equal, share one hash.
        /// </summary>
        public override int GetHashCode()
        {
            return MeasurementUnit == null ? 0 : Digits.GetHashCode();
        }
    }
}
