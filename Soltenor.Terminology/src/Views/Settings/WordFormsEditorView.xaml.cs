using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Input;
using Soltenor.Presentation.CustomControls;
using Soltenor.Resources;
using Soltenor.Terminology.Domain.Enums;
using Soltenor.Terminology.ViewModels.Settings;
using Application = System.Windows.Application;
using Cursors = System.Windows.Input.Cursors;
using DataFormats = System.Windows.DataFormats;
using DragDropEffects = System.Windows.DragDropEffects;
using DragEventArgs = System.Windows.DragEventArgs;
using DragEventHandler = System.Windows.DragEventHandler;
using System.ComponentModel.Composition;
using Binding = System.Windows.Data.Binding;
using FontWeights = System.Windows.FontWeights;

namespace Soltenor.Terminology.Views.Settings
{
    /// <summary>
    /// Interaction logic for WordFormsEditorView.xaml
    /// </summary>
    [Export]
    public partial class WordFormsEditorView
    {
        [Import]
        public WordFormsEditorViewModel ViewModel
        {
            // Throws if the DataContext holds another type.
            get => (WordFormsEditorViewModel) DataContext;
            set
            {
                DataContext = value;
                // Subscribes on every assignment; a previously assigned view model keeps its
                // handler.
                value.CloseRequested += Close;
            }
        }
        public WordFormsEditorView()
        {
            InitializeComponent();
            // The view model loads the word forms each time it is told the editor became visible.
            IsVisibleChanged += (s, e) => ViewModel.IsVisible = (bool)e.NewValue;
        }

        private void View_OnShownEditor(object sender, EditorEventArgs e)
        {
            // The command adds a word form only when the editor opens in the new-item row.
            ViewModel.AddWordFormCommand.Execute(e);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Taking focus moves it off the grid, so the active cell editor loses focus before the
            // window closes.
            Focus();
            base.OnClosing(e);
        }
    }
}
