/*
 * Exported factory that creates the empty-segment check when the omissions setting for empty
 * segments is on. The check holds no state and does not use the criteria.
 */
using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Factories.Interfaces;

namespace Soltenor.Formal.Checks.Omissions
{
  [Export(typeof(ICheckFactory))]
  internal class EmptySegmentCheckFactory : CommonCheckFactory
  {
    public override bool IsActive
    {
      get { return Settings.Formal.Omissions.EmptySegments.Value; }
    }

    [ImportingConstructor]
    public EmptySegmentCheckFactory(IAppSettingsService settingsService) : base(settingsService)
    {
    }

    public override ICheck CreateCheck(CheckCriteria criteria)
    {
      return new EmptySegmentCheck();
    }
  }
}
