namespace Soltenor.Presentation.Reports.Builders.Factories.Interfaces
{
    /// <summary>
    /// Creates the builder of one error report; FullReportBuilderCreator imports all of them as its parts.
    /// </summary>
    public interface IErrorReportBuilderCreator : IReportBuilderCreator
    {
    }
}
