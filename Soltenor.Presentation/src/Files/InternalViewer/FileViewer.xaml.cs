/*
 * Window for the internal file viewer. Its view model is injected, and when that model finishes
 * loading, the grid scrolls to and focuses the loaded unit. Closing the window clears the model.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Threading;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.Native;
using Soltenor.Utilities.Extensions;

namespace Soltenor.Presentation.Files.InternalViewer
{
    [Export]
    public partial class FileViewer : DXWindow
    {
        [Import]
        public InternalFileViewModel ViewModel
        {
            get => (InternalFileViewModel) DataContext;
            set
            {
                DataContext = value;
                value.LoadCompleted += (o, e) => ScrollToSelectedItem(e.Value);
                value.CloseRequested += Close;
            }
        }

        public FileViewer()
        {
            InitializeComponent();
            Closing += (o, e) => ViewModel.Clear();
        }

        private void ScrollToSelectedItem(int index)
        {
            // Converts the list index to a row handle, then to a visible index, which is what
            // scrolling and focus use.
            int hndl = ViewerGrid.GetRowHandleByListIndex(index);
            int viewIndex = ViewerGrid.GetRowVisibleIndexByHandle(hndl);
            ScrollInfo scroll = GetGridScrollInfo();
            // If the scroll info cannot be reached, scrolling is skipped but focus still moves.
            scroll?.SetVerticalOffsetForce(viewIndex);
            ViewerGrid.View.MoveFocusedRow(viewIndex);
        }

        private ScrollInfo GetGridScrollInfo()
        {
            // Walks the view, its scroll presenter and the data presenter, returning null where
            // any link is missing.
            if (ViewerGrid.View == null)
                return null;
            if (!(ViewerGrid.View.ScrollContentPresenter is ScrollContentPresenter presenter))
                return null;
            if (presenter.Content is DataPresenter datapresenter)
                return datapresenter.ScrollInfoCore;
            return null;
        }
    }
}
