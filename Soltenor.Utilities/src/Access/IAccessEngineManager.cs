/*
 * Reports whether the engine is installed and opens an engine for a named database.
 */
namespace Soltenor.Utilities.Access
{
    public interface IAccessEngineManager
    {
        bool IsInstalled { get; }
        IAccessEngine Create(string database);
    }
}
