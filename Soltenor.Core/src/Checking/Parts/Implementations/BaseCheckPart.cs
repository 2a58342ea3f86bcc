/*
 * Base for a check part that keeps errors of type TError. Check keeps only the units the
 * protection service deems checkable, builds one list of checks per distinct language pair from
 * the part's active factories, runs each list on that pair's units, and resets the error storage
 * with the distinct errors. The per-pair lists stay in _languagesChecks; a
 * TranslationUnitTargetChanged message later reruns only the changed unit through them and updates
 * its errors. A recheck has no effect until Check has run.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Checking.Parts.Interfaces;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Domain.Enums;
using Soltenor.Core.Messages.Segments;
using Soltenor.Core.Messaging;
using Soltenor.Core.Protection.Services.Interfaces;
using Soltenor.Core.Segments;
using Soltenor.Core.Tasks;
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.Checking.Parts.Implementations
{
    /// <summary>
    /// Builds the checks of each language pair from the active factories of its part, runs them
    /// into the error storage, and rechecks a unit when its target changes.
    /// </summary>
    public abstract class BaseCheckPart<TError> : ICheckPart where TError : CheckError
    {
        protected readonly ICheckFactoryCreator _factoryCreator;
        protected readonly IProtectionService _protectionService;
        protected readonly IEventBus _eventBus;
        protected readonly IBlFileService _blFileService;
        protected readonly ILanguageService _languageService;
        protected readonly IErrorStorage _errorStorage;
        /// <summary>
        /// Replaced as a whole on every Check; before the first run it is empty, so rechecks find
        /// no checks and return.
        /// </summary>
        protected Dictionary<LanguagePair, List<ICheck>> _languagesChecks = new Dictionary<LanguagePair, List<ICheck>>();

        protected BaseCheckPart(ICheckFactoryCreator factoryCreator, IProtectionService protectionService, IEventBus eventBus,
            IBlFileService blFileService, ILanguageService languageService, IErrorStorage errorStorage)
        {
            _factoryCreator = factoryCreator;
            _protectionService = protectionService;
            _eventBus = eventBus;
            _blFileService = blFileService;
            _languageService = languageService;
            _errorStorage = errorStorage;
            // The part subscribes with itself as recipient at construction; messages without a
            // unit are ignored.
            eventBus.Subscribe<TranslationUnitTargetChanged>(this, m =>
            {
                if (m.TranslationUnit != null) RecheckTranslationUnit(m.TranslationUnit);
            });
        }

        public abstract CheckPartType PartType { get; }

        public virtual bool IsActive => _factoryCreator.GetCheckFactories(PartType).Any(f => f.IsActive);

        public virtual void Check(List<ITranslationUnit> units, TaskCriteria criteria)
        {
            var checkable = units.Where(u => _protectionService.IsCheckable(u, PartType)).ToList();
            // Distinct uses the same default equality as the dictionary, so duplicate pairs cannot
            // make ToDictionary throw; the number of check lists equals the number of distinct
            // pairs.
            _languagesChecks = checkable.Select(u => u.Languages).Distinct().ToDictionary(lp => lp, CreateChecks);
            var errors = new List<TError>();
            foreach (var group in checkable.GroupBy(u => u.Languages))
            {
                foreach (var check in _languagesChecks[group.Key])
                {
                    // OfType keeps only TError, dropping any other error type a check returns.
                    errors.AddRange(check.CheckUnits(group.ToList(), criteria).OfType<TError>());
                }
            }

            // With no checkable units, Reset receives an empty list and _languagesChecks is left
            // empty.
            _errorStorage.Reset(errors.Distinct().ToList());
        }

        protected virtual List<ICheck> CreateChecks(LanguagePair languages)
        {
            // A factory that returns null adds no check; a pair with no active factories gets an
            // empty list, so its units produce no errors.
            return _factoryCreator.GetCheckFactories(PartType)
                .Where(f => f.IsActive)
                .Select(f => f.CreateCheck(new CheckCriteria { Languages = languages }))
                .Where(c => c != null)
                .ToList();
        }

        protected bool RecheckEnabled(ITranslationUnit tu)
        {
            return tu != null && _protectionService.IsCheckable(tu, PartType);
        }

        protected IEnumerable<ICheck> GetChecksByLanguage(int lcid)
        {
            // Matches on either side: with lcid 9, a pair with source 9 and a pair with target 9
            // both contribute their checks.
            return _languagesChecks.Where(x => x.Key.Target.Id == lcid || x.Key.Source.Id == lcid).SelectMany(x => x.Value);
        }

        protected virtual void RecheckTranslationUnit(ITranslationUnit tu)
        {
            // A unit whose language pair was absent from the last Check has no checks here and is
            // left unchanged in storage.
            if (!RecheckEnabled(tu) || !_languagesChecks.TryGetValue(tu.Languages, out var checks))
            {
                return;
            }

            var errors = checks.SelectMany(c => c.RecheckUnit(tu)).OfType<TError>().Distinct().ToList();
            _errorStorage.Update(tu, errors);
        }

        protected virtual void RecheckTranslationUnits(List<ITranslationUnit> units)
        {
            // Distinct keeps the same unit from being rechecked twice in one batch.
            foreach (var tu in units.Distinct())
            {
                RecheckTranslationUnit(tu);
            }
        }
    }
}
