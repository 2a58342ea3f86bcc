/*
 * Search-option toggles for a text editor control: case sensitivity, whole words, regular
 * expressions, power search and tag inclusion. Each bool property binds two-way by default, so
 * changes flow back to the view model without setting Mode in XAML. Turning on RegularExpression
 * or PowerSearch switches on the matching validation rule on the control's Text binding and runs
 * validation again at once. For this to work, the rules must already be declared on that binding.
 */
using System.Linq;
using Soltenor.Presentation.UI.ValidationRules;

namespace Soltenor.Presentation.CustomControls
{
    public partial class SearchOptions
    {
        public static readonly System.Windows.DependencyProperty CaseSensitiveProperty
            = System.Windows.DependencyProperty.Register("CaseSensitive", typeof(bool), typeof(SearchOptions),
                new System.Windows.FrameworkPropertyMetadata { BindsTwoWayByDefault = true });

        public static readonly System.Windows.DependencyProperty WholeWordsProperty
            = System.Windows.DependencyProperty.Register("WholeWords", typeof(bool), typeof(SearchOptions),
                new System.Windows.FrameworkPropertyMetadata { BindsTwoWayByDefault = true });

        public static readonly System.Windows.DependencyProperty RegularExpressionProperty
            = System.Windows.DependencyProperty.Register("RegularExpression", typeof(bool), typeof(SearchOptions),
                new System.Windows.FrameworkPropertyMetadata(RegularExpressionValueChanged) { BindsTwoWayByDefault = true });

        public static readonly System.Windows.DependencyProperty PowerSearchProperty
            = System.Windows.DependencyProperty.Register("PowerSearch", typeof(bool), typeof(SearchOptions),
                new System.Windows.FrameworkPropertyMetadata(PowerSearchValueChanged) { BindsTwoWayByDefault = true });

        public static readonly System.Windows.DependencyProperty IncludeTagsProperty
            = System.Windows.DependencyProperty.Register("IncludeTags", typeof(bool), typeof(SearchOptions),
                new System.Windows.FrameworkPropertyMetadata { BindsTwoWayByDefault = true });

        public bool CaseSensitive
        {
            get { return (bool)GetValue(CaseSensitiveProperty); }
            set { SetValue(CaseSensitiveProperty, value); }
        }

        public bool WholeWords
        {
            get { return (bool)GetValue(WholeWordsProperty); }
            set { SetValue(WholeWordsProperty, value); }
        }

        public bool RegularExpression
        {
            get { return (bool)GetValue(RegularExpressionProperty); }
            set { SetValue(RegularExpressionProperty, value); }
        }

        /// <summary>
        /// Turns the regex validation rule on or off in step with the new property value.
        /// </summary>
        private static void RegularExpressionValueChanged(System.Windows.DependencyObject obj,
            System.Windows.DependencyPropertyChangedEventArgs args)
        {
            var searchOptions = (SearchOptions)obj;
            var value = (bool)args.NewValue;
            searchOptions.ActivateValidationRule<ValidRegexValidationRule>(value);
        }

        public bool PowerSearch
        {
            get { return (bool)GetValue(PowerSearchProperty); }
            set { SetValue(PowerSearchProperty, value); }
        }

        /// <summary>
        /// Same pattern as the regex handler, but for the power-search syntax rule.
        /// </summary>
        private static void PowerSearchValueChanged(System.Windows.DependencyObject obj,
            System.Windows.DependencyPropertyChangedEventArgs args)
        {
            var searchOptions = (SearchOptions)obj;
            var value = (bool)args.NewValue;
            searchOptions.ActivateValidationRule<PowerSyntaxValidationRule>(value);
        }

        public bool IncludeTags
        {
            get { return (bool)GetValue(IncludeTagsProperty); }
            set { SetValue(IncludeTagsProperty, value); }
        }

        public SearchOptions()
        {
            InitializeComponent();
        }

        /// <summary>
        /// If the Text binding or a rule of type T is missing, this returns quietly, so a toggle
        /// set before the binding exists has no effect. SingleOrDefault throws if the binding has
        /// more than one rule of the same type.
        /// </summary>
        private void ActivateValidationRule<T>(bool value) where T : ToggleValidationRule
        {
            var binding = System.Windows.Data.BindingOperations
                .GetBinding(this, TextProperty);
            if (binding == null)
                return;
            var regexRule = binding.ValidationRules.OfType<T>().SingleOrDefault();
            if (regexRule == null)
                return;
            regexRule.IsActive = value;
            // Pushing the current text to the source runs the binding's validation rules again, so
            // the newly activated or deactivated rule takes effect without waiting for the user to
            // edit the text.
            var be = GetBindingExpression(TextProperty);
            if (be != null)
                be.UpdateSource();
        }
    }
}
