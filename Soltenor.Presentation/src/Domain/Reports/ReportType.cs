/*
 * Report kinds with explicit values starting at 1, so the default value 0 matches no member.
 */
namespace Soltenor.Presentation.Domain.Reports
{
    public enum ReportType
    {
        Common = 1,
        Consistency = 2,
        Terminology = 3,
        Spelling = 4,
        Custom = 5,
        Full = 6,
        Search = 7,
        PendingChanges = 8,
        WordForms = 9,
        Grammar = 10
    }
}
