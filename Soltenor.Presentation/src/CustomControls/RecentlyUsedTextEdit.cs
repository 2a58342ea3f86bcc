/*
 * A templated wrapper around a DevExpress ComboBoxEdit that keeps a history of entered strings in
 * RecentItems and mirrors the chosen entry into Text. When the user types a new value,
 * ProcessNewValue inserts a provisional item flagged IsNew at index 0. Validation on Enter or on
 * popup close turns that item into a regular entry and copies the selected item's text into Text.
 * Setting Text from outside either selects an item with matching text or adds a provisional one in
 * the same way. Trimming removes the second-to-last item, so the last item, which starts as the
 * empty item seeded in the constructor, stays.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Editors;
using Soltenor.Core.Mvvm;
using CrashFileLogger = Soltenor.Utilities.Logs.CrashFileLogger;

namespace Soltenor.Presentation.CustomControls
{
    //Simple dropdown list which allows to type new value which will be preserved in the list and available to choose in future
    public class RecentlyUsedTextEdit : Control
    {
        #region Dependency properties
        /// <summary>
        /// Two-way by default; OnTextChanged first syncs the selected item and then runs
        /// TextChangedCommand.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text",
            typeof (string), typeof (RecentlyUsedTextEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnTextChanged));

        public static readonly DependencyProperty TextChangedCommandProperty = DependencyProperty.Register(
            "TextChangedCommand", typeof (ICommand),
            typeof (RecentlyUsedTextEdit));

        /// <summary>
        /// Defaults to 0. Trimming still keeps at least two items, so with 0 the list holds the
        /// newest value plus the trailing entry.
        /// </summary>
        public static readonly DependencyProperty MaxRecentCountProperty = DependencyProperty.Register(
            "MaxRecentCount", typeof (int), typeof (RecentlyUsedTextEdit), new PropertyMetadata(0));

        private static readonly DependencyProperty RecentItemsProperty = DependencyProperty.Register(
            "RecentItems", typeof (ObservableCollection<RecentItem>), typeof (RecentlyUsedTextEdit),
            new PropertyMetadata(null));

        /// <summary>
        /// A change runs OnSelectedRecentItemChanged, which discards a provisional first item once
        /// something else is selected.
        /// </summary>
        private static readonly DependencyProperty SelectedRecentItemProperty =
            DependencyProperty.Register(
                "SelectedRecentItem", typeof (RecentItem), typeof (RecentlyUsedTextEdit),
                new PropertyMetadata(null, OnSelectedRecentItemChanged));

        public static readonly DependencyProperty EnterCommandProperty = DependencyProperty.Register("EnterCommand", typeof(ICommand), typeof(RecentlyUsedTextEdit), new PropertyMetadata(null));

        public static readonly DependencyProperty EnterCommandParameterProperty = DependencyProperty.Register("EnterCommandParameter", typeof(object), typeof(RecentlyUsedTextEdit), new PropertyMetadata(null));
        #endregion Dependency properties


        #region Properties
        public ICommand TextChangedCommand
        {
            get => (ICommand)GetValue ( TextChangedCommandProperty );
            set => SetValue ( TextChangedCommandProperty, value );
        }

        public string Text
        {
            get => (string)GetValue ( TextProperty );
            set => SetValue ( TextProperty, value );
        }

        public int MaxRecentCount
        {
            get => (int)GetValue ( MaxRecentCountProperty );
            set => SetValue ( MaxRecentCountProperty, value );
        }

        private ObservableCollection<RecentItem> RecentItems
        {
            get => (ObservableCollection<RecentItem>) GetValue( RecentItemsProperty );
            set => SetValue( RecentItemsProperty, value );
        }
        #endregion Properties


        static RecentlyUsedTextEdit()
        {
            // The control looks up its default style keyed by its own type; that style must supply
            // a template containing PART_ComboBoxEdit.
            DefaultStyleKeyProperty.OverrideMetadata ( typeof ( RecentlyUsedTextEdit ), new FrameworkPropertyMetadata ( typeof ( RecentlyUsedTextEdit ) ) );
        }

        public RecentlyUsedTextEdit ()
        {
            // Seeds one empty item, so the list starts non-empty and an empty Text has an item to
            // match.
            RecentItems = new ObservableCollection<RecentItem>
            {
                new RecentItem(string.Empty)
            };
        }

        public ICommand EnterCommand
        {
            get => (ICommand) GetValue( EnterCommandProperty );
            set => SetValue( EnterCommandProperty, value );
        }

        public object EnterCommandParameter
        {
            get => GetValue( EnterCommandParameterProperty );
            set => SetValue( EnterCommandParameterProperty, value );
        }

        private RecentItem SelectedRecentItem
        {
            get => (RecentItem) GetValue( SelectedRecentItemProperty );
            set => SetValue( SelectedRecentItemProperty, value );
        }

        public override void OnApplyTemplate ()
        {
            base.OnApplyTemplate ();
            // The template part is required. A missing part throws InvalidOperationException, and
            // a part of another type fails the cast.
            var comboBox = (ComboBoxEdit)GetTemplateChild ( "PART_ComboBoxEdit" );
            if ( comboBox == null )
            {
                throw new System.InvalidOperationException ( "RecentlyUsedTextEdit template: PART_ComboBoxEdit of type ComboBoxEdit required" );
            }

            comboBox.ProcessNewValue += OnNewValueProvided;
            comboBox.Validate += OnValidate;
            // The preview handler ignores events that are already handled, but the KeyDown handler
            // is registered with handledEventsToo set to true, so Enter is caught even after the
            // editor has handled it.
            comboBox.AddHandler(PreviewKeyDownEvent, new KeyEventHandler(OnComboBoxPreviewKeyDown), false);
            comboBox.AddHandler(KeyDownEvent, new KeyEventHandler(OnComboBoxKeyDown), true);
        }

        private static void OnComboBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+Z and Ctrl+Y are swallowed so the editor's own undo and redo do not run;
            // combinations with other modifiers, such as Ctrl+Shift+Z, pass through.
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Control &&
                (e.Key == Key.Z || e.Key == Key.Y))
            {
                 e.Handled = true;
            }
        }

        private void OnComboBoxKeyDown(object sender, KeyEventArgs e)
        {
            // Reacts only to plain Enter. EnterCommand runs with its parameter when CanExecute
            // allows it, and the key is marked handled even when no command is set.
            if (e.Key == Key.Return && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                var command = EnterCommand;
                if (command != null && command.CanExecute(EnterCommandParameter))
                {
                    command.Execute(EnterCommandParameter);
                }

                e.Handled = true;
            }
        }

        private void OnValidate(object sender, ValidationEventArgs e)
        {
            // A null value leaves Text unchanged.
            if ( e.Value == null )
            {
                return;
            }

            //keep new item as a regular one if value is the same as its text
            if (e.UpdateSource == DevExpress.Xpf.Editors.Validation.Native.UpdateEditorSource.ClosingPopup
                || e.UpdateSource == DevExpress.Xpf.Editors.Validation.Native.UpdateEditorSource.EnterKeyDown)
            {
                // When the confirmed item has the same text as the provisional first item, that
                // item stays in the history as a regular entry, so a later change of selection
                // will not remove it.
                if ( e.Value is RecentItem validatedItem && RecentItems[0].Text == validatedItem.Text )
                {
                    RecentItems[0].IsNew = false;
                }
            }

            // Any value that is not a RecentItem clears Text.
            var value = e.Value as RecentItem;
            if (value != null)
            {
                Text = value.Text;
            }
            else
            {
                Text = string.Empty;
            }
        }

        private void OnNewValueProvided ( DependencyObject sender, ProcessNewValueEventArgs e )
        {
            // The typed text goes into the history first, and then the editor reloads its items so
            // the new entry is shown.
            ProcessIncomeValue(e.DisplayText);
            var editor = sender as ComboBoxEdit;
            if ( editor != null )
            {
                editor.RefreshData();
            }
        }

        private void ProcessIncomeValue(string newValue)
        {
            // While a provisional item exists, further typing rewrites that item's text instead of
            // adding new items; for example typing "ab" after "a" updates the same entry.
            if (RecentItems.Count > 0 && RecentItems[0].IsNew)
            {
                RecentItems[0].Text = newValue;
                return;
            }
            RecentItems.Insert(0, new RecentItem(newValue) { IsNew = true });
            // Selecting the new item here means OnSelectedRecentItemChangedImpl sees it as the
            // selection and keeps it.
            SelectedRecentItem = RecentItems.First();

            // Example: with MaxRecentCount 3 and items [new, a, b, c, empty], the count of 5
            // exceeds 4, so one pass removes index 3 (c) and leaves four items.
            while (RecentItems.Count > MaxRecentCount + 1 && RecentItems.Count > 2)
            {
                RecentItems.RemoveAt(RecentItems.Count - 2);
            }
        }

        private static void OnSelectedRecentItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RecentlyUsedTextEdit)d).OnSelectedRecentItemChangedImpl(e);
        }

        private void OnSelectedRecentItemChangedImpl(DependencyPropertyChangedEventArgs e)
        {
            // When the selection moves away from a provisional first item, that item is removed,
            // so typed text the user abandoned does not stay in the history.
            var newItem = RecentItems.FirstOrDefault();
            if (newItem != null && newItem.IsNew && e.NewValue != newItem)
            {
                RecentItems.Remove(newItem);
            }
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var thisObject = ((RecentlyUsedTextEdit) d);
            thisObject.OnTextChangedImpl(e);
            // Runs after the selection has been synced, with a null parameter and without checking
            // CanExecute.
            if (thisObject.TextChangedCommand != null)
            {
                thisObject.TextChangedCommand.Execute ( null );
            }
        }

        private void OnTextChangedImpl(DependencyPropertyChangedEventArgs e)
        {
            // Null text is treated as empty, which matches the seeded empty item.
            var newText = (string) e.NewValue ?? string.Empty;
            // If the selected item already carries this text, nothing changes; this covers
            // OnValidate writing Text from the selected item.
            if (SelectedRecentItem == null || SelectedRecentItem.Text != newText)
            {
                var newSelectedItem = RecentItems.FirstOrDefault(i => i.Text == newText);
                if ( newSelectedItem != null )
                {
                    SelectedRecentItem = newSelectedItem;
                }
                else
                {
                    // Text with no matching item is added as a provisional item, or overwrites the
                    // existing provisional one, and is then selected.
                    ProcessIncomeValue ( newText );
                    SelectedRecentItem = RecentItems.FirstOrDefault ();
                }
            }

        }
    }

    /// <summary>
    /// A history entry that raises change notifications. IsNew marks the provisional entry that has
    /// been typed but not yet confirmed.
    /// </summary>
    public sealed class RecentItem : ViewModelBase
    {
        private string _text;
        private bool _isNew;

        public bool IsNew
        {
            get => _isNew;
            set => SetProperty( ref _isNew, value );
        }

        public string Text
        {
            get => _text;
            set => SetProperty( ref _text, value );
        }

        public RecentItem ( string text )
        {
            Text = text;
        }
    }
}
