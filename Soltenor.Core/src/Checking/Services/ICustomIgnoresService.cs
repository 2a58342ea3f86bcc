/*
 * Decides whether an error of a given kind on a unit is ignored, given its highlighted source and
 * target ranges.
 */
using Soltenor.Core.AppSettings.SpecificSettings.CustomIgnores;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;
using Soltenor.Core.Tasks;

namespace Soltenor.Core.Checking.Services
{
  public interface ICustomIgnoresService
  {
    IgnoreResult ShouldBeIgnored(ITranslationUnit unit, CheckErrorKind kind, SegmentRange sourceHighlight,
      SegmentRange targetHighlight);
  }
}
