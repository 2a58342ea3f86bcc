/*
 * Defines a DataTable named PendingChangesItems with seven typed columns, plus a helper that adds
 * one row per pending change.
 */
using System;
using System.Data;

namespace Soltenor.Presentation.Reports.Data.PendingChanges
{
    /// <summary>
    /// The rows of the pending changes report; the template's band reads them as PendingChangesItems.Column.
    /// </summary>
    public class PendingChangesItemsDataTable : DataTable
    {
        public PendingChangesItemsDataTable() : base("PendingChangesItems")
        {
            Columns.Add("Source", typeof(string));
            Columns.Add("Target", typeof(string));
            Columns.Add("File", typeof(string));
            Columns.Add("Position", typeof(string));
            Columns.Add("LastChange", typeof(DateTime));
            Columns.Add("SavedTarget", typeof(string));
            Columns.Add("Language", typeof(string));
        }

        public DataRow AddPendingChangesItemsRow(string source, string target, string file, string position, DateTime lastChange,
            string savedTarget, string language)
        {
            // Rows.Add takes its values by position, so the argument order must match the order of
            // the columns added in the constructor.
            return Rows.Add(source, target, file, position, lastChange, savedTarget, language);
        }
    }
}
