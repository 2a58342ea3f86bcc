using System.Collections.Generic;

namespace Soltenor.Core.Domain.XlsFiles.Interfaces
{
    public interface IXlsRowReader
    {
        /// <summary>
        /// Reads each row as a string array, reading at most maxColumns columns.
        /// </summary>
        List<string[]> ReadRows(string path, int maxColumns);
    }
}
