/*
 * Reports tags that appear in a different order in the target than in the source. It acts only
 * when both sides hold the same tags. A tag is identified by its Kind and LongText, and the
 * comparison counts how often each one occurs. The two lists are then compared position by
 * position, and one error is raised at the first position that differs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Domain.Enums;
using Soltenor.Core.Segments;
using static Soltenor.Core.Checking.Errors.ErrorKind.Formal;

namespace Soltenor.Formal.Checks.Tags
{
    internal class TagsOrderCheck : BaseCheck
    {
        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            var s = unit.Source.GetAllElements().OfType<TagSegmentElement>().ToList();
            if (!s.Any())
            {
                yield break;
            }

            var t = unit.Target.GetAllElements().OfType<TagSegmentElement>().ToList();
            // Differing tag counts are left to other checks; order is compared only for
            // equal-length lists.
            if (!t.Any() || s.Count != t.Count)
            {
                yield break;
            }

            var sourceTagsKinds = s.Select(st => Tuple.Create(st.Kind, st.LongText)).ToList();
            var targetTagsKinds = t.Select(st => Tuple.Create(st.Kind, st.LongText)).ToList();

            // Each target tag removes one equal (Kind, LongText) entry from the source list. With
            // equal counts, an empty remainder means both sides hold the same tags.
            foreach (var targetTag in targetTagsKinds.ToList())
            {
                if (sourceTagsKinds.Contains(targetTag))
                {
                    sourceTagsKinds.Remove(targetTag);
                }
            }

            if (sourceTagsKinds.Any())
            {
                yield break;
            }

            var count = s.Count;
            for (var i = 0; i < count; i++)
            {
                var tagS = s[i];
                var tagT = t[i];

                // Whitespace-only tags are skipped at their position and never reported.
                if (string.IsNullOrWhiteSpace(tagS.LongText))
                {
                    continue;
                }

                // Only the first mismatch is reported, on the source tag. For source <b>,</b>,<i>
                // against target <i>,<b>,</b>, the error falls on <b> at position 0.
                if (tagS.LongText != tagT.LongText || tagS.Kind != tagT.Kind)
                {
                    yield return CheckErrorFactory.CreateCommon(ErrorKind.Formal.Tags.TagOrder, unit,
                        new List<SegmentRange> { new SegmentRange(new ElementRange(tagS, 0, tagS.LongText.Length - 1)) }, null);
                    break;
                }
            }
        }
    }
}
