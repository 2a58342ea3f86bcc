/*
 * A WPF toolbar control that exposes import, export, new and sort actions two ways: as bindable
 * commands with enabled and visibility flags, and as plain click events. Its dependency properties
 * only store values for the XAML to bind against. The constructor wires the import, export and
 * sort items to their events after InitializeComponent has created them. No event or handler here
 * calls the commands; any link between items and commands lives in the markup.
 */
using System;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Editors;
using Soltenor.Utilities.Extensions;

namespace Soltenor.Presentation.CustomControls
{
	public partial class ExchangeManager
	{
        /// <summary>
        /// Holds the import command, which stays null until a binding or caller sets it; the three
        /// command properties below follow the same pattern.
        /// </summary>
        public static readonly DependencyProperty ImportCommandProperty =
            DependencyProperty.Register("ImportCommand", typeof(ICommand), typeof(ExchangeManager));

        public static readonly DependencyProperty ExportCommandProperty =
            DependencyProperty.Register("ExportCommand", typeof(ICommand), typeof(ExchangeManager));

        public static readonly DependencyProperty NewCommandProperty =
            DependencyProperty.Register("NewCommand", typeof(ICommand), typeof(ExchangeManager));

        public static readonly DependencyProperty SortCommandProperty =
            DependencyProperty.Register("SortCommand", typeof(ICommand), typeof(ExchangeManager));

        /// <summary>
        /// ExportEnabled, ImportEnabled, SortEnabled and ExportVisible all default to true through
        /// their metadata.
        /// </summary>
        public static readonly DependencyProperty ExportEnabledProperty =
            DependencyProperty.Register("ExportEnabled", typeof(bool), typeof(ExchangeManager), new PropertyMetadata(true));

        public static readonly DependencyProperty ImportEnabledProperty =
            DependencyProperty.Register("ImportEnabled", typeof(bool), typeof(ExchangeManager), new PropertyMetadata(true));

        public static readonly DependencyProperty SortEnabledProperty =
            DependencyProperty.Register("SortEnabled", typeof(bool), typeof(ExchangeManager), new PropertyMetadata(true));

        public static readonly DependencyProperty ExportVisibleProperty =
            DependencyProperty.Register("ExportVisible", typeof(bool), typeof(ExchangeManager), new PropertyMetadata(true));

        /// <summary>
        /// NewVisible and SortVisible are registered without metadata, so they start at false, the
        /// default for bool, and stay hidden unless set.
        /// </summary>
        public static readonly DependencyProperty NewVisibleProperty =
            DependencyProperty.Register("NewVisible", typeof(bool), typeof(ExchangeManager));

        public static readonly DependencyProperty SortVisibleProperty =
            DependencyProperty.Register("SortVisible", typeof(bool), typeof(ExchangeManager));

        public ICommand ImportCommand
        {
            get { return (ICommand)GetValue(ImportCommandProperty); }
            set
            {
                SetValue(ImportCommandProperty, value);
            }
        }

        public ICommand ExportCommand
        {
            get { return (ICommand)GetValue(ExportCommandProperty); }
            set
            {
                SetValue(ExportCommandProperty, value);                
            }
        }

        public ICommand NewCommand
        {
            get { return (ICommand)GetValue(NewCommandProperty); }
            set
            {
                SetValue(NewCommandProperty, value);
            }
        }

        public ICommand SortCommand
        {
            get { return (ICommand)GetValue(SortCommandProperty); }
            set
            {
                SetValue(SortCommandProperty, value);
            }
        }

        public bool ExportEnabled
        {
            get { return (bool) GetValue(ExportEnabledProperty); }
            set
            {
                SetValue(ExportEnabledProperty, value);
            }
        }

        public bool ImportEnabled
        {
            get { return (bool) GetValue(ImportEnabledProperty); }
            set
            {
                SetValue(ImportEnabledProperty, value);
            }
        }

        public bool SortEnabled
        {
            get { return (bool)GetValue(SortEnabledProperty); }
            set
            {
                SetValue(SortEnabledProperty, value);
            }
        }

        public bool ExportVisible
        {
            get { return (bool) GetValue(ExportVisibleProperty); }
            set
            {
                SetValue(ExportVisibleProperty, value);
            }
        }

        public bool NewVisible
        {
            get { return (bool)GetValue(NewVisibleProperty); }
            set
            {
                SetValue(NewVisibleProperty, value);
            }
        }

        public bool SortVisible
        {
            get { return (bool)GetValue(SortVisibleProperty); }
            set
            {
                SetValue(SortVisibleProperty, value);
            }
        }

        /// <summary>
        /// Each event starts with an empty handler, so the field is never null and raising it works
        /// with no subscribers.
        /// </summary>
        public event EventHandler ImportClick = (s, e) => { };
        public event EventHandler ExportClick = (s, e) => { };
        public event EventHandler SortClick = (s, e) => { };

        public ExchangeManager()
		{
			// Must run first: the item fields used below are assigned by InitializeComponent and
			// are null before it.
			InitializeComponent();

            // The click is forwarded without the original sender or item arguments, so subscribers
            // cannot tell which source raised it.
            ItemImport.ItemClick += (sender, args) => ImportClick.Raise();
            ItemExport.ItemClick += (sender, args) => ExportClick.Raise();
            ItemSort.ItemClick += (sender, args) => SortClick.Raise();
        }
	}
}
