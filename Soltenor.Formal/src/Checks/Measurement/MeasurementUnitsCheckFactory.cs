/*
 * Builds the combined measurement-units check for a language pair and exports it through MEF. For
 * both source and target it derives a number format from the culture's decimal sign and group
 * separator settings, compiles a numbers regex from that format and resolves the configured units.
 * These go to the pair check and the unit-only check, which MeasurementUnitsCheck runs together.
 * The factory is active while the same-units setting is on, and it declares the inconsistent-units
 * error kind as its only output.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Text.RegularExpressions;
using Soltenor.Core.AppSettings.Helpers;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.AppSettings.SpecificSettings.CultureDependent;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Checking.Services;

namespace Soltenor.Formal.Checks.Measurement
{
    [Export(typeof(ICheckFactory))]
    internal class MeasurementUnitsCheckFactory : CommonCheckFactory
    {
        private readonly ICustomIgnoresService _ignores;

        public override bool IsActive => Settings.Formal.Measurements.AreSameUnits.Value;

        [ImportingConstructor]
        public MeasurementUnitsCheckFactory(IAppSettingsService settingsService, ICustomIgnoresService ignores)
            : base(settingsService)
        {
            _ignores = ignores;
        }

        public override ICheck CreateCheck(CheckCriteria criteria)
        {
            var sourceLanguage = criteria.Languages.Source;
            var targetLanguage = criteria.Languages.Target;

            var sourceSettings = Settings.GetCultureSettings(sourceLanguage);
            var targetSettings = Settings.GetCultureSettings(targetLanguage);

            NumberFormatInfo sourceNumberFormat = sourceLanguage.GetNumberFormat(sourceSettings.Numbers.DecimalSign.Value.ToString(), sourceSettings.Numbers.GroupSeparator.Value.ToString());
            NumberFormatInfo targetNumberFormat = targetLanguage.GetNumberFormat(targetSettings.Numbers.DecimalSign.Value.ToString(), targetSettings.Numbers.GroupSeparator.Value.ToString());

            Regex sourceNumbers = CreateNumbersRegex(sourceNumberFormat);
            Regex targetNumbers = CreateNumbersRegex(targetNumberFormat);

            // Read once here and given to both checks, so they agree on whether new target units
            // are reported.
            bool doNotReportNewTargetUnits = Settings.Formal.Measurements.DoNotReportNewTargetUnits.Value;

            // Units are resolved once per language and shared by the pair check and the unit-only check.
            List<MeasurementUnit> units = _settingsService.Settings.Formal.Measurements.UnitsList.Value;
            List<Soltenor.Core.AppSettings.ViewModels.Measurements.MeasurementViewModel> sourceMeasurements = MeasurementUnitResolver.ResolveAll(units, sourceSettings.Measurements);
            List<Soltenor.Core.AppSettings.ViewModels.Measurements.MeasurementViewModel> targetMeasurements = MeasurementUnitResolver.ResolveAll(units, targetSettings.Measurements);

            MeasurementUnitAreSameCheck pairCheck = new MeasurementUnitAreSameCheck(sourceMeasurements, targetMeasurements, targetSettings,
                sourceNumbers, targetNumbers, sourceNumberFormat, targetNumberFormat, doNotReportNewTargetUnits, _ignores);

            MeasurementUnitsOnlyCheck bareCheck = new MeasurementUnitsOnlyCheck(sourceMeasurements, targetMeasurements, doNotReportNewTargetUnits, _ignores);

            return new MeasurementUnitsCheck(pairCheck, bareCheck);
        }

        public override IReadOnlyList<System.Guid> GetProducedErrorKindIds()
        {
            return new[] { ErrorKind.Formal.Measurement.InconsistentMeasurementUnits.Id };
        }

        /// <summary>
        /// The pattern accepts 1-3 digits followed by separated thousands groups, or 1-4 plain
        /// digits, or an empty start before a dot or comma that is not preceded by a dot, comma,
        /// digit or word character, so ".5" is found. It then allows an optional fraction using the
        /// culture decimal sign, a dot or a comma, and no digit may follow. With group ",",
        /// "12,345.6" matches as 12, 345 and .6.
        /// </summary>
        private static Regex CreateNumbersRegex(NumberFormatInfo numberFormat)
        {
            string separatedGroups = GetSeparatedGroups(numberFormat);
            string decimalSeparator = PrepareRegex(numberFormat.NumberDecimalSeparator);
            string pattern = $@"((\d{{1,3}}{separatedGroups})|\d{{1,4}}|((?<![\.,\d\w]))(?=[\.,]))(({decimalSeparator}|\.|,)\d+)?(?!\d)";
            return new Regex(pattern, RegexOptions.ExplicitCapture | RegexOptions.Compiled);
        }

        /// <summary>
        /// The separator captured after the first digits must repeat between every later group
        /// through the backreference, so "1 234 567" matches with one kind of space throughout. The
        /// empty alternative also lets "1234567" match as 1, 234 and 567.
        /// </summary>
        private static string GetSeparatedGroups(NumberFormatInfo numberFormat)
        {
            string numberGroupSeparator = PrepareRegex(numberFormat.NumberGroupSeparator);
            string numberGroup = $@"(?<sep>{numberGroupSeparator}|\p{{Zs}}|,|\.|،|)";
            return $@"{numberGroup}(\d{{3}}\k<sep>)*\d{{3}}";
        }

        /// <summary>
        /// When the shared space pattern recognises the separator, any Unicode space separator is
        /// accepted in its place; otherwise the separator is escaped so it matches literally.
        /// </summary>
        private static string PrepareRegex(string pattern)
        {
            if (Soltenor.Utilities.Regexes.RegexUtils.Characters.Spaces.IsMatch(pattern))
                return @"\p{Zs}";

            return Regex.Escape(pattern);
        }
    }
}
