/*
 * Registers through MEF the factory for the quotes check, active when the formal quotes setting is
 * on, which creates a QuotesCheck bound to the target language's culture settings.
 */
using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Formal.Checks;

namespace Soltenor.Formal.Checks.QuotesAndApostrophes
{
	[Export(typeof(ICheckFactory))]
	class QuotesCheckFactory : CommonCheckFactory
	{
		[ImportingConstructor]
		public QuotesCheckFactory(IAppSettingsService settingsService) : base(settingsService) { }

		public override bool IsActive => Settings.Formal.QuotesApostrophes.Quotes.Value;

		public override ICheck CreateCheck(CheckCriteria criteria)
		{
			return new QuotesCheck(Settings.GetCultureSettings(criteria.Languages.Target));
		}
	}
}
