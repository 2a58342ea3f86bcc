/*
 * Contract for producing translation unit views from a unit and view criteria, with two creation
 * methods, a state reset and a listing of views.
 */
using System.Collections.Generic;

using Soltenor.Core.Segments;

using Soltenor.Terminology.Domain.Criterias;
using Soltenor.Terminology.Domain.TranslationUnits;

namespace Soltenor.Terminology.Checks.Services.Interfaces
{
    public interface ITranslationUnitViewFactory
    {
        TranslationUnitView GetView(ITranslationUnit translationUnit, TranslationUnitViewCriteria criteria);

        TranslationUnitView GetNewView(ITranslationUnit translationUnit, TranslationUnitViewCriteria criteria);

        void ClearState();

        IEnumerable<TranslationUnitView> GetAllViews();
    }
}
