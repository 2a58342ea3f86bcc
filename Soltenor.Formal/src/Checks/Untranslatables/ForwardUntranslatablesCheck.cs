/*
 * Runs the forward untranslatables check on one translation unit: when the target is not empty, it
 * asks the base class for errors from the list lookup and from the automatic lookup, both with the
 * flag true, and merges them into one sequence.
 */
namespace Soltenor.Formal.Checks.Untranslatables
{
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

    public class ForwardUntranslatablesCheck : UntranslatablesCheck
    {
        /// <summary>
        /// Holds the same settings object that the constructor also passes to the base class.
        /// </summary>
        private Core.AppSettings.SpecificSettings.Formals.UntranslatablesSettings _settings;

        public ForwardUntranslatablesCheck(
            Core.AppSettings.SpecificSettings.Formals.UntranslatablesSettings settings,
            ITokenizationService tokenizationService,
            ITokenizedSearchService tokenizedSearchService,
            ICustomIgnoresService ignores
        ) : base(settings,
            tokenizationService,
            tokenizedSearchService,
            ignores)
        {
            this._settings = settings;
        }

        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            // An empty target produces no errors, so neither base lookup runs.
            if (unit.Target.IsEmpty)
            {
                return new List<CheckError>();
            }

            var removedUntranslatablesErrors = NotFoundUntrasnlatablesFromList(unit, true);
            var autoUntranslatablesErrors = NotFoundAutoUntranslatables(unit, true);

            // Union drops errors that compare equal, so an error found by both lookups is reported
            // once.
            return
                removedUntranslatablesErrors
                    .Union(autoUntranslatablesErrors);
        }
    }
}
