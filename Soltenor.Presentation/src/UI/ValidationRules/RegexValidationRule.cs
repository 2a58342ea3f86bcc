/*
 * Checks the trimmed value against Pattern and reports ErrorMessage, or a default invalid-regex
 * text, when it does not match.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using Soltenor.Resources.Presentation;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Presentation.UI.ValidationRules;

public class RegexValidationRule : ValidationRule
{
    public string Pattern { get; set; }
    public string ErrorMessage { get; set; }

    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        // Null becomes empty text. With Pattern ^\d+$, the input " 42 " passes because it is
        // trimmed to "42".
        var isMatched = LazyRegex.Get(Pattern, RegexOptions.Compiled).IsMatch((value ?? string.Empty).ToString().Trim());
        var setErrorMessage = ErrorMessage ?? UserMessages.InvalidRegex;
        return isMatched ? ValidationResult.ValidResult : new ValidationResult(false, setErrorMessage);
    }
}
