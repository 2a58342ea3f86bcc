/*
 * Translation unit that also records a key and a context, stored in Key and Context at
 * construction.
 */
namespace Soltenor.Core.Segments.Tu
{
    public class TransifexTranslationUnit : TranslationUnit
    {
        public TransifexTranslationUnit(ISegment source, ISegment target, string key, string context)
            : base(source, target)
        {
            Key = key;
            Context = context;
        }
    }
}
