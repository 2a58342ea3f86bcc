using System.Data;

namespace Soltenor.Presentation.Reports.Data.ExcelSearchResults
{
    /// <summary>
    /// The rows of the search results report; the template's band reads them as SearchResults.Column.
    /// </summary>
    public class SearchResultsDataTable : DataTable
    {
        public SearchResultsDataTable() : base("SearchResults")
        {
            Columns.Add("FileName", typeof(string));
            Columns.Add("Language", typeof(string));
            Columns.Add("Position", typeof(string));
            Columns.Add("Source", typeof(string));
            Columns.Add("Target", typeof(string));
        }

        public DataRow AddSearchResultsRow(string fileName, string language, string position, string source, string target)
        {
            return Rows.Add(fileName, language, position, source, target);
        }
    }
}
