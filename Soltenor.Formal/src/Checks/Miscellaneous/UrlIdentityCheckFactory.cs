/*
 * Exposes the URL consistency check as an ICheckFactory, active while the IncosistentUrls setting
 * is on. It returns a new UrlIdentityCheck on each call without using the criteria.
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
    class UrlIdentityCheckFactory : CommonCheckFactory
    {
        public override bool IsActive => Settings.Formal.Miscellaneous.IncosistentUrls.Value;

        [ImportingConstructor]
        public UrlIdentityCheckFactory(IAppSettingsService settingsService) : base(settingsService)
        {
        }

        public override ICheck CreateCheck(CheckCriteria criteria)
        {
            return new UrlIdentityCheck();
        }
    }
}
