/*
 * Builds the forward untranslatables check for the Formal checks and is exported through MEF as an
 * ICheckFactory, which supplies its settings and services. The untranslatables enable flag decides
 * both whether the factory is active and what CreateCheck returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using static Soltenor.Core.Checking.Errors.ErrorKind.Formal.Untranslatables;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Services;

namespace Soltenor.Formal.Checks.Untranslatables
{
    [Export(typeof(ICheckFactory))]
    class ForwardUntranslatablesCheckFactory : UntranslatablesCheckFactory
    {
        /// <summary>
        /// The flag is read on each access, so changing the setting changes activity without
        /// rebuilding the factory.
        /// </summary>
        public override bool IsActive => Settings.Formal.Untranslatables.IsUntranslatablesEnabled.Value;

        [ImportingConstructor]
        public ForwardUntranslatablesCheckFactory(IAppSettingsService settingsService, ITokenizationService tokenizationService, ITokenizedSearchService tokenizedSearchService, ICustomIgnoresService ignores)
            : base(settingsService, tokenizationService, tokenizedSearchService, ignores)
        {
        }

        public override ICheck CreateCheck(CheckCriteria criteria)
        {
            // The flag is checked again when the check is created, and an EmptyCheck is returned
            // instead of null when it is off, so callers always receive a check object.
            if (Settings.Formal.Untranslatables.IsUntranslatablesEnabled.Value == false)
                return new EmptyCheck();

            return new ForwardUntranslatablesCheck
            (
                Settings.Formal.Untranslatables,
                _tokenizationService,
                _tokenizedSearchService,
                _ignores
            );
        }

        /// <summary>
        /// Returns the two error kinds a ForwardUntranslatablesCheck may report, whatever the
        /// enable flag says.
        /// </summary>
        public override IReadOnlyList<Guid> GetProducedErrorKindIds()
        {
            return new[] {
                ForwardUntranslatableNotFound.Id,
                DifferentNumberOfUntranslatables.Id
            };
        }
    }
}
