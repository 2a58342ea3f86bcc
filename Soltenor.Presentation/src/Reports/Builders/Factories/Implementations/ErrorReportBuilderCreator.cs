/*
 * Marks creators as IErrorReportBuilderCreator, which FullReportBuilderCreator collects, and only
 * passes the error storage to ReportBuilderCreator.
 */
using Soltenor.Core.Checking.Services;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;

namespace Soltenor.Presentation.Reports.Builders.Factories.Implementations {
    public abstract class ErrorReportBuilderCreator : ReportBuilderCreator, IErrorReportBuilderCreator
    {
        protected ErrorReportBuilderCreator(IErrorStorage errorStorage)
            : base(errorStorage)
        {
        }
    }
}
