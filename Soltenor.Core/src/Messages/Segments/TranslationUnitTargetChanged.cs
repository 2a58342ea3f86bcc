/*
 * Carries one translation unit, set by the constructor and not changeable from outside.
 */
using Soltenor.Core.Segments;

namespace Soltenor.Core.Messages.Segments
{
    public class TranslationUnitTargetChanged
    {
        public ITranslationUnit TranslationUnit { get; private set; }

        public TranslationUnitTargetChanged(ITranslationUnit translationUnit)
        {
            TranslationUnit = translationUnit;
        }
    }
}
