/*
 * Reports tags that are present on one side of a translation unit but not matched on the other.
 * Each non-comment tag becomes a range over its LongText, keyed by its text and, optionally, its
 * Id. A StringDiffer then finds the unmatched ranges on each side. Every pairing of unmatched
 * source and target ranges is offered to the custom-ignores service, and ranges it ignores are
 * dropped. An error is raised only if something remains. It may be marked auto-ignored when a rule
 * asks for that.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Differs;
using static Soltenor.Core.Checking.Errors.ErrorKind.Formal;

namespace Soltenor.Formal.Checks.Tags
{
    internal class TagsCheck : BaseCheck
    {
        private readonly ICustomIgnoresService _customIgnoresService;
        private readonly bool _ignoreTagId;

        public TagsCheck(ICustomIgnoresService customIgnoresService, bool ignoreTagId)
        {
            _customIgnoresService = customIgnoresService;
            _ignoreTagId = ignoreTagId;
        }

        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            // Comment tags are excluded on both sides, so they never cause a mismatch.
            var sourceMatches = unit.Source.GetAllElements()
                .OfType<TagSegmentElement>()
                .Where(x => !(x is CommentTagSegmentElement))
                .Select(x => new SegmentRangeMatch(new SegmentRange(new ElementRange(x, 0, x.LongText.Length - 1)), BuildMatchKey(x)))
                .ToList();

            var targetMatches = unit.Target.GetAllElements()
                .OfType<TagSegmentElement>()
                .Where(x => !(x is CommentTagSegmentElement))
                .Select(x => new SegmentRangeMatch(new SegmentRange(new ElementRange(x, 0, x.LongText.Length - 1)), BuildMatchKey(x)))
                .ToList();

            var differ = new StringDiffer();
            differ.AddSource(sourceMatches);
            differ.AddTarget(targetMatches);

            var ranges1 = differ.GetSourceDifferences().ToList();
            var ranges2 = differ.GetTargetDifferences().ToList();
            if (ranges1.Any() || ranges2.Any())
            {
                var s = ranges1.ToList<SegmentRange>();
                var t = ranges2.ToList<SegmentRange>();

                var ignorablePairsSource = new List<SegmentRange>();
                var ignorablePairsTarget = new List<SegmentRange>();
                var autoCheckedNoError = false;
                string autoCheckedNoErrorName = null;

                // DefaultIfEmpty keeps the nested loop running when one side has no differences,
                // pairing each range with null. For 2 source ranges and no target ranges, the
                // service is called twice, each time with a null target.
                foreach (var sr in s.DefaultIfEmpty())
                {
                    foreach (var tr in t.DefaultIfEmpty())
                    {
                        // Every source range is tested against every target range, so a single
                        // rule can release ranges on one side or on both.
                        var ignoreResult = _customIgnoresService.ShouldBeIgnored(unit, ErrorKind.Formal.Tags.DifferentTags, sr, tr);

                        if (ignoreResult.IsIgnored)
                        {
                            if (ignoreResult.FoundIgnoreInSource)
                            {
                                ignorablePairsSource.Add(sr);
                            }

                            if (ignoreResult.FoundIgnoreInTarget)
                            {
                                ignorablePairsTarget.Add(tr);
                            }
                        }

                        if (ignoreResult.ShouldMarkAsNoError)
                        {
                            autoCheckedNoError = true;
                            autoCheckedNoErrorName = autoCheckedNoErrorName ?? ignoreResult.MatchedRuleName;
                        }
                    }
                }

                // Removal happens after the loops, so the pairing above always sees the complete
                // lists.
                foreach (var ignorableTagSource in ignorablePairsSource)
                {
                    s.Remove(ignorableTagSource);
                }

                foreach (var ignorableTagTarget in ignorablePairsTarget)
                {
                    t.Remove(ignorableTagTarget);
                }

                if (s.Any() || t.Any())
                {
                    var error = CheckErrorFactory.CreateCommon(ErrorKind.Formal.Tags.DifferentTags, unit, s, t);
                    // The auto-ignore flag is set if any pairing requested it. The rule name
                    // recorded is the first one found.
                    if (autoCheckedNoError)
                    {
                        error.SetAutoIgnored(autoCheckedNoErrorName);
                    }

                    yield return error;
                }
            }
        }

        /// <summary>
        /// When tag Ids count, a tag with LongText "&lt;b&gt;" and Id "1" gets the key
        /// "&lt;b&gt;___1". The same tag text with different Ids then no longer matches.
        /// </summary>
        private string BuildMatchKey(TagSegmentElement tag)
            => _ignoreTagId ? tag.LongText : tag.LongText + "___" + tag.Id;
    }
}
