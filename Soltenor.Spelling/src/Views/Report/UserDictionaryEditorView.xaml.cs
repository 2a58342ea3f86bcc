using System.Windows;
using Soltenor.Spelling.ViewModels.Report;

namespace Soltenor.Spelling.Views.Report
{
    /// <summary>
    /// The window editing a user dictionary; its view model is set by the spelling window service.
    /// </summary>
    public partial class UserDictionaryEditorView : Window
    {
        public UserDictionaryEditorView()
        {
            InitializeComponent();
        }

        public UserDictionaryEditorViewModel ViewModel
        {
            get => DataContext as UserDictionaryEditorViewModel;
            set => DataContext = value;
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
