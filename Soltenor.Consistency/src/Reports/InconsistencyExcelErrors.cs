/*
 * Declares an empty report class whose constructor does nothing.
 */
namespace Soltenor.Consistency.Reports
{
    public class InconsistencyExcelErrors
    {
        public InconsistencyExcelErrors()
        {
            
        }
    }
}
