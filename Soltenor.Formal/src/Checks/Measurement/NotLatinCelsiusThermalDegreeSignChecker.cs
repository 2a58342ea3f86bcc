/*
 * Reports target matches of a non-Latin Celsius symbol pattern as one error per unit, offering a
 * replacement fix when the target is editable.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Core.AppSettings.ViewModels.Measurements;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Extensions;
using Soltenor.Core.Segments.Fixers;
using Soltenor.Core.Segments.Views;
using Soltenor.Utilities;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.Measurement
{
    internal class NotLatinCelsiusThermalDegreeSignChecker : IDegreeSignChecker
    {
        private readonly Regex _regex;

        public NotLatinCelsiusThermalDegreeSignChecker()
        {
            _regex = RegexUtils.Characters.NotLatinCelsiusThermalSymbol;
        }

        public IEnumerable<CheckError> Check(ITranslationUnit tu)
        {
            var ranges = tu.Target.Views.OmitTags.GetRangeMatches(_regex);

            if (ranges.Any())
            {
                var list = ranges.ToList<SegmentRange>();
                // Replacements are built in the same order as list; for example, a match holding
                // the Cyrillic letter after a degree sign becomes the same text with Latin C, and
                // other characters stay unchanged.
                var latinValues = ranges.Select(x => x.Value.Replace('С', 'C')).ToList();
                var fixer = new ReplaceTextFixer(tu.Target, list, latinValues);
                // A read-only target gets the same error kind and ranges, but without a fixer.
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
