/*
 * Modal dialog over a SelectLanguagesViewModel held as its DataContext. ViewModel must be assigned
 * before either pair method is called, as both go through it, and Show reports whether the user
 * confirmed with OK.
 */
using System.Windows;
using Soltenor.Presentation.Languages.ViewModels;
using Soltenor.Utilities.Languages;

namespace Soltenor.Presentation.Languages.Views
{
    /// <summary>
    /// Asks for the source and target languages of the selected files.
    /// </summary>
    public partial class SelectLanguagesView : ISelectLanguageView
    {
        public SelectLanguagesView()
        {
            InitializeComponent();
        }

        public SelectLanguagesViewModel ViewModel
        {
            get => (SelectLanguagesViewModel)DataContext;
            set => DataContext = value;
        }

        public LanguagePair GetSelectedLanguagePair() => ViewModel.GetLanguagePair();

        public void SetSelectedLanguagePair(LanguagePair languagePair) => ViewModel.SetLanguagePair(languagePair);

        public new bool Show()
        {
            // The main window becomes the owner only once it has loaded; otherwise the dialog
            // opens without an owner.
            Owner = Application.Current.MainWindow is { IsLoaded: true } owner ? owner : null;
            return ShowDialog() == true;
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog and makes ShowDialog return true.
            DialogResult = true;
        }
    }
}
