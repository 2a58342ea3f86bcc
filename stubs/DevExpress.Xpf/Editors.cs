// Stand-in for DevExpress.Xpf.Editors (DevExpress WPF editors): BaseEdit, TextEdit, ButtonEdit (+ ButtonInfo), ComboBoxEdit, ListBoxEdit, CheckEdit and their event args.
// Each editor shows the WPF control it stands nearest to (Themes/Generic.xaml): a text box, a combo box, a list box, a check box.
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
    /// <summary>An editor of one value (EditValue); each editor's look is its default style in Themes/Generic.xaml.</summary>
    public class BaseEdit : Control
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(nameof(EditValue), typeof(object), typeof(BaseEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((BaseEdit)d).OnEditValueChanged(e)));

        private bool _syncing;

        public object EditValue { get => GetValue(EditValueProperty); set => SetValue(EditValueProperty, value); }

        public event EditValueChangedEventHandler EditValueChanged;
        public event ValidationEventHandler Validate;

        private protected virtual void OnEditValueChanged(DependencyPropertyChangedEventArgs e) =>
            EditValueChanged?.Invoke(this, new EditValueChangedEventArgs(e.OldValue, e.NewValue));

        /// <summary>Sets the editor's other value from the one that changed; what the sync sets is not synced back.</summary>
        private protected void Sync(Action set)
        {
            if (_syncing) return;
            _syncing = true;
            try { set(); }
            finally { _syncing = false; }
        }
    }

    /// <summary>A text box: the text typed is Text and EditValue; an EditValue set from outside shows as its text.</summary>
    public class TextEdit : BaseEdit
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(TextEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((TextEdit)d).Sync(() => ((TextEdit)d).EditValue = e.NewValue)));

        static TextEdit() => DefaultStyleKeyProperty.OverrideMetadata(typeof(TextEdit), new FrameworkPropertyMetadata(typeof(TextEdit)));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

        private protected override void OnEditValueChanged(DependencyPropertyChangedEventArgs e)
        {
            Sync(() => Text = e.NewValue?.ToString());
            base.OnEditValueChanged(e);
        }
    }

    /// <summary>A text editor with buttons (Buttons, its XAML content).</summary>
    [ContentProperty(nameof(Buttons))]
    public class ButtonEdit : TextEdit
    {
        public ObservableCollection<ButtonInfo> Buttons { get; } = new ObservableCollection<ButtonInfo>();
    }

    /// <summary>A button of a ButtonEdit that toggles (IsChecked).</summary>
    public class ButtonInfo : ToggleButton { }

    /// <summary>A combo box: its items are ItemsSource, the item chosen is EditValue.</summary>
    public class ComboBoxEdit : ButtonEdit
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(ComboBoxEdit));
        public static readonly DependencyProperty SeparatorStringProperty = DependencyProperty.Register(nameof(SeparatorString), typeof(string), typeof(ComboBoxEdit));

        static ComboBoxEdit() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ComboBoxEdit), new FrameworkPropertyMetadata(typeof(ComboBoxEdit)));

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public string SeparatorString { get => (string)GetValue(SeparatorStringProperty); set => SetValue(SeparatorStringProperty, value); }

        public event CustomDisplayTextEventHandler CustomDisplayText;
        public event ProcessNewValueEventHandler ProcessNewValue;

        public void RefreshData() { }
    }

    /// <summary>A list box of Items; EditValue is the chosen item's EditValue (its CustomComboBoxItem value).</summary>
    public class ListBoxEdit : BaseEdit
    {
        static ListBoxEdit() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ListBoxEdit), new FrameworkPropertyMetadata(typeof(ListBoxEdit)));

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

    /// <summary>A check box: IsChecked and EditValue are one value.</summary>
    public class CheckEdit : BaseEdit
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(nameof(IsChecked), typeof(bool?), typeof(CheckEdit),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((CheckEdit)d).Sync(() => ((CheckEdit)d).EditValue = e.NewValue)));

        static CheckEdit() => DefaultStyleKeyProperty.OverrideMetadata(typeof(CheckEdit), new FrameworkPropertyMetadata(typeof(CheckEdit)));

        public bool? IsChecked { get => (bool?)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }

        private protected override void OnEditValueChanged(DependencyPropertyChangedEventArgs e)
        {
            Sync(() => IsChecked = e.NewValue as bool?);
            base.OnEditValueChanged(e);
        }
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
