/*
 * While IsActive is set, rejects text that is not a valid regex pattern. Null is checked as empty
 * text, and an inactive rule always passes.
 */
using System.Globalization;
using System.Windows.Controls;
using Soltenor.Resources.Presentation;
using Soltenor.Utilities.Extensions;

namespace Soltenor.Presentation.UI.ValidationRules;

public class ValidRegexValidationRule : ToggleValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        return IsActive && !(value ?? string.Empty).ToString().IsValidRegexPattern()
            ? new ValidationResult(false, UserMessages.InvalidRegex)
            : ValidationResult.ValidResult;
    }
}
