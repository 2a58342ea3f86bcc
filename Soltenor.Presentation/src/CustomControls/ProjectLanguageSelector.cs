/*
 * Combo box listing project languages by their LocalizedName, fetched once from the service
 * locator when the control is constructed.
 */
using System.Windows.Controls;
using CommonServiceLocator;
using Soltenor.Presentation.Languages.Interfaces;

namespace Soltenor.Presentation.CustomControls
{
    public class ProjectLanguageSelector : ComboBox
    {
        public ProjectLanguageSelector()
        {
            DisplayMemberPath = "LocalizedName";
            ItemsSource = ServiceLocator.Current.GetInstance<IProjectLanguageService>().GetProjectLanguages();
        }
    }
}
