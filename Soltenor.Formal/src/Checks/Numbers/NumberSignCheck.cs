/*
 * Runs the three number-sign checkers on each translation unit and returns their errors in order:
 * wrong sign characters, wrong spacing after the target sign, then differing sign counts. Each
 * checker can contribute at most one error.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Fixers;
using Soltenor.Formal.Common;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.Numbers
{
    internal class NumberSignCheck : BaseCheck
    {
        public NumberSignCheck(string sourceSign, string targetSign, bool requiredSourceSignSpace, bool requiredTargetSignSpace, ICustomIgnoresService ignores)
        {
            _checkers = new INumberSignChecker[]
            {
                new PossibleIncorrectNumberSignChecker(targetSign, ignores),
                new IncorrectNumberSignSpaceChecker(targetSign, requiredTargetSignSpace, ignores),
                new DifferentAmountNumberSignsChecker(sourceSign, targetSign, requiredSourceSignSpace, requiredTargetSignSpace, ignores)
            };
        }

        private readonly INumberSignChecker[] _checkers;

        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            // SelectMany keeps this lazy, so each checker runs only as the caller enumerates its
            // results.
            return _checkers.SelectMany(x => x.Check(unit));
        }
    }
}
