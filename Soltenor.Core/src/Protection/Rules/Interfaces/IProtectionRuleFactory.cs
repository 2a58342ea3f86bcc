/*
 * Supplies a sequence of rules, each deciding whether a translation unit is protected.
 */
using System.Collections.Generic;

namespace Soltenor.Core.Protection.Rules.Interfaces
{
    public interface IProtectionRuleFactory
    {
        IEnumerable<ITranslationUnitProtectionRule> GetProtectionRules();
    }
}
