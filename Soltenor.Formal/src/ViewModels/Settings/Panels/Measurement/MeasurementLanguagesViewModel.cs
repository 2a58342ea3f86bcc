/*
 * Keeps a measurement source and target language in step with a shared project language list and
 * with the language codes stored in the options. The constructor builds the list view, subscribes
 * to list and shared-language messages on the UI thread, and makes an initial selection. User
 * picks, list reloads and shared-language changes all go through Apply. Apply stores the pair,
 * writes changed codes back to the options and raises notifications. The manual flags decide
 * whether a later automatic pass may replace a pick made here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using Soltenor.Core.AppSettings;
using Soltenor.Core.AppSettings.ViewModels.Measurements;
using Soltenor.Core.Messages.Languages;
using Soltenor.Core.Messaging;
using Soltenor.Core.Mvvm;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Presentation.Languages.Interfaces;
using Soltenor.Utilities.Languages;

namespace Soltenor.Formal.ViewModels.Settings.Panels.Measurement
{
    /// <summary>
    /// Source/target language picker for the Measurement settings tab. Languages come from the shared
    /// project language service; the selected pair is stored in the options.
    /// </summary>
    public class MeasurementLanguagesViewModel : ViewModelBase
    {
        private readonly IOptionsSettings _options;
        private KindLanguage _source;
        private KindLanguage _target;
        /// <summary>
        /// Set when a language is picked through a property setter. While set, AutoSelect passes
        /// the current pick as the preferred choice, and FollowSharedLanguage leaves the target
        /// alone.
        /// </summary>
        private bool _sourceManual;
        private bool _targetManual;

        public MeasurementLanguagesViewModel(IProjectLanguageService projectLanguages, IOptionsSettings options, IEventBus eventBus)
        {
            _options = options;
            Languages = projectLanguages.CreateProjectLanguagesView();

            eventBus.SubscribeOnUIThread<LanguagesListChangedMessage>(this, x => AutoSelect());
            eventBus.SubscribeOnUIThread<LanguageChangedMessage>(this, x => FollowSharedLanguage(x.Language));

            AutoSelect();
        }

        public ListCollectionView Languages { get; private set; }

        /// <summary>Fires after the source/target pair changes.</summary>
        public event Action PairChanged;

        public KindLanguage SourceLanguage
        {
            get => _source;
            set
            {
                // Null writes, such as a binding clearing its selection, are ignored, so a setter
                // never empties a side of the pair.
                if (value == null) return;
                _sourceManual = true;
                Apply(value, _target);
            }
        }

        public KindLanguage TargetLanguage
        {
            get => _target;
            set
            {
                if (value == null) return;
                _targetManual = true;
                Apply(_source, value);
            }
        }

        /// <summary>True when the source and target are the same language.</summary>
        public bool IsSingleLanguage => _source != null && _target != null && _source.Id == _target.Id;

        /// <summary>
        /// Reads the underlying collection rather than the view, so sorting or filtering on the
        /// view does not narrow the choices.
        /// </summary>
        private IReadOnlyList<KindLanguage> CurrentLanguages() => Languages.SourceCollection.Cast<KindLanguage>().ToList();

        private void AutoSelect()
        {
            var languages = CurrentLanguages();
            var source = LanguagePairSelection.SelectSource(languages, _sourceManual ? _source : null, _options.MeasurementSourceLanguageCode, _options.UiLanguage);
            // Receives the newly chosen source rather than the old field.
            var target = LanguagePairSelection.SelectTarget(languages, _targetManual ? _target : null, _options.MeasurementTargetLanguageCode, source);

            // Drop a manual selection that no longer exists in the shared list.
            _sourceManual = _sourceManual && Same(source, _source);
            _targetManual = _targetManual && Same(target, _target);

            Apply(source, target);
        }

        /// <summary>The target follows the shared language until it is changed here.</summary>
        private void FollowSharedLanguage(Language language)
        {
            if (_targetManual || language == null) return;

            // Matching by Id yields the list's own instance. A shared language absent from the
            // list leaves the pair unchanged.
            var match = CurrentLanguages().FirstOrDefault(l => l.Id == language.Id);
            if (match != null)
            {
                Apply(_source, match);
            }
        }

        private void Apply(KindLanguage source, KindLanguage target)
        {
            // Compared before the fields are overwritten. Because Same compares Ids, an equal-Id
            // instance does not count as a change.
            var pairChanged = !Same(source, _source) || !Same(target, _target);

            _source = source;
            _target = target;

            // Codes are written only when they differ, and a null side leaves its stored code
            // untouched.
            if (source != null && _options.MeasurementSourceLanguageCode != source.Code)
            {
                _options.MeasurementSourceLanguageCode = source.Code;
            }

            if (target != null && _options.MeasurementTargetLanguageCode != target.Code)
            {
                _options.MeasurementTargetLanguageCode = target.Code;
            }

            // Raised on every call, even when nothing changed, whereas PairChanged fires only on a
            // real change.
            OnPropertyChanged(nameof(SourceLanguage));
            OnPropertyChanged(nameof(TargetLanguage));
            OnPropertyChanged(nameof(IsSingleLanguage));

            if (pairChanged)
            {
                PairChanged?.Invoke();
            }
        }

        /// <summary>
        /// Two nulls count as equal and one null never matches. Otherwise two languages match when
        /// their Ids are equal.
        /// </summary>
        private static bool Same(Language a, Language b) => a == null || b == null ? a == b : a.Id == b.Id;
    }
}
