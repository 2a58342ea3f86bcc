/*
 * Answers, for each translation unit, whether it is protected, whether editing and auto-fix are
 * enabled for it, and whether it can be checked for a given CheckPartType.
 */
using Soltenor.Core.Domain.Enums;
using Soltenor.Core.Segments;

namespace Soltenor.Core.Protection.Services.Interfaces
{
    public interface IProtectionService
    {
        bool IsAutoFixEnabled(ITranslationUnit unit);
        bool IsProtected(ITranslationUnit unit);
        bool IsEditingEnabled(ITranslationUnit unit);
        bool IsCheckable(ITranslationUnit unit, CheckPartType partType);
    }
}
