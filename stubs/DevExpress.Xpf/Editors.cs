// Stand-in for DevExpress.Xpf.Editors (DevExpress WPF editors): BaseEdit, TextEdit, ButtonEdit (+ ButtonInfo), ComboBoxEdit, ListBoxEdit, CheckEdit and their event args.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using DevExpress.Xpf.Editors.Validation.Native;

namespace DevExpress.Xpf.Editors
{
    public class BaseEdit : Control
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(nameof(EditValue), typeof(object), typeof(BaseEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((BaseEdit)d).EditValueChanged?.Invoke(d, new EditValueChangedEventArgs(e.OldValue, e.NewValue))));

        public object EditValue { get => GetValue(EditValueProperty); set => SetValue(EditValueProperty, value); }

        public event EditValueChangedEventHandler EditValueChanged;
        public event ValidationEventHandler Validate;
    }

    public class TextEdit : BaseEdit
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(TextEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    }

    /// <summary>A text editor with buttons (Buttons, its XAML content).</summary>
    [ContentProperty(nameof(Buttons))]
    public class ButtonEdit : TextEdit
    {
        public ObservableCollection<ButtonInfo> Buttons { get; } = new ObservableCollection<ButtonInfo>();
    }

    /// <summary>A button of a ButtonEdit that toggles (IsChecked).</summary>
    public class ButtonInfo : ToggleButton { }

    public class ComboBoxEdit : ButtonEdit
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(ComboBoxEdit));
        public static readonly DependencyProperty SeparatorStringProperty = DependencyProperty.Register(nameof(SeparatorString), typeof(string), typeof(ComboBoxEdit));

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public string SeparatorString { get => (string)GetValue(SeparatorStringProperty); set => SetValue(SeparatorStringProperty, value); }

        public event CustomDisplayTextEventHandler CustomDisplayText;
        public event ProcessNewValueEventHandler ProcessNewValue;

        public void RefreshData() { }
    }

    public class ListBoxEdit : BaseEdit
    {
        public ListItemCollection Items { get; } = new ListItemCollection();
    }

    public class ListItemCollection : ObservableCollection<object>
    {
        public void AddRange(IEnumerable items) { foreach (var item in items) Add(item); }
    }

    public class CustomComboBoxItem
    {
        public object DisplayValue { get; set; }
        public object EditValue { get; set; }
        public override string ToString() => DisplayValue?.ToString() ?? string.Empty;
    }

    public class CheckEdit : BaseEdit
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(nameof(IsChecked), typeof(bool?), typeof(CheckEdit),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public bool? IsChecked { get => (bool?)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
    }

    public delegate void EditValueChangedEventHandler(object sender, EditValueChangedEventArgs e);
    public class EditValueChangedEventArgs : RoutedEventArgs
    {
        public EditValueChangedEventArgs(object oldValue, object newValue) { OldValue = oldValue; NewValue = newValue; }
        public object OldValue { get; }
        public object NewValue { get; }
    }

    public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);
    public class ValidationEventArgs : RoutedEventArgs
    {
        public ValidationEventArgs(object value, UpdateEditorSource updateSource = UpdateEditorSource.DoValidate) { Value = value; UpdateSource = updateSource; IsValid = true; }
        public object Value { get; }
        public UpdateEditorSource UpdateSource { get; }
        public bool IsValid { get; set; }
        public object ErrorContent { get; set; }
        public void SetError(object errorContent) { IsValid = false; ErrorContent = errorContent; }
    }

    public delegate void CustomDisplayTextEventHandler(object sender, CustomDisplayTextEventArgs e);
    public class CustomDisplayTextEventArgs : RoutedEventArgs
    {
        public CustomDisplayTextEventArgs(object editValue, string displayText) { EditValue = editValue; DisplayText = displayText; }
        public object EditValue { get; }
        public string DisplayText { get; set; }
    }

    public delegate void ProcessNewValueEventHandler(DependencyObject sender, ProcessNewValueEventArgs e);
    public class ProcessNewValueEventArgs : RoutedEventArgs
    {
        public ProcessNewValueEventArgs(string displayText) => DisplayText = displayText;
        public string DisplayText { get; }
    }
}

namespace DevExpress.Xpf.Editors.Validation.Native
{
    /// <summary>What made an editor post its value.</summary>
    public enum UpdateEditorSource { DoValidate, ValueChanging, TextInput, EnterKeyDown, LostFocus, ClosingPopup }
}
