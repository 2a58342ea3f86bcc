/*
 * Exported factory that creates the sentence-count check whenever the omissions setting for
 * differing sentence amounts is on.
 */
using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Factories.Interfaces;

namespace Soltenor.Formal.Checks.Omissions
{
  [Export(typeof(ICheckFactory))]
  internal class DifferentAmountSentencesCheckFactory : CommonCheckFactory
  {
    public override bool IsActive
    {
      get { return Settings.Formal.Omissions.DifferentAmountOfSentencesInSourceAndTarget.Value; }
    }

    [ImportingConstructor]
    public DifferentAmountSentencesCheckFactory(IAppSettingsService settingsService) : base(settingsService)
    {
    }

    public override ICheck CreateCheck(CheckCriteria criteria)
    {
      // The check gets the criteria so it can build regexes for the source and target languages.
      // It also gets the untranslatables settings object itself, which it reads again on each
      // unit.
      return new DifferentAmountSentencesCheck(criteria, _settingsService.Settings.Formal.Untranslatables);
    }
  }
}
