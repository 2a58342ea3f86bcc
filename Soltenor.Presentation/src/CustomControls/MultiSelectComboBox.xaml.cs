/*
 * A checkbox drop-down for choosing languages, with an extra "All Languages" node at the top.
 * ItemsSource maps display titles to objects; setting it rebuilds the Node list that the inner
 * combo shows. Clicking a box updates the nodes, then rebuilds SelectedItems from them, then
 * rewrites Text. Setting SelectedItems from outside marks the matching nodes and rewrites Text.
 * Nodes are matched to dictionary keys by Title, so the keys of both dictionaries must be display
 * titles.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Languages;
using CommonServiceLocator;
using Soltenor.Core.Mvvm;

namespace Soltenor.Presentation.CustomControls
{
    public partial class MultiSelectComboBox
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource",
                                        typeof(Dictionary<string, object>),
                                        typeof(MultiSelectComboBox),
                                        new FrameworkPropertyMetadata(new Dictionary<string, object>(),
                                                                      OnItemsSourceChanged));

        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register("SelectedItems",
                                        typeof(Dictionary<string, object>),
                                        typeof(MultiSelectComboBox),
                                        new FrameworkPropertyMetadata(new Dictionary<string, object>(),
                                                                      OnSelectedItemsChanged));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text",
                                        typeof(string),
                                        typeof(MultiSelectComboBox),
                                        new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty DefaultTextProperty =
            DependencyProperty.Register("DefaultText",
                                        typeof(string),
                                        typeof(MultiSelectComboBox),
                                        new UIPropertyMetadata("Select languages to check"));

        /// <summary>
        /// Holds the "All" node first, when there are items, followed by one node per ItemsSource
        /// key in dictionary order.
        /// </summary>
        private readonly ObservableCollection<Node> _nodeList;
        private const string AllText = "All Languages";
        private const string Default = "Select languages to check";
        private readonly ILanguageService _languageService = ServiceLocator.Current.GetInstance<ILanguageService>();

        /// <summary>
        /// InitializeComponent has to run before ItemsSource is set, and so does the creation of
        /// _nodeList. Setting ItemsSource calls DisplayInControl, which uses both the inner combo
        /// and the list.
        /// </summary>
        public MultiSelectComboBox()
        {
            InitializeComponent();
            _nodeList = new ObservableCollection<Node>();
            // Languages are made unique by LocalizedName because ToDictionary throws on duplicate
            // keys. The root language is left out.
            var languages = _languageService
                           .GetAll(true)
                           .Where(l => !l.Equals(Soltenor.Utilities.Languages.Language.Root))
                           .DistinctBy(l => l.LocalizedName)
                           .OrderBy(l => l.LocalizedName)
                           .ToList();
            ItemsSource = languages.ToDictionary(l => l.LocalizedName, l => (object)l);
        }

        public Dictionary<string, object> ItemsSource
        {
            get => (Dictionary<string, object>)GetValue(ItemsSourceProperty);

            // A null assignment is stored as an empty dictionary, so DisplayInControl and
            // SetSelectedItems can read Count without a null check.
            set => SetValue(ItemsSourceProperty, value == null ? new Dictionary<string, object>() : value);
        }

        public Dictionary<string, object> SelectedItems
        {
            get => (Dictionary<string, object>)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string DefaultText
        {
            get => (string)GetValue(DefaultTextProperty);
            set => SetValue(DefaultTextProperty, value);
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MultiSelectComboBox)d).DisplayInControl();
        }

        private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cntrl = (MultiSelectComboBox)d;
            cntrl.SelectNodes();
            cntrl.SetText();
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            var chkAll = (System.Windows.Controls.CheckBox)sender;
            // The "All" box is recognised by its content text, compared without regard to case.
            if (chkAll.Content.ToString().Equals(AllText, StringComparison.InvariantCultureIgnoreCase))
            {
                if (chkAll.IsChecked != null && chkAll.IsChecked.Value)
                {
                    foreach (var node in _nodeList)
                    {
                        node.IsSelected = true;
                    }
                }
                else
                {
                    foreach (var node in _nodeList)
                    {
                        node.IsSelected = false;
                    }
                }
            }
            else
            {
                // This handles an individual box. "All" becomes checked only when every other node
                // is selected. For example, with three languages there are four nodes, so it takes
                // three selected nodes to make count equal to 4 - 1.
                var count = _nodeList.Count(s => s.IsSelected && s.Title != AllText);
                var all = _nodeList.First(i => i.Title == AllText);
                all.IsSelected = count == _nodeList.Count - 1;
            }

            SetSelectedItems();
            SetText();
        }

        private void SelectNodes()
        {
            // Only sets nodes to selected. Nodes missing from SelectedItems keep whatever state
            // they already had.
            foreach (var keyValue in SelectedItems)
            {
                var node = _nodeList.FirstOrDefault(i => i.Title == keyValue.Key);
                if (node != null)
                {
                    node.IsSelected = true;
                }
            }
        }

        private void SetSelectedItems()
        {
            // When SelectedItems still holds the registered default, it is replaced with a new
            // dictionary before Clear. Otherwise the one default instance stored in the metadata
            // would be modified.
            if (SelectedItems == null
                || DependencyPropertyHelper.GetValueSource(this, SelectedItemsProperty).BaseValueSource == BaseValueSource.Default)
            {
                SelectedItems = new Dictionary<string, object>();
            }

            // The bound dictionary is refilled in place, so no property change fires. UpdateSource
            // below pushes it instead when SelectedItems is bound.
            SelectedItems.Clear();
            foreach (var node in _nodeList)
            {
                // A selected node's value is looked up in ItemsSource by its title. The "All" node
                // is never added.
                if (node.IsSelected && node.Title != AllText && ItemsSource.Count > 0)
                {
                    SelectedItems.Add(node.Title, ItemsSource[node.Title]);
                }
            }

            GetBindingExpression(SelectedItemsProperty)?.UpdateSource();
        }

        private void DisplayInControl()
        {
            _nodeList.Clear();
            // The "All" node is added only when there is at least one item, so an empty source
            // gives an empty list.
            if (ItemsSource.Count > 0)
            {
                _nodeList.Add(new Node(AllText));
            }

            foreach (var item in ItemsSource)
            {
                var node = new Node(item.Key);
                _nodeList.Add(node);
            }

            MultiSelectCombo.ItemsSource = _nodeList;
        }

        private void SetText()
        {
            // If every language node is selected, Text becomes AllText and the "All" node is
            // checked to match.
            if (SelectedItems != null)
            {
                var all = _nodeList.First(n => n.Title == AllText);
                if (_nodeList.Except(new[] { all })
                             .All(n => n.IsSelected))
                {
                    all.IsSelected = true;
                    Text = AllText;
                }
                else
                {
                    // Otherwise the titles are joined with commas, and the trailing comma is
                    // trimmed. For example, English and French selected gives "English,French". If
                    // "All" is met while it is selected, the text is reset to AllText and the loop
                    // stops.
                    var displayText = new StringBuilder();
                    foreach (var node in _nodeList)
                    {
                        if (node.IsSelected && node.Title == AllText)
                        {
                            displayText = new StringBuilder();
                            displayText.Append(AllText);
                            break;
                        }

                        if (node.IsSelected && node.Title != AllText)
                        {
                            displayText.Append(node.Title);
                            displayText.Append(',');
                        }
                    }
                    Text = displayText.ToString().TrimEnd(',');
                }
            }

            // Text is never left empty. With nothing selected, or with SelectedItems null, it
            // falls back to DefaultText.
            if (string.IsNullOrEmpty(Text))
            {
                Text = DefaultText;
            }
        }
    }

    /// <summary>
    /// One row of the drop-down. Title is shown and used as the dictionary key, and IsSelected is
    /// bound to the checkbox. Both raise change notifications through SetProperty.
    /// </summary>
    public class Node : ViewModelBase
    {
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public Node(string title)
        {
            Title = title;
        }

        private string _title;
        private bool _isSelected;
    }
}
