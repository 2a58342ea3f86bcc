/*
 * Returns project languages as bindable ListCollectionView objects, through a getter and a create
 * method, and available languages as a list.
 */
using System.Collections.Generic;
using System.Windows.Data;
using Soltenor.Utilities.Languages;

namespace Soltenor.Presentation.Languages.Interfaces
{
    public interface IProjectLanguageService
    {
        ListCollectionView GetProjectLanguages();

        ListCollectionView CreateProjectLanguagesView();
        
        List<Language> GetAvailableLanguages();
    }
}
