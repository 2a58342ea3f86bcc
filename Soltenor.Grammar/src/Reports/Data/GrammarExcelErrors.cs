/*
 * Defines the table that the grammar report builder fills: thirteen named columns, all strings
 * except Ignored (bool) and Score (int). Rows are added by position, so the column order here must
 * match the order of values in the builder's Rows.Add call.
 */
using System.Data;

namespace Soltenor.Grammar.Reports.Data
{
    /// <summary>
    /// The rows of the grammar report; the template's band reads them as GrammarErrors.Column.
    /// </summary>
    public class GrammarErrorsDataTable : DataTable
    {
        public GrammarErrorsDataTable() : base("GrammarErrors")
        {
            Columns.Add("Text", typeof(string));
            Columns.Add("Description", typeof(string));
            Columns.Add("Suggestions", typeof(string));
            Columns.Add("Source", typeof(string));
            Columns.Add("Target", typeof(string));
            Columns.Add("File", typeof(string));
            Columns.Add("Position", typeof(string));
            Columns.Add("Language", typeof(string));
            Columns.Add("Comment", typeof(string));
            Columns.Add("Protected", typeof(string));
            Columns.Add("Ignored", typeof(bool));
            Columns.Add("Score", typeof(int));
            Columns.Add("Match", typeof(string));
        }
    }
}
