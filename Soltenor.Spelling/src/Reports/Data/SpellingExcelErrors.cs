/*
 * Defines a typed DataTable for the spelling report: the constructor sets up eleven columns, and
 * the add method fills one row from eleven arguments given in that same order.
 */
using System.Data;

namespace Soltenor.Spelling.Reports.Data.SpellingExcelErrors
{
    /// <summary>
    /// The rows of the spelling report; the template's band reads them as SpellingErrors.Column.
    /// </summary>
    public class SpellingErrorsDataTable : DataTable
    {
        public SpellingErrorsDataTable() : base("SpellingErrors")
        {
            Columns.Add("Word", typeof(string));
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

        public DataRow AddSpellingErrorsRow(string word, string source, string target, string file, string position, string language,
            string comment, string isProtected, bool ignored, int score, string match)
        {
            // Rows.Add matches values to columns by position, so a change to the column order
            // needs the same change to the parameters. Protected is stored as text, while Ignored
            // is a bool and Score an int.
            return Rows.Add(word, source, target, file, position, language, comment, isProtected, ignored, score, match);
        }
    }
}
