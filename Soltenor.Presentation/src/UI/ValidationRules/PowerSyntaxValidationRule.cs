/*
 * Checks that a search pattern parses as power syntax, but only while IsActive is set; an inactive
 * rule always reports valid. The parse result is discarded, and only a thrown exception decides
 * the message.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using Soltenor.Core.Checking.Services.Searchers;
using Soltenor.Core.Checking.Services.Searchers.PowerSearch;
using Soltenor.Core.Resources;

namespace Soltenor.Presentation.UI.ValidationRules;

using Search = Soltenor.Core.Resources.Search;

public class PowerSyntaxValidationRule : ToggleValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        string error = null;

        if (IsActive)
        {
            error = Validate((value ?? string.Empty).ToString());
        }

        return string.IsNullOrEmpty(error) ? ValidationResult.ValidResult : new ValidationResult(isValid: false, errorContent: error);
    }

    /// <summary>
    /// Returns null on success, or else error text. Regex errors and power-syntax errors each get
    /// their own tooltip plus the parser's message on a new line, and any other exception gets the
    /// power-syntax tooltip alone.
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
