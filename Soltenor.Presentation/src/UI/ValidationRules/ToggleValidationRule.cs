/*
 * Base for validation rules that can be switched on and off through IsActive.
 */
using System.Windows.Controls;

namespace Soltenor.Presentation.UI.ValidationRules;

public abstract class ToggleValidationRule : ValidationRule
{
    public bool IsActive { get; set; }
}
