/*
 * Validates an expression cell in an Xceed data grid of custom check entries. The cell's field
 * name picks the entry's source or target settings, and their flags choose whether the value is
 * checked as a regex or as power syntax. Cells with neither flag set pass.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using Soltenor.Core.AppSettings.SpecificSettings.Custom;
using Soltenor.Core.Checking.Services.Searchers;
using Soltenor.Core.Checking.Services.Searchers.PowerSearch;
using Soltenor.Core.Resources;
using Soltenor.Utilities.Extensions;
using Xceed.Wpf.DataGrid;
using Xceed.Wpf.DataGrid.ValidationRules;

namespace Soltenor.Presentation.UI.ValidationRules.Xceed;

using Search = Soltenor.Core.Resources.Search;

public class ValidRegexValidationRule : CellValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo culture, CellValidationContext context)
    {
        // While the cell holds mouse capture, the value is accepted without any check.
        if (context.Cell.IsMouseCaptured)
        {
            return ValidationResult.ValidResult;
        }

        if (context.DataItem is not CustomCheckEntry entry)
        {
            return new ValidationResult(false, errorContent: "No entry");
        }

        // Only the SourceExpression field uses the source settings; every other field is checked
        // against the target settings.
        var settings = context.Cell.FieldName == "SourceExpression"
            ? entry.SourceSettings
            : entry.TargetSettings;

        if (!(settings.IsRegularExpression.Value || settings.PowerSyntax.Value))
        {
            return ValidationResult.ValidResult;
        }

        // The regex check wins when both flags are set, so power syntax is parsed only when it
        // alone is on.
        if (settings.IsRegularExpression.Value)
        {
            // The expression is read from the value being validated, not from the entry's
            // settings.
            return !(value?.ToString()).IsValidRegexPattern()
                ? new ValidationResult(false, errorContent: "Invalid regex")
                : ValidationResult.ValidResult;
        }

        // The detailed text from Validate only decides pass or fail; the cell always shows the
        // fixed "Invalid power syntax" message.
        var error = Validate(pattern: value?.ToString());
        return string.IsNullOrEmpty(error)
            ? ValidationResult.ValidResult
            : new ValidationResult(isValid: false, errorContent: "Invalid power syntax");
    }

    /// <summary>
    /// Returns null when the pattern parses, or else a tooltip, with the parser's message on a new
    /// line for parse and regex errors.
    /// </summary>
    private static string Validate(string pattern)
    {
        try
        {
            _ = PowerParser.Parse(options: new SearchOptions { Pattern = pattern });
            return null;
        }
        catch (PowerParseRegexException re)
        {
            return Search.InvalidRegularExpressionTooltip + Environment.NewLine + re.Message;
        }
        catch(PowerParseException ex)
        {
            return Search.InvalidPowerSearchTooltip + Environment.NewLine + ex.Message;
        }
        catch
        {
            return Search.InvalidPowerSearchTooltip;
        }
    }
}
