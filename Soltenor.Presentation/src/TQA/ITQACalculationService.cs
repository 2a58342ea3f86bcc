/*
 * Calculates a TQAResult; it takes no arguments.
 */
using Soltenor.Presentation.TQA.Services;

namespace Soltenor.Presentation.TQA
{
    public interface ITQACalculationService
    {
        TQAResult Calculate();
    }
}
