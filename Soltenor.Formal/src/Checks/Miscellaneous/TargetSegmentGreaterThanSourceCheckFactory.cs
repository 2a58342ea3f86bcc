/*
 * Exposes the target-longer-than-source check as an ICheckFactory, active while
 * TargetSegmentGreaterThanSource is on. It hands the whole Miscellaneous settings object to each
 * new check, which copies out the values it needs.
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
    class TargetSegmentGreaterThanSourceCheckFactory : CommonCheckFactory
    {
        public override bool IsActive => Settings.Formal.Miscellaneous.TargetSegmentGreaterThanSource.Value;

        [ImportingConstructor]
        public TargetSegmentGreaterThanSourceCheckFactory(IAppSettingsService settingsService) : base(settingsService)
        {
        }

        public override ICheck CreateCheck(CheckCriteria criteria)
        {
            return new TargetSegmentGreaterThanSourceCheck(Settings.Formal.Miscellaneous);
        }
    }
}
