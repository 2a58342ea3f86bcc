/*
 * MEF-exported protection rule that treats a unit as protected exactly when its file's IsProtected
 * flag is set. The settings service it receives is passed only to the base class.
 */
using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Segments;

namespace Soltenor.Core.Protection.Rules.Implementations
{
    [Export(typeof(Rules.Interfaces.ITranslationUnitProtectionRule))]
    public class FileProtectionRule : BaseProtectionRule
    {
        [ImportingConstructor]
        public FileProtectionRule(IAppSettingsService settingsService) : base(settingsService)
        {
        }

        public override bool IsProtected(ITranslationUnit unit)
        {
            return unit.File.IsProtected;
        }
    }
}
