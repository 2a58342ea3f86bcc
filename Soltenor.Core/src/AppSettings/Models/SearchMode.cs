

/*
 * Four ways to compare occurrences between the source text and the target text.
 */
namespace Soltenor.Core.AppSettings.Models
{
  public enum SearchMode
  {
    SourceAndTarget,
    SourceNotTarget,
    TargetNotSource,
    DifferentAmountInSourceAndTarget,
  }
}
