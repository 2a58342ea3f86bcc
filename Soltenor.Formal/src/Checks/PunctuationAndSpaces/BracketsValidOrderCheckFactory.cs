/*
 * Registers the bracket order check with MEF as an ICheckFactory that is active while the bracket
 * matching setting is on. Each CreateCheck call ignores the criteria and builds a new
 * BracketsValidOrderCheck from the punctuation settings current at that moment, so later setting
 * changes reach only checks created afterwards.
 */
using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.SpecificSettings.Formals;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Factories.Implementations;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Segments;
using Soltenor.Formal.Common;
using Soltenor.Utilities.Algorithms.OrderValidation;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.PunctuationAndSpaces
{
	[Export(typeof(ICheckFactory))]
	internal class BracketsValidOrderCheckFactory : CommonCheckFactory
	{
		public override bool IsActive
		{
			get
			{
				return this.Settings.Formal.Punctuations.IsBracketsMatch.Value;
			}
		}

		[ImportingConstructor]
		public BracketsValidOrderCheckFactory(IAppSettingsService settingsService)
			: base(settingsService)
		{
		}

		public override ICheck CreateCheck(CheckCriteria criteria)
		{
			return new BracketsValidOrderCheck(this.Settings.Formal.Punctuations);
		}
	}
}
