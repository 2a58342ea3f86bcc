/*
 * Code-behind for a list editor whose entries live in the Text dependency property as a list of
 * strings; the user can import lines from a file, export the non-blank entries, drop text onto it,
 * and sort. The constructor resolves the dialog, file-access and logging services from the service
 * locator, so the locator must be configured before the control is created. Every edit replaces
 * Text with a new list rather than changing the existing one, so TextChanged runs and refreshes
 * whether export and sort are enabled. File reads and writes run on the thread pool while the
 * progress ring is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CommonServiceLocator;
using Soltenor.Presentation.UI.Services.Interfaces;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Logs;
using Soltenor.Utilities.System;
using CrashFileLogger = Soltenor.Utilities.Logs.CrashFileLogger;

namespace Soltenor.Presentation.CustomControls
{
    public partial class MultiOperationList
    {
        #region Dependency properties
        /// <summary>
        /// Binds two-way by default, so assigning a new list pushes it back to the bound source;
        /// TextChanged runs only when a different list instance is assigned, not when items inside
        /// the same list change.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register ( "Text", typeof ( List<string> ), typeof ( MultiOperationList ), new FrameworkPropertyMetadata(TextChanged){BindsTwoWayByDefault = true} );

        public List<string> Text
        {
            get => (List<string>)GetValue ( TextProperty );
            set => SetValue ( TextProperty, value );
        }

        private static void TextChanged ( DependencyObject o, DependencyPropertyChangedEventArgs e )
        {
            // A null list leaves the export and sort flags as they were.
            if ( e.NewValue == null )
            {
                return;
            }

            var instance = (MultiOperationList) o;
            var items = (List<string>) e.NewValue;
            // Export and sort are enabled only when at least one entry has non-whitespace text;
            // for example [" ", ""] disables both and ["a"] enables both.
            instance.ExchangeManager.ExportEnabled = instance.ExchangeManager.SortEnabled = items.Any ( x => !string.IsNullOrWhiteSpace ( x ) );
        }

        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register("Caption", typeof(string), typeof(MultiOperationList));

        public string Caption
        {
            get => (string)GetValue(CaptionProperty);
            set => SetValue ( CaptionProperty, value );
        }
        #endregion Dependency properties


        #region Commands
        /// <summary>
        /// Starts with a no-op handler, so the delegate is never null even when nothing has
        /// subscribed.
        /// </summary>
        public event EventHandler DropText = ( a, b ) => {};
        #endregion Commands

        private readonly IDialogService _dialogService;
        private readonly ISystemUtils _systemUtils;
        private readonly ILogger _logger;

        public MultiOperationList()
        {
            InitializeComponent();
            _dialogService = ServiceLocator.Current.GetInstance<IDialogService>();
            _systemUtils = ServiceLocator.Current.GetInstance<ISystemUtils> ();
            _logger = ServiceLocator.Current.GetInstance<ILogger>();
        }

        /// <summary>
        /// After the user confirms the dialog, this reads the file off the UI thread and merges its
        /// lines into the list. Read errors go to the logger, and errors from showing the dialog go
        /// to the crash file logger. The method is async void, so every exception has to be caught
        /// here rather than by a caller.
        /// </summary>
        private async void ImportList ( object sender, EventArgs e )
        {
            var dialog = _dialogService.GetImportTextDialog();
            try
            {
                if ( dialog.ShowDialog() )
                {
                    ProgressRing.DeferedVisibility = true;
                    try
                    {
                        var text = await ImportAsync(dialog.FileName);
                        // Union keeps the first occurrence of each string, so existing non-blank
                        // entries stay in their order and new lines follow; for example
                        // ["a","","b"] plus file lines ["b","c"] gives ["a","b","c"].
                        Text = Text.Where(s => !string.IsNullOrWhiteSpace(s)).Union(text).Distinct().ToList();
                    }
                    catch (Exception exception)
                    {
                        _logger.Error(exception);
                    }
                    finally
                    {
                        // Hidden in finally so the ring disappears whether the import succeeds or
                        // fails.
                        ProgressRing.DeferedVisibility = false;
                    }
                }
            }
            catch(Exception exception)
            {
                CrashFileLogger.Log(exception, "MultiOperationList.ImportList.ShowDialog");
            }
        }

        private async void ExportList ( object sender, EventArgs e )
        {
            var dialog = _dialogService.GetExportTextDialog(Caption);
            try
            {
                if ( dialog.ShowDialog() )
                {
                    ProgressRing.DeferedVisibility = true;
                    try
                    {
                        // Copies only the non-blank entries into a separate list before the
                        // background write, so the write never reads Text itself.
                        var text = new List<string>(Text.Where(x => !string.IsNullOrWhiteSpace(x)));
                        await ExportAsync ( dialog.FileName, text );
                    }
                    catch ( Exception exception )
                    {
                        _logger.Error ( exception );
                    }
                    finally
                    {
                        ProgressRing.DeferedVisibility = false;
                    }
                }
            }
            catch(Exception exception)
            {
                CrashFileLogger.Log(exception, "MultiOperationList.ExportList.ShowDialog");
            }
        }

        /// <summary>
        /// Reads every line on the thread pool, drops whitespace-only lines and trims the rest; for
        /// example "  x " becomes "x".
        /// </summary>
        private async Task<List<string>> ImportAsync ( string filePath )
        {
            return await Task.Run ( () => _systemUtils.File.ReadAllLines( filePath )
                .Where ( x => !string.IsNullOrWhiteSpace ( x ) ).Select ( x => x.Trim () ).ToList () );
        }

        private async Task ExportAsync ( string filePath, IEnumerable<string> text )
        {
            // Each entry is written as one line through the injected file abstraction, on the
            // thread pool.
            await Task.Run ( () => _systemUtils.File.WriteAllLines ( filePath, text ) );
        }

        private void OnPreviewDragOver ( object sender, DragEventArgs e )
        {
            // Marking the tunnelling drag-over as handled keeps inner elements from handling it
            // with their own logic.
            e.Handled = true;
        }

        private void OnPreviewDrop ( object sender, DragEventArgs e )
        {
            // Data that is not text becomes an empty string, which splits into one empty entry.
            var incomeString = e.Data.GetData(DataFormats.Text) as string ?? string.Empty;
            // Dropped text is split on the platform newline and empty pieces are kept; unlike
            // import, nothing is trimmed and blank entries survive. For example "a" + newline +
            // "b" dropped onto ["a"] gives ["a","b"].
            Text = Text.Union(incomeString.Split(new[] { Environment.NewLine }, StringSplitOptions.None)).Distinct().ToList();
            e.Handled = true;
            // Subscribers are notified only after Text has been replaced.
            DropText.Raise();
        }

        private void SortClick ( object sender, EventArgs e )
        {
            // Sorts with the default string comparer into a new list, which runs TextChanged
            // again.
            Text = Text.OrderBy ( x => x ).ToList ();
        }
    }
}
