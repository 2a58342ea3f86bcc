/*
 * Reusable settings control that exposes five dependency properties for a host to bind: a boolean
 * setting with its name and tooltip, a boolean IsPercent switch, and two integer values. Each CLR
 * property only wraps GetValue and SetValue, and bindings and XAML write straight to the
 * registered property. SettingValue, IsPercent, PercentValue and SymbolValue bind two-way by
 * default, so a host binding without a Mode pushes edits made in the control back to its source.
 * No metadata gives a default, so the bools start false, the ints 0 and the strings null.
 */
using System.Windows;
using System.Windows.Controls;

namespace Soltenor.Formal.Views.Settings.Panels
{
    public partial class PercentSymbolsChoicePanel : UserControl
    {
        /// <summary>
        /// WPF bindings bypass this wrapper, so logic added to the getter or setter would not run
        /// on bound updates.
        /// </summary>
        public bool SettingValue
        {
            get { return (bool) GetValue(SettingValueProperty); }
            set { SetValue(SettingValueProperty, value); }
        }

        /// <summary>
        /// BindsTwoWayByDefault is true, so a plain {Binding} on this property writes changes back
        /// to the source without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty SettingValueProperty = DependencyProperty.Register(
            "SettingValue",
            typeof (bool),
            typeof (PercentSymbolsChoicePanel),
            new FrameworkPropertyMetadata
            {
                BindsTwoWayByDefault = true
            }
            );

        public string SettingName
        {
            get { return (string) GetValue(SettingNameProperty); }
            set { SetValue(SettingNameProperty, value); }
        }

        /// <summary>
        /// Plain registration with a default of null, so bindings here use the usual one-way
        /// default.
        /// </summary>
        public static readonly DependencyProperty SettingNameProperty = DependencyProperty.Register(
            "SettingName",
            typeof (string),
            typeof (PercentSymbolsChoicePanel)
            );

        public string SettingTooltip
        {
            get { return (string) GetValue(SettingTooltipProperty); }
            set { SetValue(SettingTooltipProperty, value); }
        }

        /// <summary>
        /// Registered the same way as SettingName.
        /// </summary>
        public static readonly DependencyProperty SettingTooltipProperty = DependencyProperty.Register(
            "SettingTooltip",
            typeof (string),
            typeof (PercentSymbolsChoicePanel)
            );


        public bool IsPercent
        {
            get { return (bool) GetValue(IsPercentProperty); }
            set { SetValue(IsPercentProperty, value); }
        }

        /// <summary>
        /// Two-way by default like SettingValue, and starts false.
        /// </summary>
        public static readonly DependencyProperty IsPercentProperty = DependencyProperty.Register(
            "IsPercent",
            typeof (bool),
            typeof (PercentSymbolsChoicePanel),
            new FrameworkPropertyMetadata
            {
                BindsTwoWayByDefault = true
            }
            );

        public int PercentValue
        {
            get { return (int) GetValue(PercentValueProperty); }
            set { SetValue(PercentValueProperty, value); }
        }

        /// <summary>
        /// Int with a default of 0 that binds two-way by default, and no coercion or validation
        /// callback limits its range.
        /// </summary>
        public static readonly DependencyProperty PercentValueProperty = DependencyProperty.Register(
            "PercentValue",
            typeof (int),
            typeof (PercentSymbolsChoicePanel),
            new FrameworkPropertyMetadata
            {
                BindsTwoWayByDefault = true
            }
            );

        public int SymbolValue
        {
            get { return (int) GetValue(SymbolValueProperty); }
            set { SetValue(SymbolValueProperty, value); }
        }

        /// <summary>
        /// Registered exactly like PercentValue.
        /// </summary>
        public static readonly DependencyProperty SymbolValueProperty = DependencyProperty.Register(
            "SymbolValue",
            typeof (int),
            typeof (PercentSymbolsChoicePanel),
            new FrameworkPropertyMetadata
            {
                BindsTwoWayByDefault = true
            }
            );

        public PercentSymbolsChoicePanel()
        {
            InitializeComponent();
        }
    }
}
