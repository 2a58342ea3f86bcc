/*
 * Rejects a value whose text is empty or only whitespace, treating null as empty, so "  " fails
 * and " a " passes.
 */
using System.Globalization;
using System.Windows.Controls;
using Soltenor.Resources.Presentation;

namespace Soltenor.Presentation.UI.ValidationRules;

public class NotEmptyValidationRule : ValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        return string.IsNullOrWhiteSpace((value ?? string.Empty).ToString())
            ? new ValidationResult(false, UserMessages.ValueCannotNotBeEmpty)
            : ValidationResult.ValidResult;
    }
}
