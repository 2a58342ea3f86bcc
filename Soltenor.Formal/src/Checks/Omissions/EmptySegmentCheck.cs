/*
 * Reports an empty-target error when the target has no elements, or when every element's text is
 * null or empty. A target made entirely of locked content is never reported.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Extensions;

namespace Soltenor.Formal.Checks.Omissions
{
  internal class EmptySegmentCheck : BaseCheck
  {
    protected override bool IsCheckableTu(ITranslationUnit tu)
    {
      // Accepts every unit, so the empty check runs on all of them.
      return true;
    }

    protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
    {
      if (unit.Target.IsEntirelyLockedContent())
      {
        yield break;
      }

      // A target whose elements are all tags with empty text counts as empty, just like a target
      // with no elements at all.
      if (unit.Target.IsEmpty || unit.Target.GetAllElements().All(e => string.IsNullOrEmpty(e.Text)))
      {
        yield return CheckErrorFactory.CreateCommon(ErrorKind.Formal.Omissions.EmptyTargetSegment, unit);
      }
    }
  }
}
