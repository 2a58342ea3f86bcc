/*
 * Abstract base for untranslatables check factories. It passes the settings service to
 * CommonCheckFactory and keeps, for derived factories, the tokenization, tokenized search and
 * custom ignores services, which match those UntranslatablesCheck's constructor takes.
 */
using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Services;

namespace Soltenor.Formal.Checks.Untranslatables
{
    internal abstract class UntranslatablesCheckFactory : CommonCheckFactory
    {
        protected readonly ITokenizationService _tokenizationService;
        protected readonly ITokenizedSearchService _tokenizedSearchService;
        protected readonly ICustomIgnoresService _ignores;

        public override abstract bool IsActive { get; }

        protected UntranslatablesCheckFactory(IAppSettingsService settingsService,
            ITokenizationService tokenizationService,
            ITokenizedSearchService tokenizedSearchService,
            ICustomIgnoresService ignores)
            : base(settingsService)
        {
            _tokenizationService = tokenizationService;
            _tokenizedSearchService = tokenizedSearchService;
            _ignores = ignores;
        }

        /// <summary>
        /// Derived factories must supply both the activation flag and the concrete check; this base
        /// adds no behaviour of its own.
        /// </summary>
        public override abstract ICheck CreateCheck(CheckCriteria criteria);
    }
}
