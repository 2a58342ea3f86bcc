using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Soltenor.Consistency.Reports.Data.ConsistencyExcelErrors
{
    /// <summary>
    /// One row per inconsistency group; the template's band reads them as ConsistencyErrors.Column.
    /// Id numbers the groups, and each of their items carries it as ErrorId.
    /// </summary>
    public class ConsistencyErrorsDataTable : DataTable, IEnumerable<DataRow>
    {
        public ConsistencyErrorsDataTable() : base("ConsistencyErrors")
        {
            var id = Columns.Add("Id", typeof(int));
            id.AutoIncrement = true;
            id.AutoIncrementSeed = 1;
            Columns.Add("Kind", typeof(string));
            Columns.Add("IsSourceInconsistency", typeof(bool));
            Columns.Add("Ignored", typeof(bool));
            Columns.Add("Comment", typeof(string));
            Columns.Add("Score", typeof(int));
        }

        public DataRow AddConsistencyErrorsRow(bool isSourceInconsistency, bool ignored, string comment, int score)
        {
            var kind = isSourceInconsistency ? "Source inconsistency" : "Target inconsistency";
            return Rows.Add(null, kind, isSourceInconsistency, ignored, comment, score);
        }

        public IEnumerator<DataRow> GetEnumerator() => Rows.Cast<DataRow>().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// The segments of each group, read by the template as ConsistencyItems.Column; ErrorId is the
    /// Id of the group's ConsistencyErrors row.
    /// </summary>
    public class ConsistencyItemsDataTable : DataTable
    {
        public ConsistencyItemsDataTable() : base("ConsistencyItems")
        {
            Columns.Add("ErrorId", typeof(int));
            Columns.Add("Source", typeof(string));
            Columns.Add("Target", typeof(string));
            Columns.Add("Files", typeof(string));
            Columns.Add("Protected", typeof(string));
            Columns.Add("Match", typeof(string));
        }

        public DataRow AddConsistencyItemsRow(string source, string target, string files, DataRow parentConsistencyErrorsRow, string isProtected, string match)
        {
            return Rows.Add(parentConsistencyErrorsRow["Id"], source, target, files, isProtected, match);
        }
    }
}
