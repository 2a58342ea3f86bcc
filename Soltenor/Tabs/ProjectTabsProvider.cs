using System.Collections.Generic;
using System.ComponentModel.Composition;
using Soltenor.Consistency.Views.Settings;
using Soltenor.Custom.Views.Settings;
using Soltenor.Formal.Views.Settings;
using Soltenor.Presentation.CustomIgnores;
using Soltenor.Presentation.Files.Views;
using Soltenor.Presentation.Protection;
using Soltenor.Presentation.TQA;
using Soltenor.Presentation.UI.Tabs;
using Soltenor.Spelling.Views.Settings;
using Soltenor.Terminology.Views.Settings;

namespace Soltenor.Tabs
{
    /// <summary>
    /// The main window's tabs: the files, the settings of each check part, the TQA settings, the
    /// custom ignore rules and the translation unit protection with the file filters.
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
                                   CustomIgnoresSettingsView customIgnores,
                                   ProtectionSettingsView protection)
        {
            _views = new object[] { files, formal, terminology, spelling, consistency, custom, tqa, customIgnores, protection };
        }

        public IReadOnlyList<object> GetViews()
        {
            return _views;
        }
    }
}
