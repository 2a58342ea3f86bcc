/*
 * MEF-exported factory that receives every exported ITranslationUnitProtectionRule through
 * ImportMany in its constructor. It hands back that same array on each GetProtectionRules call, so
 * the rule set is fixed once composition creates the factory.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Soltenor.Core.Protection.Rules.Interfaces;

namespace Soltenor.Core.Protection.Rules.Implementations
{
    [Export(typeof(IProtectionRuleFactory))]
    internal class ProtectionRuleFactory : IProtectionRuleFactory
    {
        private readonly ITranslationUnitProtectionRule[] _protectionRules;

        [ImportingConstructor]
        public ProtectionRuleFactory([ImportMany]ITranslationUnitProtectionRule[] protectionRules)
        {
            _protectionRules = protectionRules;
        }

        public IEnumerable<ITranslationUnitProtectionRule> GetProtectionRules()
        {
            return _protectionRules;
        }
    }
}
