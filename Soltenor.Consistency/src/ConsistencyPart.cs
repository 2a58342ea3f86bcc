/*
 * Rechecks consistency errors after translation units change. Units are grouped by language pair,
 * and each pair runs its first target and first source consistency checks. Reconcile widens the
 * edited units with one unedited partner from each stored group they belong to and reruns the
 * check on that scope. It then passes the affected stored errors and the new results to
 * ConsistencyRecheckReconciler and applies its removals and additions to the error storage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Consistency.Checks;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Checking.Parts.Implementations;
using Soltenor.Core.Checking.Parts.Interfaces;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Domain.Enums;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Messaging;
using Soltenor.Core.Protection.Services.Interfaces;
using Soltenor.Core.Segments;
using Soltenor.Utilities.Languages;

namespace Soltenor.Consistency
{
    /// <summary>
    /// MEF exports the part both under its own type and as an ICheckPart.
    /// </summary>
    [Export, Export(typeof(ICheckPart))]
    public class ConsistencyPart : BaseCheckPart<ConsistencyError>
	{
        public override CheckPartType PartType => CheckPartType.Consistency;

        [ImportingConstructor]
        public ConsistencyPart
            (
                ICheckFactoryCreator factoryCreator, IProtectionService protectionService,
                IEventBus eventBus, IBlFileService blFileService, ILanguageService languageService,
                IErrorStorage errorStorage
            )
            : base
            (
                factoryCreator, protectionService, eventBus,
                blFileService, languageService, errorStorage
            ) { }

        /// <summary>
        /// Units that have rechecking disabled, or whose language pair has no entry in
        /// _languagesChecks, are dropped and never rechecked; Distinct removes repeated units
        /// before grouping.
        /// </summary>
        protected override void RecheckTranslationUnits(List<ITranslationUnit> units)
        {
            // Group by LP only.
            var unitsByLp = units
                .Where(tu => RecheckEnabled(tu) && _languagesChecks.ContainsKey(tu.Languages))
                .Distinct()
                .ToList()
                .GroupBy(tu => tu.Languages);

            foreach (var lpGroup in unitsByLp)
            {
                // Only ConsistencyCheck instances among the pair's checks are considered, and at
                // most one target and one source check run for each pair.
                var checks = _languagesChecks[lpGroup.Key].OfType<ConsistencyCheck>().ToList();
                var editedTus = lpGroup.ToList();
                var targetCheck = checks.OfType<TargetConsistencyCheck>().FirstOrDefault();
                if (targetCheck != null)
                {
                    Reconcile(targetCheck, ErrorKind.Consistency.TargetInconsistency, editedTus);
                }
                var sourceCheck = checks.OfType<SourceConsistencyCheck>().FirstOrDefault();
                if (sourceCheck != null)
                {
                    Reconcile(sourceCheck, ErrorKind.Consistency.SourceInconsistency, editedTus);
                }
            }
        }

        /// <summary>
        /// A single unit takes the same path as a batch of one.
        /// </summary>
        protected override void RecheckTranslationUnit(ITranslationUnit tu)
        {
            RecheckTranslationUnits(new List<ITranslationUnit> { tu });
        }

        /// <summary>
        /// kind limits the stored errors to those this check produces, so the target and source
        /// passes do not touch each other's errors.
        /// </summary>
        private void Reconcile(ConsistencyCheck check, CheckErrorKind kind, List<ITranslationUnit> edited)
        {
            var editedSet = new HashSet<ITranslationUnit>(edited);

            var stored = _errorStorage
                .Get<ConsistencyError>()
                .Where(x => x.Kind.Equals(kind))
                .ToList();

            // Holdings = stored groups containing at least one edited TU.
            var holding = stored
                .Where(x => x.InconsistencyUnits.Any(u => editedSet.Contains(u.Tu)))
                .ToList();

            // Adding one unedited member of each held group lets the re-run see the group's other
            // side; e.g. stored group {A,B,C} with A edited gives reported {A,B}.
            var reported = new List<ITranslationUnit>(edited);
            foreach (var error in holding)
            {
                var other = error.InconsistencyUnits.Select(u => u.Tu).FirstOrDefault(t => !editedSet.Contains(t));
                if (other != null)
                {
                    reported.Add(other);
                }
            }

            // Units for which CreateRecheckView returns null are left out of the re-run.
            var views = reported
                .Distinct()
                .Select(check.CreateRecheckView)
                .Where(v => v != null)
                .ToList();
            var fresh = check.RecheckGroups(views).Distinct().ToList();

            var freshKeys = new HashSet<string>(fresh.Select(e => e.GroupKey), StringComparer.Ordinal);

            // Holdings not reported by the scoped re-run are removed.
            var result = ConsistencyRecheckReconciler.Reconcile(
                stored.Where(x => holding.Any(h => h == x) || freshKeys.Contains(x.GroupKey)).ToList(), fresh);
            // The stored subset covers held groups plus stored groups whose key the re-run
            // produced again; matches are changed in place by UpdateFrom, so only removals and
            // additions reach the storage.
            _errorStorage.Replace(result.ToRemove, result.ToAdd);
        }
	}
}
