using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Factories.Implementations;
using Soltenor.Core.Domain.Enums;

namespace Soltenor.Formal.Checks
{
    /// <summary>
    /// Base for the Formal check factories; each one runs in the Common check part.
    /// </summary>
    abstract class CommonCheckFactory : BaseCheckFactory
    {
        public override CheckPartType PartType => CheckPartType.Common;

        protected CommonCheckFactory(IAppSettingsService settingsService)
            : base(settingsService)
        {
        }
    }
}
