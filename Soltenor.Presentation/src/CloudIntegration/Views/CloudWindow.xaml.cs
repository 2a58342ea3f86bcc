/*
 * Cloud integration window, exported for MEF, whose imported view model becomes its DataContext;
 * the setter subscribes to the view model's property changes and close requests. When the view
 * model's IsState turns false, the window leaves content sizing for a resizable 600 by 600 layout
 * centred on its owner. Closing is forwarded with its CancelEventArgs to the view model. CloudType
 * writes through to ViewModel, so it must be set only after ViewModel has been assigned.
 */
using Soltenor.Presentation.CloudIntegration.ViewModels;
using Soltenor.CloudIntegration;
using System.ComponentModel;
using System.ComponentModel.Composition;
using DevExpress.Xpf.Core;

namespace Soltenor.Presentation.CloudIntegration.Views
{
    [Export]
    public partial class CloudWindow
    {
        [Import]
        public CloudWindowViewModel ViewModel
        {
            get => (CloudWindowViewModel)DataContext;

            set
            {
                DataContext = value;

                if (value != null)
                {
                    value.PropertyChanged += ViewModel_PropertyChanged;
                    value.CloseRequested += (s, args) => Close();
                }
            }
        }

        public CloudType CloudType
        {
            set => ViewModel.CloudType = value;
        }

        public CloudWindow()
        {
            InitializeComponent();
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CloudWindowViewModel.IsState) && !ViewModel.IsState)
            {
                // Transitioning to projects view - expand window
                ExpandWindowForProjectsView();
            }
        }

        private void ExpandWindowForProjectsView()
        {
            // Set larger dimensions for projects view
            SizeToContent = System.Windows.SizeToContent.Manual;
            Width = 600;
            Height = 600;
            MinWidth = 500;
            MinHeight = 450;
            ResizeMode = System.Windows.ResizeMode.CanResize;

            // Keep the window centered over its owner
            if (Owner != null)
            {
                // Example: an owner at Left 100 with Width 1000 gives Left = 100 + (1000 - 600) /
                // 2 = 300.
                Left = Owner.Left + (Owner.Width - Width) / 2;
                Top = Owner.Top + (Owner.Height - Height) / 2;
            }
        }

        private void CloudWindow_OnClosing(object sender, CancelEventArgs e)
        {
            // The view model receives the CancelEventArgs, so it can set Cancel and keep the
            // window open.
            ViewModel.OnWindowClosing(sender, e);
        }
    }
}
