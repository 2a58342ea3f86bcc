/*
 * Holds the services and criteria that every terminology checker needs. It reads the source and
 * target case-sensitivity flags once, when the checker is built, so derived checkers test plain
 * booleans during each check.
 */
using System.Collections.Generic;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;
using Soltenor.Core.Services;
using Soltenor.Terminology.Checks.Checkers.Interfaces;
using Soltenor.Terminology.Checks.Services.Interfaces;
using Soltenor.Terminology.Domain.Criterias;
using Soltenor.Terminology.Domain.TranslationUnits;
using Soltenor.Terminology.WordForms.Services.Interfaces;

namespace Soltenor.Terminology.Checks.Checkers.Implementations
{
    abstract class BaseTerminologyChecker : ITerminologyChecker
    {
        protected readonly IWordFormsService _wordFormsService;
        protected readonly IWordFinder _wordFinder;
        protected readonly ITokenizedSearchService _tokenizedSearchService;
        protected readonly TerminologyCheckCriteria _criteria;      
        protected readonly bool _isTargetCaseSensitive;
        protected readonly bool _isSourceCaseSensitive;

        protected BaseTerminologyChecker(IWordFormsService wordFormsService, IWordFinder wordFinder,
            ITokenizedSearchService tokenizedSearchService, TerminologyCheckCriteria criteria)
        {
            _wordFormsService = wordFormsService;
            _wordFinder = wordFinder;
            _tokenizedSearchService = tokenizedSearchService;
            _criteria = criteria;
            // Both flags are copied into readonly fields, so a change to these settings after
            // construction does not reach an existing checker.
            _isSourceCaseSensitive = criteria.Settings.SourceSettings.IsCaseSensitive.Value;
            _isTargetCaseSensitive = criteria.Settings.TargetSettings.IsCaseSensitive.Value;
        }

        /// <summary>
        /// Each derived checker returns the errors for one translation unit view;
        /// ForbiddenTerminologyChecker yields them lazily as the caller enumerates.
        /// </summary>
        public abstract IEnumerable<CheckError> Check(TranslationUnitView view);
    }
}
