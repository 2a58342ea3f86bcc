/*
 * Contract returning the import manager chosen for the given file path.
 */
namespace Soltenor.Terminology.Glossaries.Intefaces
{
    public interface IImportGlossaryFactory
    {
        IImportGlossaryManager GetManager(string path);
    }
}
