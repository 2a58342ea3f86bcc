/*
 * Declares a disposable database engine that lists user tables and runs a query string, yielding a
 * disposable row reader.
 */
using System.Collections.Generic;

namespace Soltenor.Utilities.Access
{
    public interface IAccessEngine : global::System.IDisposable
    {
        IEnumerable<string> GetAllUserTables();
        IReader GetData(string query);
    }

    public interface IReader : global::System.IDisposable
    {
        object GetValue(int index);
        bool Read();
    } 
}
