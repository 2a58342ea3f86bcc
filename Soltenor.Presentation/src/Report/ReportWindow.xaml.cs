/*
 * Shows an imported report view model in a window owned by the main window. A visible window is
 * never destroyed on close: the view model may veto, otherwise the window hides and the view model
 * is notified.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using Soltenor.Presentation.Report.ViewModels;

namespace Soltenor.Presentation.Report
{
    [Export]
    public partial class ReportWindow
    {
        #region Public Properties

        [Import]
        public ReportViewModel Report
        {
            get => (ReportViewModel) DataContext;
            set => DataContext = value;
        }

        #endregion

        public ReportWindow()
        {
            InitializeComponent();

            var main = Application.Current.MainWindow;

            if (main != null)
            {
                // WPF refuses an owner that has never been shown, so the main window is shown
                // first.
                if (!main.IsLoaded)
                {
                    // The main window is not loaded yet
                    main.Show();
                }

                Owner = main;
            }
        }

        #region Public Methods

        public void PrepareForShow()
        {
            Report?.PrepareForShow();
        }

        #endregion

        #region Event Handlers

        private void WindowClosing(object sender, CancelEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }

            // Moves focus off the focused control before the view model is consulted.
            FocusManager.SetFocusedElement(this, this);

            // True vetoes closing; without a view model closing continues.
            if (Report?.OnClosing() ?? false)
            {
                // Cancels closing operation.
                e.Cancel = true;
                return;
            }

            // Still cancelled, so the instance survives hidden and can be shown again.
            e.Cancel = true;
            this.Hide();
            Report?.OnClosed();
        }

        private void OnStateChanged(object sender, EventArgs e)
        {
            // Minimizing this window minimizes its owner too.
            if (Owner != null && WindowState == WindowState.Minimized)
            {
                Owner.WindowState = WindowState;
            }
        }

        #endregion
    }
}
