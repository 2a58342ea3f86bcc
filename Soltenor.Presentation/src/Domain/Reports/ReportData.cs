/*
 * Holds the tables and named variables that are handed to a report. Both collections exist from
 * construction and cannot be replaced, only filled.
 */
using System.Collections.Generic;
using System.Data;

namespace Soltenor.Presentation.Domain.Reports
{
    public class ReportData
    {
        public List<DataTable> Tables { get; private set; }
        public Dictionary<string, object> Variables { get; private set; }
        
        public ReportData()
        {
            Tables = new List<DataTable>();
            Variables = new Dictionary<string, object>();
        }
    }
}
