/*
 * Makes the original unit's target a copy of the updated unit's target, cloning each element
 * first.
 */
using System.Linq;

namespace Soltenor.Core.Segments.Fixers
{
    public class SimpleConsistencyFixer : IConsistencyFixer
    {
        public void Fix(ITranslationUnit original, ITranslationUnit updated)
        {
            original.Target.Update(updated.Target.GetAllElements().Select(x => x.Clone()).ToList());
        }
    }
}
