/*
 * Fixes consistency given an original translation unit and an updated one.
 */
namespace Soltenor.Core.Segments.Fixers
{
    public interface IConsistencyFixer
    {
        void Fix(ITranslationUnit original, ITranslationUnit updated);
    }
}
