/*
 * Defines a typed DataTable for the terminology report, nested in a static class. The constructor
 * sets up fifteen columns, and the add method fills one row from fifteen arguments given in that
 * order.
 */
using System.Data;

namespace Soltenor.Terminology.Reports.Data
{
    public static class TerminologyExcelErrors
    {
        /// <summary>
        /// The rows of the terminology report; the template's band reads them as TerminologyErrors.Column.
        /// </summary>
        public class TerminologyErrorsDataTable : DataTable
        {
            public TerminologyErrorsDataTable() : base("TerminologyErrors")
            {
                // Apart from Term and Translations in front, and Glossary, Kind and Notes, the
                // columns follow the order of the spelling report table.
                Columns.Add("Term", typeof(string));
                Columns.Add("Translations", typeof(string));
                Columns.Add("Source", typeof(string));
                Columns.Add("Target", typeof(string));
                Columns.Add("File", typeof(string));
                Columns.Add("Position", typeof(string));
                Columns.Add("Language", typeof(string));
                Columns.Add("Comment", typeof(string));
                Columns.Add("Protected", typeof(string));
                Columns.Add("Ignored", typeof(bool));
                Columns.Add("Glossary", typeof(string));
                Columns.Add("Kind", typeof(string));
                Columns.Add("Score", typeof(int));
                Columns.Add("Match", typeof(string));
                Columns.Add("Notes", typeof(string));
            }

            public DataRow AddTerminologyErrorsRow(string term, string translations, string source, string target, string file, string position,
                string language, string comment, string isProtected, bool ignored, string glossary, string kind, int score, string match, string notes)
            {
                // Values are matched to columns by position, so any change to the column order
                // needs the same change to the parameters; otherwise values end up in the wrong
                // column.
                return Rows.Add(term, translations, source, target, file, position, language, comment, isProtected, ignored, glossary, kind, score, match, notes);
            }
        }
    }
}
