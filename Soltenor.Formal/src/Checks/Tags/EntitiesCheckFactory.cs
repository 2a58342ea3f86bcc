/*
 * Exported through MEF as an ICheckFactory, this factory is active when the Formal Tags Entities
 * setting is on. Each call creates a fresh EntitiesCheck and does not use the criteria.
 */
using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Factories.Interfaces;

namespace Soltenor.Formal.Checks.Tags
{
    [Export(typeof(ICheckFactory))]
    internal class EntitiesCheckFactory : CommonCheckFactory
    {
        public override bool IsActive => Settings.Formal.Tags.Entities.Value;

        [ImportingConstructor]
        public EntitiesCheckFactory(IAppSettingsService settingsService) : base(settingsService)
        {
        }

        public override ICheck CreateCheck(CheckCriteria criteria)
        {
            return new EntitiesCheck();
        }
    }
}
