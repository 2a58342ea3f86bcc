/*
 * Data table holding one row per formal check error for the Excel report; its name, CommonErrors,
 * is what the template's band binds to.
 */
using System.Data;

namespace Soltenor.Formal.Reports.Data.ExcelCommonErrors
{
    /// <summary>
    /// The rows of the formal checks report; the template's band reads them as CommonErrors.Column.
    /// </summary>
    public class CommonErrorsDataTable : DataTable
    {
        /// <summary>
        /// Values are added by position, so a new column must go in the same place here and in
        /// AddCommonErrorsRow's parameters.
        /// </summary>
        public CommonErrorsDataTable() : base("CommonErrors")
        {
            Columns.Add("Kind", typeof(string));
            Columns.Add("Source", typeof(string));
            Columns.Add("Target", typeof(string));
            Columns.Add("File", typeof(string));
            Columns.Add("Position", typeof(string));
            Columns.Add("Language", typeof(string));
            Columns.Add("Comment", typeof(string));
            Columns.Add("Protected", typeof(string));
            // Ignored and Score are the only non-string columns; Protected is kept as text.
            Columns.Add("Ignored", typeof(bool));
            Columns.Add("Score", typeof(int));
            Columns.Add("Match", typeof(string));
        }

        public DataRow AddCommonErrorsRow(string kind, string source, string target, string file, string position, string language,
            string comment, string isProtected, bool ignored, int score, string match)
        {
            return Rows.Add(kind, source, target, file, position, language, comment, isProtected, ignored, score, match);
        }
    }
}
