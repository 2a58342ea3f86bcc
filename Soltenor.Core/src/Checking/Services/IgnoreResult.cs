/*
 * Records whether an error is ignored, where the ignore was found and which rule matched. False
 * builds a new instance on every access, so changing one does not affect other callers. The
 * three-value constructor leaves ShouldMarkAsNoError false and MatchedRuleName null.
 */
namespace Soltenor.Core.Checking.Services
{
    /// <summary>
    /// Outcome of the custom ignore rules for one error.
    /// </summary>
    public class IgnoreResult
    {
        public static IgnoreResult False => new IgnoreResult();

        public IgnoreResult()
        {
        }

        public IgnoreResult(bool isIgnored, bool foundIgnoreInSource, bool foundIgnoreInTarget)
        {
            IsIgnored = isIgnored;
            FoundIgnoreInSource = foundIgnoreInSource;
            FoundIgnoreInTarget = foundIgnoreInTarget;
        }

        public bool IsIgnored { get; set; }
        public bool ShouldMarkAsNoError { get; set; }
        public string MatchedRuleName { get; set; }
        public bool FoundIgnoreInSource { get; set; }
        public bool FoundIgnoreInTarget { get; set; }
    }
}
