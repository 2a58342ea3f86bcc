namespace Soltenor.Presentation.Reports.Builders.ReportBuilders.Interfaces
{
    /// <summary>
    /// Builds the report of one kind of checking error; FullReportBuilder merges them.
    /// </summary>
    public interface IErrorReportBuilder : IReportBuilder
    {
    }
}
