/*
 * Adds an auto-fix to a common error. The protection service decides at construction whether the
 * unit may be auto-fixed. Fix calls the fixer only while IsFixable holds, and DisableAutoFix can
 * turn that off later.
 */
using System.Collections.Generic;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Fixers;

namespace Soltenor.Core.Checking.Errors
{
    public class FixableError : CommonError
    {
        public IFixer Fixer { get; private set; }

        public FixableError(CheckErrorKind kind, ITranslationUnit tu, List<SegmentRange> sourceHighlights, List<SegmentRange> targetHighlights, IFixer fixer) : base(kind, tu, sourceHighlights, targetHighlights)
        {
            IsFixable = TuViewModel.ProtectionService.IsAutoFixEnabled(Tu);
            Fixer = fixer;
        }

        public void Fix()
        {
            if (IsFixable)
                Fixer.Fix();
        }

        public SegmentViewModel AutoFixPreview => Fixer.Preview;
    }
}
