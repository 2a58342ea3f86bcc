/*
 * Decides, for the polishing protection framework, whether a TtxTranslationUnit is protected,
 * using its match percent, its IsXu flag and the TTX filter settings.
 */
namespace Soltenor.Data.Formats.Ttx
{
	using System.ComponentModel.Composition;
	using Soltenor.Core.AppSettings.Interfaces;
	using Soltenor.Core.Protection.Rules.Implementations;
	using Soltenor.Core.Protection.Rules.Interfaces;
	using Soltenor.Core.Segments;

	/// <summary>
	/// Class defines tu types which will be protected from polishing
	/// </summary>
	[Export(typeof(ITranslationUnitProtectionRule))]
	internal class TtxProtectionRule : BaseProtectionRule
	{
		[ImportingConstructor]
		public TtxProtectionRule(IAppSettingsService settingsService)
			: base(settingsService)
		{
		}

		public override bool IsProtected(ITranslationUnit unit)
		{
			var tu = unit as TtxTranslationUnit;
			// Units of any other type are never protected by this rule.
			if (tu == null)
			{
				return false;
			}

			// A unit at 100 percent is protected only while IgnoreMatch100 is on; an IsXu unit is
			// protected only while IgnorePretranslated is on.
			return (tu.MatchPercent == 100 && this.Settings.TtxFilterSettings.IgnoreMatch100.Value)
				|| (tu.IsXu && this.Settings.TtxFilterSettings.IgnorePretranslated.Value);
		}
	}
}
