/*
 * Builds the source-side and target-side consistency checks, each through its own factory exported
 * for MEF discovery. The shared base turns one side's inconsistency sub-settings plus a language
 * into a lazily yielded sequence of filters. Each subclass calls it twice with the same settings,
 * once for the source language and once for the target language. It then hands both filter lists,
 * a fixer, the protection service, the IgnoreProtected flag and the tokenization service to the
 * check it creates. Whether a factory is in use depends on its IsActive flag, which is read from
 * settings on each access.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Soltenor.Consistency.Checks.Filters;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.SpecificSettings.Inconsistencies;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Factories.Implementations;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Domain.Enums;
using Soltenor.Core.Protection.Services.Interfaces;
using Soltenor.Core.Segments.Fixers;
using Soltenor.Core.Services;
using System.Linq;
using Soltenor.Utilities.Languages;

namespace Soltenor.Consistency.Checks.Factories
{
    abstract class ConsistencyCheckFactory : BaseCheckFactory
    {
        protected readonly IProtectionService _protectionService;
        protected readonly ITokenizationService _tokenizationService;

        public override CheckPartType PartType => CheckPartType.Consistency;

        /// <summary>
        /// Each subclass supplies the fixer passed to its check; the source factory supplies null.
        /// </summary>
        protected abstract IConsistencyFixer GetFixer(InconsistencySubSettings settings);

        protected ConsistencyCheckFactory(IAppSettingsService settingsService, IProtectionService protectionService,
            ITokenizationService tokenizationService)
            : base(settingsService)
        {
            _protectionService = protectionService;
            _tokenizationService = tokenizationService;
        }

        /// <summary>
        /// Filters come out in a fixed order: the comment and locked-content filters always come
        /// first, then each optional filter whose setting is on. The plural-form filter is added
        /// only when the language's English name starts with "English", for example "English
        /// (United States)". The sequence is lazy, so callers materialize it with ToList before
        /// passing it on.
        /// </summary>
        protected IEnumerable<IConsistencyFilter> GetFilters(InconsistencySubSettings settings, Language language)
        {
            yield return new IgnoreCommentsConsistencyFilter();
            yield return new IgnoreLockedContentConsistencyFilter();

            if (settings.WithoutTags.Value)
            {
                yield return new IgnoreTagsConsistencyFilter();
            }

            if (settings.IgnoreNumbers.Value)
            {
                yield return new IgnoreNumbersConsistencyFilter();
            }

            if (settings.CheckOnlyWords.Value)
            {
                yield return new IgnorePunctuationAndSpacesConsistencyFilter();
            }

            if (settings.AllSpacesAreEqual.Value)
            {
                yield return new IdenticalSpacesConsistencyFilter();
            }

            if (settings.IgnoreCase.Value)
            {
                yield return new IgnoreCaseConsistencyFilter();
            }

            if (settings.IgnorePluralize.Value && language.EnglishName.StartsWith("English"))
            {
                yield return new IgnorePluralFormConsistencyFilter(_tokenizationService);
            }

            // A null or empty sign setting adds no filter; otherwise the raw setting string is
            // passed to the filter as is.
            if (!string.IsNullOrEmpty(settings.IgnoreSpecialSigns.Value))
            {
                yield return new IgnoreSpecialSigns(settings.IgnoreSpecialSigns.Value);
            }
        }
    }

    [Export(typeof(ICheckFactory))]
    internal class SourceConsistencyCheckFactory : ConsistencyCheckFactory
    {
        [ImportingConstructor]
        public SourceConsistencyCheckFactory(IAppSettingsService settingsService,
            IProtectionService protectionService, ITokenizationService tokenizationService)
            : base(settingsService, protectionService, tokenizationService)
        { }

        public override bool IsActive => Settings.Inconsistency.SourceInconsistency.Value;

        public override ICheck CreateCheck(CheckCriteria criteria)
        {
            // Both lists use SourceSettings and differ only by language, so the English-only
            // plural filter can appear on one side and not the other.
            var sourceFilters =
                GetFilters(Settings.Inconsistency.SourceSettings, criteria.Languages.Source).ToList();

            var targetFilters =
                GetFilters(Settings.Inconsistency.SourceSettings, criteria.Languages.Target).ToList();

            return new SourceConsistencyCheck(GetFixer(Settings.Inconsistency.SourceSettings), _protectionService,
                sourceFilters, targetFilters, Settings.Inconsistency.SourceSettings.IgnoreProtected.Value,
                _tokenizationService);
        }

        protected override IConsistencyFixer GetFixer(InconsistencySubSettings settings)
            => null;
    }

    [Export(typeof(ICheckFactory))]
    internal class TargetConsistencyCheckFactory : ConsistencyCheckFactory
    {
        [ImportingConstructor]
        public TargetConsistencyCheckFactory(IAppSettingsService settingsService,
            IProtectionService protectionService, ITokenizationService tokenizationService)
            : base(settingsService, protectionService, tokenizationService)
        { }

        /// <summary>
        /// Reads the target flag from settings on each access, so toggling it affects later factory
        /// selection.
        /// </summary>
        public override bool IsActive => Settings.Inconsistency.TargetInconsistency.Value;

        public override ICheck CreateCheck(CheckCriteria criteria)
        {
            var sourceFilters =
                GetFilters(Settings.Inconsistency.TargetSettings, criteria.Languages.Source).ToList();

            var targetFilters =
                GetFilters(Settings.Inconsistency.TargetSettings, criteria.Languages.Target).ToList();

            return new TargetConsistencyCheck(GetFixer(Settings.Inconsistency.TargetSettings), _protectionService,
                sourceFilters, targetFilters, Settings.Inconsistency.TargetSettings.IgnoreProtected.Value,
                _tokenizationService);
        }

        /// <summary>
        /// The simple fixer is used only when neither tags nor numbers are ignored. For example,
        /// WithoutTags false and IgnoreNumbers true gives a SmartConsistencyFixer constructed with
        /// true.
        /// </summary>
        protected override IConsistencyFixer GetFixer(InconsistencySubSettings settings)
        {
            if (!settings.WithoutTags.Value && !settings.IgnoreNumbers.Value)
            {
                return new SimpleConsistencyFixer();
            }

            return new SmartConsistencyFixer(settings.IgnoreNumbers.Value);
        }
    }
}
