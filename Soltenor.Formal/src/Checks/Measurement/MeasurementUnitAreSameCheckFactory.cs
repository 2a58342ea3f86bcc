/*
 * Builds a measurement-unit check for one source and target language pair. CreateCheck reads each
 * culture's decimal sign and group separator, turns them into number-matching regexes, localizes
 * the shared unit list for both cultures, and passes it all with the ignores service to
 * MeasurementUnitAreSameCheck. The regex helpers form a chain: CreateNumbersRegex gets the
 * grouped-integer fragment from GetSeparatedGroups, and both run separators through PrepareRegex
 * first.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.AppSettings.SpecificSettings.CultureDependent;
using Soltenor.Core.AppSettings.ViewModels.Measurements;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Checking.Services;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.Measurement
{
    [Export(typeof(ICheckFactory))]
    internal class MeasurementUnitAreSameCheckFactory : CommonCheckFactory
    {
        private readonly ICustomIgnoresService _ignores;

        /// <summary>
        /// The AreSameUnits setting is read again on every access rather than cached.
        /// </summary>
        public override bool IsActive
        {
            get { return Settings.Formal.Measurements.AreSameUnits.Value; }
        }

        /// <summary>
        /// MEF calls this constructor, giving the settings service to the base class and keeping
        /// the ignores service for each created check.
        /// </summary>
        [ImportingConstructor]
        public MeasurementUnitAreSameCheckFactory(IAppSettingsService settingsService, ICustomIgnoresService ignores) : base(settingsService)
        {
            _ignores = ignores;
        }

        public override ICheck CreateCheck(CheckCriteria criteria)
        {
            var sourceLanguage = criteria.Languages.Source;
            var targetLanguage = criteria.Languages.Target;
            CultureSpecificSettings sourceSettings = Settings.GetCultureSettings(sourceLanguage);
            CultureSpecificSettings targetSettings = Settings.GetCultureSettings(targetLanguage);
            NumberFormatInfo sourceFormat = sourceLanguage.GetNumberFormat(sourceSettings.Numbers.DecimalSign.Value.ToString(), sourceSettings.Numbers.GroupSeparator.Value.ToString());
            NumberFormatInfo targetFormat = targetLanguage.GetNumberFormat(targetSettings.Numbers.DecimalSign.Value.ToString(), targetSettings.Numbers.GroupSeparator.Value.ToString());
            Regex sourceReg = CreateNumbersRegex(sourceFormat);
            Regex targetReg = CreateNumbersRegex(targetFormat);
            bool doNotReportUnfoundTargetUnit = Settings.Formal.Measurements.DoNotReportNewTargetUnits.Value;

            // Both lists come from the same UnitsList in the same order, so entry i of sourceUnits
            // and of targetUnits is the same unit Id, differing only in each culture's localized
            // value.
            List<MeasurementUnit> pattern = _settingsService.Settings.Formal.Measurements.UnitsList.Value;
            var sourceUnits = pattern.Select(u => CreateModel(u, sourceSettings.Measurements)).ToList();
            var targetUnits = pattern.Select(u => CreateModel(u, targetSettings.Measurements)).ToList();
            
            return new MeasurementUnitAreSameCheck(sourceUnits, targetUnits, targetSettings, sourceReg, targetReg, doNotReportUnfoundTargetUnit, _ignores);
        }

        public override IReadOnlyList<System.Guid> GetProducedErrorKindIds()
        {
            return new[] { ErrorKind.Formal.Measurement.InconsistentMeasurementUnits.Id };
        }

        /// <summary>
        /// The pattern accepts three integer forms: grouped digits, a plain run of one to four
        /// digits, or an empty start not preceded by a dot, comma, digit or word character and
        /// followed by a dot or comma, as in ".5". An optional fraction follows, introduced by the
        /// culture's decimal separator or a dot or comma, and (?!\d) keeps a match from ending
        /// inside a longer digit run. For an English format, "12,345.6" matches as 12, separator
        /// ',', 345, then .6.
        /// </summary>
        private static Regex CreateNumbersRegex(NumberFormatInfo numberFormat)
        {
            string groupSeparatedNumbers = GetSeparatedGroups(numberFormat);
            string decimalSeparator = PrepareRegex(numberFormat.NumberDecimalSeparator);

            // Braces are doubled so string.Format keeps the quantifiers {1,3} and {1,4} and fills
            // only {0} and {1}.
            string pattern = "((\\d{{1,3}}{0})|\\d{{1,4}}|((?<![\\.,\\d\\w]))(?=[\\.,]))(({1}|\\.|,)\\d+)?(?!\\d)";

            // ExplicitCapture stops unnamed groups from capturing, while the named sep group still
            // captures for its backreference.
            return new Regex(string.Format(pattern, groupSeparatedNumbers, decimalSeparator),
                             RegexOptions.ExplicitCapture | RegexOptions.Compiled);
        }

        private static string GetSeparatedGroups(NumberFormatInfo numberFormat)
        {
            string grSep = PrepareRegex(numberFormat.NumberGroupSeparator);
            // The empty last alternative allows digits with no separator, so "1234567" matches as
            // 1, 234, 567.
            string separators = string.Format(@"(?<sep>{0}|\p{{Zs}}|,|\.|،|)", grSep);
            // \k<sep> makes each later group repeat the separator captured first, so mixed
            // separators cannot chain into one grouped integer.
            return string.Format("{0}(\\d{{3}}\\k<sep>)*\\d{{3}}", separators);
        }

        /// <summary>
        /// Separators that the shared spaces pattern matches become \p{Zs}, so any Unicode space
        /// separator fits in their place; other separators are escaped to match literally.
        /// </summary>
        private static string PrepareRegex(string pattern)
        {
            if (RegexUtils.Characters.Spaces.IsMatch(pattern))
            {
                return @"\p{Zs}";
            }

            return Regex.Escape(pattern);
        }

        private static MeasurementViewModel CreateModel(MeasurementUnit unit, MeasurementCultureSpecificSettings cultureSettings)
        {
            // SingleOrDefault gives null when the culture has no localized entry for this Id and
            // throws if it has more than one.
            var localSetting = cultureSettings.LocalizedMeasurementUnits.Value.SingleOrDefault(x => x.Id == unit.Id);

            // Value falls back to the unit's DefaultValue when no localized entry exists.
            return new MeasurementViewModel
            {
                Id = unit.Id,
                Description = unit.Description,
                DefaultValue = unit.DefaultValue,
                Value = localSetting != null ? localSetting.Value : unit.DefaultValue
            };
        }
    }
}
