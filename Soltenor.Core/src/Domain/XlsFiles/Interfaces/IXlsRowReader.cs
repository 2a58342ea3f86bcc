using System.Collections.Generic;

namespace Soltenor.Core.Domain.XlsFiles.Interfaces
{
    public interface IXlsRowReader
    {
        /// <summary>
        /// Reads each row as a string array, reading at most maxColumns columns; rowNumbers, when
        /// given, receives the 1-based sheet row each returned row was read from.
        /// </summary>
        List<string[]> ReadRows(string path, int maxColumns, List<int> rowNumbers = null);
    }
}
