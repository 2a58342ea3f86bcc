/*
 * One rule that decides whether a given translation unit is protected.
 */
using Soltenor.Core.Segments;

namespace Soltenor.Core.Protection.Rules.Interfaces
{
    public interface ITranslationUnitProtectionRule
    {
        bool IsProtected(ITranslationUnit unit);
    }
}
