/*
 * Creates an IBlFileLoader from a given FileParameters value.
 */
namespace Soltenor.Core.Data.Files.Services.Interfaces
{
    public interface IBlFileLoaderFactory
    {
        IBlFileLoader Create(FileParameters fileParameters);
    }
}
