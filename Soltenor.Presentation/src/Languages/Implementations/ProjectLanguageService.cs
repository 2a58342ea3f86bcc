/*
 * Maintains one observable list of KindLanguage entries for the languages of the loaded files. The
 * list is rebuilt in place on the UI thread at construction and whenever a files-list or
 * file-language message arrives. Every view is a ListCollectionView over this same collection, so
 * views follow each rebuild without being replaced. GetProjectLanguages caches one shared view,
 * while CreateProjectLanguagesView returns a new, separate view on each call.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Data;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Messages.Files;
using Soltenor.Core.Messages.Languages;
using Soltenor.Core.Messaging;
using Soltenor.Presentation.Languages.Interfaces;
using Soltenor.Utilities.Languages;

namespace Soltenor.Presentation.Languages.Implementations
{
    /// <summary>
    /// The languages of the loaded files, each marked as a source, a target or both; rebuilt when the
    /// file list or a file's languages change, after which LanguagesListChangedMessage is published.
    /// </summary>
    [Export(typeof(IProjectLanguageService))]
    internal class ProjectLanguageService : IProjectLanguageService
    {
        private readonly IBlFileService _blFileService;
        private readonly ILanguageService _languageService;
        private readonly IEventBus _eventBus;
        private readonly ObservableCollection<KindLanguage> _languages = new ObservableCollection<KindLanguage>();
        private ListCollectionView _view;

        [ImportingConstructor]
        public ProjectLanguageService(IBlFileService blFileService, ILanguageService languageService, IEventBus eventBus)
        {
            _blFileService = blFileService;
            _languageService = languageService;
            _eventBus = eventBus;
            // The handlers run on the UI thread because the collection feeds ListCollectionView
            // instances, which do not accept changes made from another thread.
            eventBus.SubscribeOnUIThread<FilesListChangedMessage>(this, m => Refresh());
            eventBus.SubscribeOnUIThread<FileAppliesLanguageMessage>(this, m => Refresh());
            Refresh();
        }

        /// <summary>
        /// The shared view is created on the first call and reused afterwards.
        /// </summary>
        public ListCollectionView GetProjectLanguages() => _view ??= CreateProjectLanguagesView();

        public ListCollectionView CreateProjectLanguagesView() => new ListCollectionView(_languages);

        public List<Language> GetAvailableLanguages() => _languageService.GetAll(true).ToList();

        private void Refresh()
        {
            var pairs = _blFileService.GetLoadedFiles().Select(x => x.Languages).ToList();
            var sources = pairs.Select(x => x.Source).Distinct().ToList();
            var targets = pairs.Select(x => x.Target).Distinct().ToList();
            // Clearing and then re-adding raises a Reset followed by one Add per language, so
            // bound views update item by item.
            _languages.Clear();
            // Union keeps first-occurrence order: sources first, then the targets not already
            // among them. The unresolved language placeholder is left out by comparing Ids.
            foreach (var language in sources.Union(targets).Where(x => x.Id != Language.Unresolved.Id))
            {
                // Example: files en→de and de→fr give en as Source, de as Both and fr as Target.
                var kind = sources.Contains(language) ? (targets.Contains(language) ? LangKind.Both : LangKind.Source) : LangKind.Target;
                _languages.Add(new KindLanguage(language, kind));
            }
            // The message is published after the list is complete, so subscribers read the rebuilt
            // contents; the constructor's Refresh publishes it too.
            _eventBus.Publish(new LanguagesListChangedMessage());
        }
    }
}
