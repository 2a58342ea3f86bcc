/*
 * Reports tags whose surrounding spaces differ between a unit's source and target. A diff over the
 * non-ignored tags of both sides first drops tags that are excess or marked. Each remaining target
 * tag is then paired with the first unused source tag of equal short text and kind. Start tags use
 * the start rules and every other kind the end rules; each disagreement yields a missing- or
 * redundant-space error placed in the target. The factory ignores the criteria.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Segments;
using Soltenor.Formal.Checks;
using Soltenor.Formal.Checks.Tags;
using Soltenor.Utilities.Algorithms.VagnerFisher;
using Soltenor.Utilities.Comparers;

namespace Soltenor.Formal.Checks.Tags
{
	[Export(typeof(ICheckFactory))]
	class TagSpacesInconsistencyFactory : CommonCheckFactory
	{
		[ImportingConstructor]
		public TagSpacesInconsistencyFactory(IAppSettingsService settingsService) : base(settingsService) { }

		public override bool IsActive => Settings.Formal.Tags.InconsistentTagsSpacesInSourceAndTarget.Value;

		public override ICheck CreateCheck(CheckCriteria criteria)
		{
			return new TagSpacesInconsistencyCheck();
		}
	}
	
	class TagSpacesInconsistencyCheck : TagSpacesCheck
	{
		// tags can differs in value or type
		private readonly FuncEqualityComparer<TagSegmentElement> _comparer = new FuncEqualityComparer<TagSegmentElement>(
			(x, y) => x.ShortText == y.ShortText && x.Kind == y.Kind,
			x => x.ShortText.GetHashCode()
		);
		
		
		protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
		{
			var sourceTags = GetNotIgnoredTags(unit.Source, false);
			var targetTags = GetNotIgnoredTags(unit.Target, false);
			// Tags are equal when ShortText and Kind agree; hashing on ShortText alone stays
			// consistent with that, since equal tags share it.
			var diffSourceAndTarget = new VagnerFisherDiff<TagSegmentElement>(sourceTags, targetTags,_comparer);

			// Excess and marked positions together count as broken and are left out of the spacing
			// comparison.
			var sourceDiffIndicies = diffSourceAndTarget.FirstExcessIndicies.Union(diffSourceAndTarget.FirstMarkedIndicies).ToList();
			var targetDiffIndicies = diffSourceAndTarget.SecondExcessIndicies.Union(diffSourceAndTarget.SecondMarkedIndicies).ToList();

			var sourceNotBrokenTags = sourceTags.Where((t, ind) => !sourceDiffIndicies.Contains(ind)).ToList();
			var targetNotBrokenTags = targetTags.Where((t, ind) => !targetDiffIndicies.Contains(ind)).ToList();
			var result = new List<CheckError>();
			// The loop stops once every source tag is consumed. Removing the matched source keeps
			// pairing one-to-one: with source [B, B] and target [B, B], the first target tag pairs
			// with the first source tag and the second with the second.
			for (var i = 0; i < targetNotBrokenTags.Count && sourceNotBrokenTags.Any(); i++)
			{
				var target = targetNotBrokenTags[i];
				var source = sourceNotBrokenTags.FirstOrDefault(x => x.ShortText == target.ShortText && x.Kind == target.Kind);
				if (source == null) continue;
				result.AddRange(target.Kind == Core.Domain.Enums.TagKind.Start ? CheckStartTags(unit, source, target): CheckEndTags(unit,  source, target));
				sourceNotBrokenTags.Remove(source);
			}
			return result;
		}


		private static IEnumerable<CheckError> CheckStartTags(ITranslationUnit unit, TagSegmentElement sourceTag, TagSegmentElement targetTag)
		{
			
			// Positions are looked up in the full element list, so the spacing helpers receive
			// indices among all elements rather than among tags only.
			var currentSourceIndex = unit.Source.GetAllElements().IndexOf(sourceTag);
			
			// ⧜{1}\tag(1)
			var sourceNoSpaceBeforeStart =  NoSpaceBeforeStart(unit.Source, currentSourceIndex, out _);
			
			// \tag\(1){1}⧜  {2}     || {3}⧜   {4}
			var sourceSpaceAfterStart = SpaceAfterStart(unit.Source, currentSourceIndex, out _);


			var currentTargetIndex = unit.Target.GetAllElements().IndexOf(targetTag);
			
			// ⧜{1}\tag(1)
			var targetNoSpaceBeforeStart = NoSpaceBeforeStart(unit.Target, currentTargetIndex,  out var targetAfterCheckingElement);

			// \tag\(1){1}⧜  {2}     || {3}⧜   {4}
			var targetSpaceAfterStart = SpaceAfterStart(unit.Target, currentTargetIndex,  out var targetAfterSpaceAfterStartElement);

			// A null result on either side skips the comparison. No space before the tag in source
			// but one in target gives a redundant-space error at the element the helper output;
			// the reverse gives a missing-space error at the tag.
			if (sourceNoSpaceBeforeStart.HasValue && targetNoSpaceBeforeStart.HasValue && sourceNoSpaceBeforeStart.Value != targetNoSpaceBeforeStart.Value)
			{
				yield return sourceNoSpaceBeforeStart.Value
					? GetRedundantSpaceError(unit,  targetAfterCheckingElement, Core.Checking.Errors.ErrorKind.Formal.Tags.InconsistentSpacesAroundTags, false)
					: GetMissingSpaceError(unit, targetTag,  targetTag, Core.Checking.Errors.ErrorKind.Formal.Tags.InconsistentSpacesAroundTags);
			}
			
			// A space after the tag in source but none in target gives a missing-space error
			// spanning the following element and the tag; the reverse gives a redundant-space
			// error at that element, passing true where the before check passes false.
			if (sourceSpaceAfterStart.HasValue && targetSpaceAfterStart.HasValue && sourceSpaceAfterStart.Value != targetSpaceAfterStart.Value)
			{
				yield return sourceSpaceAfterStart.Value
					? GetMissingSpaceError(unit, targetAfterSpaceAfterStartElement, targetTag, Core.Checking.Errors.ErrorKind.Formal.Tags.InconsistentSpacesAroundTags)
					: GetRedundantSpaceError(unit, targetAfterSpaceAfterStartElement, Core.Checking.Errors.ErrorKind.Formal.Tags.InconsistentSpacesAroundTags, true);
			}
			
		}
		
		/// <summary>
		/// Mirrors the start-tag rules for end tags, comparing the space before and the absence of
		/// a space after, each giving at most one error.
		/// </summary>
		private static IEnumerable<CheckError> CheckEndTags(ITranslationUnit unit, TagSegmentElement sourceTag, TagSegmentElement targetTag)
		{
			var currentSourceIndex = unit.Source.GetAllElements().IndexOf(sourceTag);
			
			// ⧜{1}\tag(1)  {2}
			var sourceSpaceBeforeStart = SpaceBeforeEnd(unit.Source, currentSourceIndex,  out _);
			
			// {1}\tag(1)  {2}⧜
			var sourceNoSpaceAfterStart = NoSpaceAfterEnd(unit.Source, currentSourceIndex,  out _);
			
			
			var currentTargetIndex = unit.Target.GetAllElements().IndexOf(targetTag);
			
			// ⧜{1}\tag(1)  {2}
			var targetSpaceBeforeStart = SpaceBeforeEnd(unit.Target, currentTargetIndex, out var targetAfterCheckingElement);
			
			// {1}\tag(1)  {2}⧜
			var targetNoSpaceAfterStart = NoSpaceAfterEnd(unit.Target, currentTargetIndex, out var targetAfterSpaceAfterStartElement);
			
			// red space in front of end tag in source  target don't have red missing space before tag
			if (sourceSpaceBeforeStart.HasValue && targetSpaceBeforeStart.HasValue && sourceSpaceBeforeStart.Value != targetSpaceBeforeStart.Value)
			{
				// A space before the end tag in source but none in target is a missing space at
				// the tag; the reverse is redundant.
				yield return sourceSpaceBeforeStart.Value
					? GetMissingSpaceError(unit, targetTag, targetTag, Core.Checking.Errors.ErrorKind.Formal.Tags.InconsistentSpacesAroundTags)
					: GetRedundantSpaceError(unit, targetAfterCheckingElement, Core.Checking.Errors.ErrorKind.Formal.Tags.InconsistentSpacesAroundTags, false);
			}
			
			// red space after end tag in source ---> check target don't have red missing space after end tag
			if (sourceNoSpaceAfterStart.HasValue && targetNoSpaceAfterStart.HasValue && sourceNoSpaceAfterStart.Value != targetNoSpaceAfterStart.Value)
			{
				// No space after the end tag in source but one in target is redundant; the reverse
				// is a missing space between the tag and the following element.
				yield return sourceNoSpaceAfterStart.Value
					? GetRedundantSpaceError(unit, targetAfterSpaceAfterStartElement, Core.Checking.Errors.ErrorKind.Formal.Tags.InconsistentSpacesAroundTags, true)
					: GetMissingSpaceError(unit, targetAfterSpaceAfterStartElement, targetTag, Core.Checking.Errors.ErrorKind.Formal.Tags.InconsistentSpacesAroundTags);
			}
		}
	}
}
