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
    /// Checks spacing before thermal degree signs and, among those same matches, a Cyrillic letter
    /// used for Celsius.
    /// </summary>
    internal class ThermalDegreeChecker : IDegreeSignChecker
    {
        private readonly Regex _regex;
        private readonly string _additionSpace;

        public ThermalDegreeChecker(bool requiredSpace)
        {
            _regex = RegexUtils.Characters.GetThermalDegreeSignRegex(requiredSpace);
            // The replacement prefix is a non-breaking space, so the fixed sign cannot wrap away
            // from its number.
            _additionSpace = requiredSpace ? '\u00A0'.ToString() : string.Empty;
        }

        public IEnumerable<CheckError> Check(ITranslationUnit tu)
        {
            var ranges = tu.Target.Views.OmitTags.GetRangeMatches(_regex);

            if (ranges.Any())
            {
                var list = ranges.ToList<SegmentRange>();
                var spacedValues = ranges.Select(x => _additionSpace + x.Value.RemoveSpaces()).ToList();
                var fixer = new ReplaceTextFixer(tu.Target, list, spacedValues);
                // Unlike the Cyrillic case this error is always fixable, even on read-only
                // targets.
                yield return CheckErrorFactory.CreateFixable(
                    ErrorKind.Formal.Measurement.IncorrectUsingSpaceWithDegreeSign, 
                    tu,
                    null,
                    list,
                    fixer);
            }

            // Reuses the spacing matches, so a Cyrillic letter is only caught where the regex
            // accepted it; both errors can be reported for the same range.
            var rangesWithCyrillicEnd = ranges.Where(x => x.Value.Last() == '\u0421').ToList();
            if (rangesWithCyrillicEnd.Any())
            {
                var list = rangesWithCyrillicEnd.ToList<SegmentRange>();
                var latinValues = rangesWithCyrillicEnd.Select(x => x.Value.Replace('С', 'C')).ToList();
                var fixer = new ReplaceTextFixer(tu.Target, list, latinValues);
                yield return tu.Target.IsEditable 
                    ? CheckErrorFactory.CreateFixable(
                        ErrorKind.Formal.Measurement.UsedNonLatinSignForCelsius, 
                        tu,
                        null,
                        list, 
                        fixer) 
                    : CheckErrorFactory.CreateCommon(
                        ErrorKind.Formal.Measurement.UsedNonLatinSignForCelsius, 
                        tu,
                        null,
                        list);
            }
        }
    }
}
