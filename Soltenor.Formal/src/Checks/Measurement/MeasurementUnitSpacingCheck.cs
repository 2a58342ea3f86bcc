/*
 * Checks the spacing between a number and a following unit symbol in the target against the
 * culture's rule, which says whether a space is required or forbidden. Unit symbols come from an
 * optional explicit unit list and from the culture's localized units, and they are joined into one
 * regex. Each wrong spot becomes its own error. When the target is editable, the error carries a
 * fixer that inserts one space or removes the leading whitespace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Core.AppSettings.Helpers;
using Soltenor.Core.AppSettings.SpecificSettings.CultureDependent;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Fixers;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.Measurement;

internal class MeasurementUnitSpacingCheck : BaseCheck
{
    private readonly Regex _unitsRegex;
    /// <summary>
    /// When true, a unit must follow its number with whitespace; when false, the unit must follow
    /// it directly.
    /// </summary>
    private readonly bool _needSpaces;

    public MeasurementUnitSpacingCheck(CultureSpecificSettings targetCultureSettings)
        : this(targetCultureSettings, null)
    {
    }

    public MeasurementUnitSpacingCheck(CultureSpecificSettings targetCultureSettings, IEnumerable<Core.AppSettings.Models.MeasurementUnit>? unitsList)
    {
        _needSpaces = targetCultureSettings.Measurements.MeasurementUnitsSpacingSpace.Value;
        var allUnits = CollectSymbols(targetCultureSettings.Measurements, unitsList);
        // With no symbols the regex stays null, and RecheckTu then reports nothing.
        if (allUnits.Any())
        {
            // Longer symbols come first, so a symbol is tried before any shorter symbol that is
            // its prefix. Each symbol is escaped, so characters such as "." or "/" match
            // literally.
            var union = string.Join("|", allUnits.OrderByDescending(u => u.Length).Select(Regex.Escape));
            // The lookbehind needs a digit right before the optional whitespace, and the lookahead
            // rejects a symbol followed by a word character. So "5 km" matches " km", while "5
            // kmh" is not matched as "km".
            var pattern = @$"(?<=\d)(\s*)(?:{union})(?!\w)";
            _unitsRegex = new Regex(pattern, RegexOptions.Compiled);
        }
    }

    private static List<string> CollectSymbols(MeasurementCultureSpecificSettings culture, IEnumerable<Core.AppSettings.Models.MeasurementUnit>? unitsList)
    {
        var list = new List<string>();
        // Holds the ids of resolved units, so that a localized unit with the same id is skipped
        // and the explicit list wins for that unit.
        var known = new HashSet<Guid>();

        if (unitsList is not null)
        {
            var resolved = Core.AppSettings.Helpers.MeasurementUnitResolver.ResolveAll(unitsList, culture);
            foreach (var runtime in resolved)
            {
                known.Add(runtime.Id);
                list.AddRange(runtime.Value);
            }
        }

        var localized = culture.LocalizedMeasurementUnits.Value ?? new List<Core.AppSettings.Models.CultureSpecificMeasurementUnit>();
        list.AddRange(localized.Where(u => !known.Contains(u.Id)).SelectMany(u => u.Value ?? new List<string>()));

        // Empty or whitespace symbols are removed, and duplicates from both sources collapse into
        // one entry.
        return list.Where(s => !string.IsNullOrWhiteSpace(s)).Distinct().ToList();
    }

    protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
    {
        if (_unitsRegex is null)
        {
            return new List<CheckError>();
        }

        // A match starts either with whitespace or with the first character of the unit, so the
        // first character alone decides whether the spacing is wrong.
        var matches = unit.Target.Views.OmitTags.GetRangeMatches(_unitsRegex)
            .Where(m => IsIncorrect(m.Value));

        // If target is not editable then we just return common error
        if (!unit.Target.IsEditable)
        {
            // One common error per wrong match, with no source ranges.
            return matches
                .Select(r => CheckErrorFactory.CreateCommon(ErrorKind.Formal.Measurement.IncorrectSpaceBeforeMeasurementUnit, unit, new List<SegmentRange>(), new List<SegmentRange> { r }));
        }

        // Else we create a fixable error
        return matches
            .Select(r => CheckErrorFactory.CreateFixable(ErrorKind.Formal.Measurement.IncorrectSpaceBeforeMeasurementUnit, unit, new List<SegmentRange>(), new List<SegmentRange> { r }, GetFixer(unit.Target, r)));
    }

    private bool IsIncorrect(string realSpaces)
    {
        if (_needSpaces)
        {
            // A required space is missing when the match starts directly with the unit, for
            // example "km" in "5km".
            return !char.IsWhiteSpace(realSpaces[0]);
        }

        return char.IsWhiteSpace(realSpaces[0]);
    }

    private IFixer GetFixer(ISegment segment, SegmentRange range)
    {
        // we can use the first one because there can be only one registered element in excess range
        if (_needSpaces)
        {
            // The single space is inserted at the start of the match, which lies directly after
            // the digit.
            var rangeStart = range.Ranges.First();
            var element = rangeStart.Element;
            var startIndex = rangeStart.Start;
            return new AddTextFixer(segment, new SegmentRange(new ElementRange(element, startIndex)), " ");
        }
        else
        {
            var rangeStart = range.Ranges.First();
            // if no spaces were required then there were spaces at least in one of segments
            var text = rangeStart.Element.Text.Substring(rangeStart.Start, rangeStart.Length);
            // Measures the run of whitespace at the start of the match. For example, the match "
            // km" at start 10 gives a count of 1 and a range from 10 to 10, which leaves the unit
            // itself untouched.
            var spacesCount = RegexUtils.Text.Spacing.Match(text).Length;
            // we need to remove only registered spaces
            var excessRange = new SegmentRange(new ElementRange(rangeStart.Element, rangeStart.Start, rangeStart.Start + spacesCount - 1));
            return new RemoveTextFixer(segment, excessRange);
        }
    }
}
