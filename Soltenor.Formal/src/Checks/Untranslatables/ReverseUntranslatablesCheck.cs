/*
 * Provides and implements the reverse untranslatables check. The MEF-exported factory is active
 * only when both the general and the reverse untranslatables switches are on. It then builds a
 * ReverseUntranslatablesCheck from the untranslatables settings and the services it inherits from
 * its base class. The check mirrors the forward one: it skips units with an empty source, runs the
 * base class's list and automatic lookups with the flag false, and unions the results.
 */
namespace Soltenor.Formal.Checks.Untranslatables
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;

    using Core.AppSettings.Interfaces;
    using Core.Checking.Errors;
    using static Core.Checking.Errors.ErrorKind.Formal;
    using Core.Checking.Services;
    using Core.Segments;
    using Core.Services;

    using Core.Checking.Checks.Interfaces;
    using Core.Checking.Checks.Implementations;
    using Core.Checking.Criterias;
    using Core.Checking.Factories;
    using Core.Checking.Factories.Interfaces;

    /// <summary>
    /// Exporting the class as ICheckFactory lets MEF composition find it alongside the other check
    /// factories.
    /// </summary>
    [Export(typeof(ICheckFactory))]
    internal class ReverseUntranslatablesCheckFactory: UntranslatablesCheckFactory
    {
        public override bool IsActive => Settings.Formal.Untranslatables.IsUntranslatablesEnabled.Value
                                         && Settings.Formal.Untranslatables.IsReverseUntranslatablesEnabled.Value;

        /// <summary>
        /// MEF calls this constructor and supplies the four services from its container.
        /// </summary>
        [ImportingConstructor]
        public ReverseUntranslatablesCheckFactory(
            IAppSettingsService settingsService,
            ITokenizationService tokenizationService,
            ITokenizedSearchService tokenizedSearchService,
            ICustomIgnoresService ignores
        ) : base(settingsService,
            tokenizationService,
            tokenizedSearchService,
            ignores)
        {
        }

        public override ICheck CreateCheck(CheckCriteria criteria)
        {
            // Repeats the IsActive test, so a caller that never reads IsActive still gets an
            // EmptyCheck instead of a real check when either switch is off.
            if (!Settings.Formal.Untranslatables.IsUntranslatablesEnabled.Value || !Settings.Formal.Untranslatables.IsReverseUntranslatablesEnabled.Value)
            {
                return new EmptyCheck();
            }

            return new ReverseUntranslatablesCheck(
                Settings.Formal.Untranslatables,
                _tokenizationService,
                _tokenizedSearchService,
                _ignores);
        }

        public override IReadOnlyList<Guid> GetProducedErrorKindIds()
        {
            // Declares the two error kind ids associated with this factory.
            return new[] {
                Untranslatables.ReverseUntranslatableNotFound.Id,
                Untranslatables.DifferentNumberOfUntranslatables.Id,
            };
        }
    }

    public class ReverseUntranslatablesCheck : UntranslatablesCheck
    {
        public ReverseUntranslatablesCheck(
            Core.AppSettings.SpecificSettings.Formals.UntranslatablesSettings settings,
            ITokenizationService tokenizationService,
            ITokenizedSearchService tokenizedSearchService,
            ICustomIgnoresService ignores
        ) : base(settings,
            tokenizationService,
            tokenizedSearchService,
            ignores)
        {
        }

        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            // An empty source produces no errors, so neither lookup runs.
            if (unit.Source.IsEmpty)
            {
                return new List<CheckError>();
            }

            // The two checks' lookups differ only in this flag: the forward check passes true
            // where this one passes false.
            var removedUntranslatablesErrors = NotFoundUntrasnlatablesFromList(unit, false);
            var autoUntranslatablesErrors = NotFoundAutoUntranslatables(unit, false);

            return
                removedUntranslatablesErrors
                    .Union(autoUntranslatablesErrors);
        }
    }
}
