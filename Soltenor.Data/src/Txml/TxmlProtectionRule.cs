/*
 * Marks a translation unit as protected when it is a TXML unit with a 100 percent match and the
 * TXML filter setting to ignore full matches is on.
 */
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Protection.Rules.Implementations;
using Soltenor.Core.Protection.Rules.Interfaces;
using Soltenor.Core.Segments;
using Soltenor.Utilities.Languages;
using Soltenor.Data.Resources;
using System.ComponentModel.Composition;

namespace Soltenor.Data.Formats.Txml
{
	[Export(typeof(ITranslationUnitProtectionRule))]
	internal class TxmlProtectionRule : BaseProtectionRule
	{

		[ImportingConstructor]
		public TxmlProtectionRule(IAppSettingsService settingsService) : base(settingsService) { }

		public override bool IsProtected(ITranslationUnit unit)
		{
			var txmlUnit = unit as TxmlTranslationUnit;
			// Units of any other type fail the null check and stay unprotected, as does a 99
			// percent match whatever the setting.
			return txmlUnit != null && txmlUnit.MatchPercent == 100 && Settings.TxmlFilterSettings.IgnoreMatch100.Value;
		}
	}
}
