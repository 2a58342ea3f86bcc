/*
 * Plain string tooltips get the application's SimpleTooltip template, and other items fall back to
 * the base selector. FindResource throws if that resource is missing.
 */
using System.Windows;
using System.Windows.Controls;

namespace Soltenor.Presentation.UI.Selectors;

public class TooltipTemplateSelector : DataTemplateSelector
{
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        return item is string
            ? (DataTemplate)Application.Current.FindResource("SimpleTooltip")
            : base.SelectTemplate(item, container);
    }
}
