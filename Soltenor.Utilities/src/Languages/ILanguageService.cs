/*
 * Looks up languages by id, code, English name, three-letter code or primary LCID, and walks the
 * parent-child hierarchy between them. Most lookups take a flag that chooses whether to return the
 * parent when a child is the same as it.
 */
using System.Collections.Generic;

namespace Soltenor.Utilities.Languages
{
    public interface ILanguageService
    {
        /// <summary>
        /// By default, omits languages marked as the same as their parent.
        /// </summary>
        IEnumerable<Language> GetAll(bool excludeSameWithParent = true);

        Language Get(int id, bool returnParentIfTheSame = true);

        Language Get(string code, bool returnParentIfTheSame = true);

        Language GetByEnglishName(string fullName, bool returnParentIfTheSame = true);

        Language GetByThreeLeterCode(string code);

        Language GetByPrimaryLanguageId(int lcid, bool returnParentIfTheSame = true);

        IEnumerable<Language> GetChildren(Language language); 
        
        Language GetSameChild(Language language);

        Language GetTopParent(Language language);

        IEnumerable<Language> GetAllParents(Language language);
        
    }
    /// <summary>
    /// Role of a language in a check: source, target, neither, or both.
    /// </summary>
    public enum LangKind
    {
        Source,
        Target,
        Other,
        Both
    }
}
