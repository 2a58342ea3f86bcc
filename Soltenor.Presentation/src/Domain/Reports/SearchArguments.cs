/*
 * Carries the search mode plus the source and target query strings and their flags, all as strings
 * that stay null until set.
 */
namespace Soltenor.Presentation.Domain.Reports
{
    public class SearchArguments
    {
        public string SearchMode { get; set; }
        public string SearchSourceQuery { get; set; }
        public string SearchSourceFlags { get; set; }
        public string SearchTargetQuery { get; set; }
        public string SearchTargetFlags { get; set; }
    }
}
