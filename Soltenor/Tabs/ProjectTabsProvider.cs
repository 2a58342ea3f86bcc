using System.Collections.Generic;
using System.ComponentModel.Composition;
using Soltenor.Consistency.Views.Settings;
using Soltenor.Custom.Views.Settings;
using Soltenor.Formal.Views.Settings;
using Soltenor.Presentation.CustomIgnores;
using Soltenor.Presentation.Files.Views;
using Soltenor.Presentation.TQA;
using Soltenor.Presentation.UI.Tabs;
using Soltenor.Spelling.Views.Settings;
using Soltenor.Terminology.Views.Settings;

namespace Soltenor.Tabs
{
    /// <summary>
    /// The main window's tabs: the files, the settings of each check part, the TQA settings and the
    /// custom ignore rules.
    /// </summary>
    [Export(typeof(IProjectTabsProvider))]
    public class ProjectTabsProvider : IProjectTabsProvider
    {
        private readonly object[] _views;

        [ImportingConstructor]
        public ProjectTabsProvider(FilesView files,
                                   CommonSettingsView formal,
                                   TerminologySettingsView terminology,
                                   SpellingSettingsView spelling,
                                   ConsistencySettingsView consistency,
                                   CustomSettingsView custom,
                                   TQASettingsView tqa,
                                   CustomIgnoresSettingsView customIgnores)
        {
            _views = new object[] { files, formal, terminology, spelling, consistency, custom, tqa, customIgnores };
        }

        public IReadOnlyList<object> GetViews()
        {
            return _views;
        }
    }
}
