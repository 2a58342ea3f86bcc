/*
 * Flags apostrophe-like characters in a unit's target text that are not in the target culture's
 * allowed apostrophe list, and offers a replacement. The MEF-exported factory is active per the
 * apostrophe setting and builds each check from the target language's culture settings. The check
 * scans the target and yields at most one error per unit covering every offending range.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.SpecificSettings.CultureDependent;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Fixers;
using Soltenor.Formal.Checks;
using Soltenor.Formal.Common;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.QuotesAndApostrophes
{
	[Export(typeof(ICheckFactory))]
	class ApostrophCheckFactory : CommonCheckFactory
	{
		[ImportingConstructor]
		public ApostrophCheckFactory(IAppSettingsService settingsService) : base(settingsService) { }

		public override bool IsActive => Settings.Formal.QuotesApostrophes.Apostroph.Value;

		public override ICheck CreateCheck(CheckCriteria criteria)
		{
			return new ApostrophCheck(Settings.GetCultureSettings(criteria.Languages.Target));
		}
	}


	class ApostrophCheck : BaseCheck
	{
		private readonly ObservableCollection<char> _apostrophes;
		/// <summary>
		/// Static and shared by all instances: candidates come from Characters.Apostrophes
		/// regardless of culture, and the culture list only decides which candidates are
		/// acceptable.
		/// </summary>
		private static readonly Regex PossibleApostrophRegex = RegexUtils.Characters.GetPossibleCharactersRegex(Characters.Apostrophes, false);
		public ApostrophCheck(CultureSpecificSettings settings)
		{
			_apostrophes = settings.QuotesApostrophes.Apostrophes.Value;
		}

		protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
		{
			var apostrophes = unit.Target.Views.PreserveTags.GetRangeMatches(PossibleApostrophRegex).Where(x => !_apostrophes.Contains(x.Value[0])).ToList();
			// With an empty allowed list nothing is reported, because there would be no character
			// to substitute.
			if (apostrophes.Any() && _apostrophes.Any())
			{
				var apostrophList = apostrophes.ToList<SegmentRange>();
				// All ranges are fixed together by replacing each with the first allowed
				// apostrophe; a non-editable target gets the same error without a fixer.
				var fixer = new ReplaceTextFixer(unit.Target, apostrophList, _apostrophes.First().ToString());
				yield return unit.Target.IsEditable
					? CheckErrorFactory.CreateFixable(ErrorKind.Formal.QuotesAndApostrophes.InvalidApostrophSign, unit, null, apostrophList, fixer)
					: CheckErrorFactory.CreateCommon(ErrorKind.Formal.QuotesAndApostrophes.InvalidApostrophSign, unit, null, apostrophList);
			}
		}
	}
}
