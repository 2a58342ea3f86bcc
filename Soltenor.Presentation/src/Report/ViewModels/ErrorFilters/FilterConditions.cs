/*
 * Four show flags read by ErrorFilterFactory; they all default to false, which yields all four
 * filters.
 */
namespace Soltenor.Presentation.Report.ViewModels.ErrorFilters
{
    public class FilterConditions
    {
        public bool ShowIgnored { get; set; }

        public bool ShowUnignored { get; set; }

        public bool ShowProtected { get; set; }

        public bool ShowUnprotected { get; set; }
    }
}
