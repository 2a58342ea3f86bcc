/*
 * Matches thermal degree signs in the target whose spacing the regex, built for the required-space
 * setting, treats as wrong, and reports them as one error per unit with a replacement fixer when
 * the target is editable.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Core.AppSettings.ViewModels.Measurements;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Extensions;
using Soltenor.Core.Segments.Fixers;
using Soltenor.Core.Segments.Views;
using Soltenor.Utilities;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.Measurement
{
    /// <summary>
    /// Checks spacing before thermal degree signs. A Cyrillic letter used for Celsius is reported
    /// by NotLatinCelsiusThermalDegreeSignChecker.
    /// </summary>
    internal class ThermalDegreeChecker : IDegreeSignChecker
    {
        private readonly Regex _regex;
        private readonly string _additionSpace;

        public ThermalDegreeChecker(bool requiredSpace)
        {
            _regex = RegexUtils.Characters.GetThermalDegreeSignRegex(requiredSpace);
            // A non-breaking space is prefixed to each replacement when a space is required, and
            // nothing otherwise.
            _additionSpace = requiredSpace ? '\u00A0'.ToString() : string.Empty;
        }

        public IEnumerable<CheckError> Check(ITranslationUnit tu)
        {
            var ranges = tu.Target.Views.OmitTags.GetRangeMatches(_regex);

            if (ranges.Any())
            {
                var list = ranges.ToList<SegmentRange>();
                // Spaces are removed from each match, and then the prefix is added; with
                // requiredSpace true, a matched "°C" becomes a non-breaking space followed by
                // "°C", and with false, a matched " °C" becomes "°C".
                var spacedValues = ranges.Select(x => _additionSpace + x.Value.RemoveSpaces()).ToList();
                var fixer = new ReplaceTextFixer(tu.Target, list, spacedValues);
                // A non-editable target gets a plain error without the fixer.
                yield return tu.Target.IsEditable
                    ? CheckErrorFactory.CreateFixable(ErrorKind.Formal.Measurement.IncorrectUsingSpaceWithDegreeSign, tu, null, list, fixer)
                    : CheckErrorFactory.CreateCommon(ErrorKind.Formal.Measurement.IncorrectUsingSpaceWithDegreeSign, tu, null, list);
            }
        }
    }
}
