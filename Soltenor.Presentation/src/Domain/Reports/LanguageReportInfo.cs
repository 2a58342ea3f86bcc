/*
 * Pairs a language name with a TuCount; as a struct it is copied on assignment.
 */
namespace Soltenor.Presentation.Domain.Reports
{
    public struct LanguageReportInfo
    {
        public string Language;
        public int TuCount;
    }
}
