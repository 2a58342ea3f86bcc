/*
 * Exposes the locked-content check to composition as an ICheckFactory. It is active while the
 * InconsistentLockedContent setting is on, and it builds a new LockedContentCheck on each call,
 * ignoring the criteria.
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
    class LockedContentCheckFactory : CommonCheckFactory
    {
        public override bool IsActive => Settings.Formal.Miscellaneous.InconsistentLockedContent.Value;

        [ImportingConstructor]
        public LockedContentCheckFactory(IAppSettingsService settingsService) : base(settingsService)
        {
        }

        public override ICheck CreateCheck(CheckCriteria criteria)
        {
            return new LockedContentCheck();
        }
    }
}
