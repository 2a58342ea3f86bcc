/*
 * Gathers the filter-settings views for the supported file formats into one list that MEF hands
 * out through IFileFilterTabsProvider. The container supplies each view through the importing
 * constructor, which stores them in a fixed order, and GetViews returns that stored array on every
 * call.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Soltenor.Data.Formats.Doc.Protection;
using Soltenor.Data.Formats.Txml;
using Soltenor.Data.Formats.Xliff.Default;
using Soltenor.Data.Formats.Xliff.Idiom;
using Soltenor.Data.Formats.Xliff.Logoport;
using Soltenor.Data.Formats.Xliff.Memoq;
using Soltenor.Data.Formats.Xliff.MemSource;
using Soltenor.Data.Formats.Xliff.Sdl;
using Soltenor.Data.Formats.Ttx;
using Soltenor.Presentation.UI.Tabs;

namespace Soltenor.Data.Formats
{
    /// <summary>
    /// Exported under the interface type, so importers ask for IFileFilterTabsProvider rather than
    /// this class.
    /// </summary>
    [Export(typeof(IFileFilterTabsProvider))]
    public class FileFilterTabsProvider : IFileFilterTabsProvider
    {
        private readonly object[] _views;

        [ImportingConstructor]
        public FileFilterTabsProvider(TtxFiltersView ttx,
                                      SdlXliffFiltersView sdlXliff,
                                      MemoqXliffFiltersView memoqXliff,
                                      IdiomXliffFiltersView idiomXliff,
                                      LogoportXliffFiltersView logoportXliff,
                                      MemSourceXliffFiltersView memSourceXliff,
                                      XliffFiltersView defaultXliff,
                                      TxmlFiltersView txml,
                                      DocFiltersView doc)
        {
            // GetViews reports the views in this order: TTX first, then the XLIFF variants with
            // the default XLIFF view last among them, then TXML and DOC.
            _views = new object[]
                     {
                         ttx,
                         sdlXliff,
                         memoqXliff,
                         idiomXliff,
                         logoportXliff,
                         memSourceXliff,
                         defaultXliff,
                         txml,
                         doc
                     };
        }

        #region IFileFilterTabsProvider Members

        /// <summary>
        /// Returns the array built in the constructor, not a copy, so nothing is rebuilt per call.
        /// </summary>
        public IReadOnlyList<object> GetViews()
        {
            return _views;
        }

        #endregion
    }
}
