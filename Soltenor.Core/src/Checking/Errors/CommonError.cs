/*
 * Check error with no behavior of its own: it passes the error kind, translation unit and source
 * and target highlight ranges straight to CheckError.
 */
namespace Soltenor.Core.Checking.Errors
{
    public class CommonError : CheckError
    {
        #region Ctor

        public CommonError(CheckErrorKind kind, Segments.ITranslationUnit tu, System.Collections.Generic.List<Segments.SegmentRange> sourceHighlights, System.Collections.Generic.List<Segments.SegmentRange> targetHighlights)
            : base(kind, tu, sourceHighlights, targetHighlights)
        {
        }

        #endregion
    }
}
