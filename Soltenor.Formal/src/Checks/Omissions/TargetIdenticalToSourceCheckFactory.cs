/*
 * Exported factory that creates the target-identical-to-source check when the omissions setting
 * for it is on. The check is given the formal settings and the custom ignores service, which is
 * injected through the importing constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Checking.Services;


namespace Soltenor.Formal.Checks.Omissions
{
  [Export(typeof(ICheckFactory))]
  internal class TargetIdenticalToSourceCheckFactory : CommonCheckFactory
  {
    private readonly ICustomIgnoresService _ignores;

    public override bool IsActive
    {
      get { return Settings.Formal.Omissions.TargetIdenticalToSource.Value; }
    }

    [ImportingConstructor]
    public TargetIdenticalToSourceCheckFactory(IAppSettingsService settingsService, ICustomIgnoresService ignores) :
      base(settingsService)
    {
      _ignores = ignores;
    }

    public override ICheck CreateCheck(CheckCriteria criteria)
    {
      return new TargetIdenticalToSourceCheck(Settings.Formal, _ignores);
    }

    /// <summary>
    /// Lists the single error kind this check can produce. Its id is the same kind that the check
    /// passes to the ignores service and uses when it creates the error.
    /// </summary>
    public override IReadOnlyList<Guid> GetProducedErrorKindIds()
    {
      return new[] { ErrorKind.Formal.Omissions.TargetIdenticalToSource.Id };
    }
  }
}
