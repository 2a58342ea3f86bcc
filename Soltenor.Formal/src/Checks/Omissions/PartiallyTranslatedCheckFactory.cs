/*
 * Exported factory that creates the partially translated check when the omissions setting for it
 * is on.
 */
using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Services;

namespace Soltenor.Formal.Checks.Omissions
{
  [Export(typeof(ICheckFactory))]
  internal class PartiallyTranslatedCheckFactory : CommonCheckFactory
  {
    private readonly ITokenizationService _tokenizationService;
    public override bool IsActive
    {
      get { return Settings.Formal.Omissions.PartiallyTranslatedSegments.Value; }
    }

    [ImportingConstructor]
    public PartiallyTranslatedCheckFactory(IAppSettingsService settingsService, ITokenizationService tokenizationService) : base(settingsService)
    {
      _tokenizationService = tokenizationService;
    }

    public override ICheck CreateCheck(CheckCriteria criteria)
    {
      // The check copies the minimum word count, the digit flag and the untranslatables list in
      // its constructor. A settings change therefore only applies to checks created after it.
      return new PartiallyTranslatedCheck(_settingsService.Settings.Formal, _tokenizationService);
    }
  }
}
