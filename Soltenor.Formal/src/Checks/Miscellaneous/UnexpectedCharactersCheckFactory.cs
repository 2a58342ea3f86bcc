/*
 * Exposes the unexpected-characters check as an ICheckFactory, active while
 * UnexpectedCharactersEnabled is on. Unlike the other factories here, it uses the criteria: the
 * target language selects the culture settings whose alphabet the check uses.
 */
using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Factories.Implementations;
using Soltenor.Core.Checking.Factories.Interfaces;

namespace Soltenor.Formal.Checks.Miscellaneous
{
    [Export(typeof(ICheckFactory))]
    class UnexpectedCharactersCheckFactory : CommonCheckFactory
    {
        public override bool IsActive => Settings.Formal.Miscellaneous.UnexpectedCharactersEnabled.Value;

        [ImportingConstructor]
        public UnexpectedCharactersCheckFactory(IAppSettingsService settingsService) : base(settingsService)
        {
        }

        public override ICheck CreateCheck(CheckCriteria criteria)
        {
            return new UnexpectedCharactersCheck(Settings.Formal.Miscellaneous, Settings.GetCultureSettings(criteria.Languages.Target));
        }
    }
}
