/*
 * Finds measurement unit words in the source and target of a translation unit and reports units
 * whose occurrences do not correspond between the two sides. Each side's ranges are collected per
 * measurement Id, with a range dropped when it lies strictly inside another Id's range, inside a
 * covered range or in locked content. A source pass reports units the target list lacks, or whose
 * counts differ. A target pass reports units absent from the source. Custom ignore rules can
 * remove ranges or flag the result for auto-ignoring, and RecheckTu turns the combined ranges into
 * a single error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.AppSettings.ViewModels.Measurements;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Extensions;
using Soltenor.Core.Segments.Views;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.Measurement
{
	/// <summary>
	/// Holds the ranges left to report after ignore filtering, plus the auto-ignore flag and the
	/// rule name taken from the first ignore result that asked for it.
	/// </summary>
	internal sealed class BareUnitsAnalysis
	{
		public List<SegmentRange> SourceRanges { get; private set; }
		public List<SegmentRange> TargetRanges { get; private set; }
		public bool MarkAsNoError { get; set; }
		public string MatchedRuleName { get; set; }

		/// <summary>
		/// When false, RecheckTu yields no error, even if an ignore rule set MarkAsNoError.
		/// </summary>
		public bool HasErrors => SourceRanges.Count > 0 || TargetRanges.Count > 0;

		public BareUnitsAnalysis()
		{
			SourceRanges = new List<SegmentRange>();
			TargetRanges = new List<SegmentRange>();
		}
	}

    internal class MeasurementUnitsOnlyCheck : BaseCheck
	{
		private readonly List<MeasurementViewModel> _sourceMeasurements;
		private readonly List<MeasurementViewModel> _targetMeasurements;
		/// <summary>
		/// When true, the target pass in Analyze reports nothing, because both of its reporting
		/// branches require this flag to be false.
		/// </summary>
		private readonly bool _doNotReportNewTargetUnits;
		private readonly ICustomIgnoresService _ignores;

		public MeasurementUnitsOnlyCheck(
			List<MeasurementViewModel> sourceMeasurements,
			List<MeasurementViewModel> targetMeasurements,
			bool doNotReportNewTargetUnits,
			ICustomIgnoresService ignores)
		{
			_sourceMeasurements = sourceMeasurements;
			_targetMeasurements = targetMeasurements;
			_doNotReportNewTargetUnits = doNotReportNewTargetUnits;
			_ignores = ignores;
		}

		/// <summary>
		/// At most one error per unit, carrying every reported source and target range; it is
		/// marked auto-ignored when any ignore result asked for that.
		/// </summary>
		protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
		{
			var analysis = Analyze(unit, null, null);
			if (!analysis.HasErrors)
				yield break;

			var error = CheckErrorFactory.CreateCommon(
				ErrorKind.Formal.Measurement.InconsistentMeasurementUnits,
				unit,
				analysis.SourceRanges,
				analysis.TargetRanges);

			if (analysis.MarkAsNoError)
			{
				error.SetAutoIgnored(analysis.MatchedRuleName);
			}

			yield return error;
		}

		/// <summary>
		/// The covered lists are optional; ranges lying inside any of them are left out, and null,
		/// as RecheckTu passes, disables that filter.
		/// </summary>
		internal BareUnitsAnalysis Analyze(
			ITranslationUnit unit,
			List<SegmentRange> coveredSource,
			List<SegmentRange> coveredTarget)
		{
            var analysis = new BareUnitsAnalysis();

			ISegmentView sourceView = unit.Source.Views.SpaceTags;
			ISegmentView targetView = unit.Target.Views.SpaceTags;

			var sourceRanges = analysis.SourceRanges;
			var targetRanges = analysis.TargetRanges;

			var sourceOccurrences = FindAllUnitRanges(sourceView, _sourceMeasurements, coveredSource);
			var targetOccurrences = FindAllUnitRanges(targetView, _targetMeasurements, coveredTarget);

			var markAsNoError = false;
			string matchedRuleName = null;

			foreach (var measurement in _sourceMeasurements)
			{
				var sourceMatches = Occurrences(sourceOccurrences, measurement.Id);
				if (!sourceMatches.Any())
					continue;

				// With no target measurement of the same Id, every source occurrence is reported
				// unless an ignore rule removes it.
				var targetMeasurement = _targetMeasurements.FirstOrDefault(m => m.Id == measurement.Id);
				if (targetMeasurement == null)
				{
					// The loop runs over a copy, because matching ranges are removed from
					// sourceMatches inside it.
					foreach (var range in sourceMatches.ToList())
					{
						var ignoreResult = _ignores.ShouldBeIgnored(
							unit,
							ErrorKind.Formal.Measurement.InconsistentMeasurementUnits,
							range,
							null);

						if (ignoreResult.IsIgnored)
						{
							sourceMatches.Remove(range);
						}
						if (ignoreResult.ShouldMarkAsNoError)
						{
							markAsNoError = true;
							// The ?? keeps the name of the first rule that asked for no-error
							// marking, across both passes.
							matchedRuleName = matchedRuleName ?? ignoreResult.MatchedRuleName;
						}
					}
					sourceRanges.AddRange(sourceMatches);
					continue;
				}

				var targetMatches = Occurrences(targetOccurrences, targetMeasurement.Id);
				// Only counts are compared, so equal counts at different places are not reported;
				// with 2 source occurrences and 1 target occurrence, all 3 ranges are reported
				// unless ignored.
				if (targetMatches.Count != sourceMatches.Count)
				{
					// Removals are collected and applied after the loops because both lists are
					// being enumerated.
					var sourceRangesToRemove = new List<SegmentRange>();
					var targetRangesToRemove = new List<SegmentRange>();

					foreach (var sourceRange in sourceMatches)
					{
						// DefaultIfEmpty gives one pass with a null target range when the target
						// holds none, so each source range is still offered to the ignore service.
						foreach (var targetRange in targetMatches.DefaultIfEmpty())
						{
							var ignoreResult = _ignores.ShouldBeIgnored(
								unit,
								ErrorKind.Formal.Measurement.InconsistentMeasurementUnits,
								sourceRange,
								targetRange);

							if (ignoreResult.IsIgnored)
							{
								if (ignoreResult.FoundIgnoreInSource)
								{
									sourceRangesToRemove.Add(sourceRange);
								}
								if (ignoreResult.FoundIgnoreInTarget)
								{
									targetRangesToRemove.Add(targetRange);
								}
							}
							if (ignoreResult.ShouldMarkAsNoError)
							{
								markAsNoError = true;
								matchedRuleName = matchedRuleName ?? ignoreResult.MatchedRuleName;
							}
						}
					}

					foreach (var range in sourceRangesToRemove)
						sourceMatches.Remove(range);
					foreach (var range in targetRangesToRemove)
						targetMatches.Remove(range);

					sourceRanges.AddRange(sourceMatches);
					targetRanges.AddRange(targetMatches);
				}
			}

			foreach (var measurement in _targetMeasurements)
			{
				var targetMatches = Occurrences(targetOccurrences, measurement.Id);
				if (!targetMatches.Any())
					continue;

				var sourceMeasurement = _sourceMeasurements.FirstOrDefault(m => m.Id == measurement.Id);
				// A target-only Id can have no source occurrences, since sourceOccurrences is
				// keyed by source measurement Ids only.
				if (sourceMeasurement == null && !_doNotReportNewTargetUnits)
				{
					foreach (var range in targetMatches.ToList())
					{
						var ignoreResult = _ignores.ShouldBeIgnored(
							unit,
							ErrorKind.Formal.Measurement.InconsistentMeasurementUnits,
							null,
							range);

						if (ignoreResult.IsIgnored)
						{
							targetMatches.Remove(range);
						}
						if (ignoreResult.ShouldMarkAsNoError)
						{
							markAsNoError = true;
							matchedRuleName = matchedRuleName ?? ignoreResult.MatchedRuleName;
						}
					}
					targetRanges.AddRange(targetMatches);
					continue;
				}

				var sourceMatches = Occurrences(sourceOccurrences, measurement.Id);
				// The source pass has reported a count mismatch of a unit found in the source; this
				// pass reports the unit only when the source does not hold it.
				if (sourceMatches.Count == 0 && !_doNotReportNewTargetUnits)
				{
					var sourceRangesToRemove = new List<SegmentRange>();
					var targetRangesToRemove = new List<SegmentRange>();

					foreach (var targetRange in targetMatches.ToList())
					{
						// sourceMatches is empty here, so this loop runs exactly once per target
						// range with a null source range.
						foreach (var sourceRange in sourceMatches.ToList().DefaultIfEmpty())
						{
							var ignoreResult = _ignores.ShouldBeIgnored(
								unit,
								ErrorKind.Formal.Measurement.InconsistentMeasurementUnits,
								sourceRange,
								targetRange);

							if (ignoreResult.IsIgnored)
							{
								if (ignoreResult.FoundIgnoreInSource)
								{
									sourceRangesToRemove.Add(sourceRange);
								}
								if (ignoreResult.FoundIgnoreInTarget)
								{
									targetRangesToRemove.Add(targetRange);
								}
							}
							if (ignoreResult.ShouldMarkAsNoError)
							{
								markAsNoError = true;
								matchedRuleName = matchedRuleName ?? ignoreResult.MatchedRuleName;
							}
						}
					}

					foreach (var range in sourceRangesToRemove)
						sourceMatches.Remove(range);
					foreach (var range in targetRangesToRemove)
						targetMatches.Remove(range);

					sourceRanges.AddRange(sourceMatches);
					targetRanges.AddRange(targetMatches);
				}
			}

			analysis.MarkAsNoError = markAsNoError;
			analysis.MatchedRuleName = matchedRuleName;
            return analysis;
        }

        private static Dictionary<Guid, List<SegmentRange>> FindAllUnitRanges(
			ISegmentView segmentView,
			List<MeasurementViewModel> measurements,
			List<SegmentRange> covered)
		{
			// Measurements sharing an Id are merged, so all their values count as one unit.
			var map = measurements
				.GroupBy(m => m.Id)
				.ToDictionary(g => g.Key, g => g
					.SelectMany(m => FindUnitRanges(segmentView, m))
					.ToList());
			var all = map
				.SelectMany(p => p.Value.Select(r => new { Key = p.Key, Range = r }))
				.ToList();
            // A range is dropped when it lies inside another Id's range that it does not also
            // contain, so the longer unit wins; identical ranges stay under both Ids.
            return map
                .ToDictionary(p => p.Key, p => p.Value
					.Where(r => !all.Any(o => o.Key != p.Key && r.IncludedIn(o.Range) && !o.Range.IncludedIn(r)))
					.Where(r => covered == null || !covered.Any(r.IncludedIn))
					.ToList());
        }

		/// <summary>
		/// Returns a copy, or an empty list for an unknown Id, so removals in Analyze never alter
		/// the shared dictionary.
		/// </summary>
		private static List<SegmentRange> Occurrences(Dictionary<Guid, List<SegmentRange>> occurrences, Guid unitId)
		{
			if (!occurrences.TryGetValue(unitId, out List<SegmentRange> ranges))
				return new List<SegmentRange>();
			return new List<SegmentRange>(ranges);
		}

		/// <summary>
		/// Each non-empty value becomes a word-portion regex, and matches in locked content are
		/// discarded.
		/// </summary>
		private static List<SegmentRange> FindUnitRanges(ISegmentView segmentView, MeasurementViewModel measurement) =>
            measurement.Value
                .Where(v => !string.IsNullOrEmpty(v))
                .SelectMany(v => segmentView.GetRanges(
                    RegexUtils.Text.GetWordPortionRegex(v)))
				.Where(range => !IsInLockedContent(range))
                .ToList();

		/// <summary>
		/// A null Ranges list or elements without an Element count as not locked.
		/// </summary>
		private static bool IsInLockedContent(SegmentRange range) =>
			range.Ranges?.Any(r => r.Element != null && r.Element.IsLockedContent()) == true;
    }
}
