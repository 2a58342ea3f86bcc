/*
 * Changes the display text of a multi-select combo box. While only some items are checked, the
 * chosen items are joined with semicolons. Once every item is checked, the text becomes the
 * localized all-languages label.
 */
using System.Collections;
using System.Windows;
using DevExpress.Xpf.Editors;
using Microsoft.Xaml.Behaviors;
using Soltenor.Utilities.Languages;

namespace Soltenor.Presentation.UI.DevExpress.Behaviours;

public class CustomSelectAllTextBehavior : Behavior<ComboBoxEdit>
{
    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.CustomDisplayText += ChangeDisplayText;
    }

    private static void ChangeDisplayText(object sender, CustomDisplayTextEventArgs e)
    {
        var cba = sender as ComboBoxEdit;

        if (cba.EditValue == null)
        {
            return;
        }

        if (cba.ItemsSource == null)
        {
            return;
        }

        var selectedItems = (IList)cba.EditValue;
        var availableItems = (IList)cba.ItemsSource;

        if (selectedItems.Count != availableItems.Count)
        {
            cba.SeparatorString = ";";
        }
        else
        {
            cba.SeparatorString = "";
            // Only the last selected item, matched by reference, yields the label, and every other
            // item yields empty text. With an empty separator, the joined text shows the label
            // once.
            e.DisplayText = selectedItems[selectedItems.Count - 1] == e.EditValue
                ? LocalizedLanguageNameHelper.AllLanguages()
                : string.Empty;
        }

        e.Handled = true;
    }
}
