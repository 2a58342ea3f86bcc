/*
 * Check error with no behavior of its own; its constructor forwards kind, unit and both highlight
 * range lists unchanged to CheckError.
 */
namespace Soltenor.Core.Checking.Errors
{
    public class CustomError : CheckError
    {
        #region Ctor

        public CustomError(CheckErrorKind kind, Segments.ITranslationUnit tu, System.Collections.Generic.List<Segments.SegmentRange> sourceHighlights, System.Collections.Generic.List<Segments.SegmentRange> targetHighlights)
            : base(kind, tu, sourceHighlights, targetHighlights)
        {
        }

        #endregion
    }
}
