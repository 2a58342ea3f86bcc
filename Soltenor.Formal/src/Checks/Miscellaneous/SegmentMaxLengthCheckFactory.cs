/*
 * Exposes the segment length limit check as an ICheckFactory, active while SegmentMaxLengthCheck
 * is on. Each created check captures the configured limit when it is made, so later setting
 * changes reach only checks created afterwards.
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
    class SegmentMaxLengthCheckFactory : CommonCheckFactory
    {
        public override bool IsActive => Settings.Formal.Miscellaneous.SegmentMaxLengthCheck.Value;

        [ImportingConstructor]
        public SegmentMaxLengthCheckFactory(IAppSettingsService settingsService) : base(settingsService)
        {
        }

        public override ICheck CreateCheck(CheckCriteria criteria)
        {
            return new SegmentsMaxLengthCheck(Settings.Formal.Miscellaneous.SegmentMaxLengthCheckLimit.Value);
        }
    }
}
