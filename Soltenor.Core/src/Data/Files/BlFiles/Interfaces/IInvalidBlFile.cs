/*
 * An IBlFile variant that adds a read-only ErrorMessage string.
 */
namespace Soltenor.Core.Data.Files.BlFiles.Interfaces
{
    public interface IInvalidBlFile : IBlFile
    {
        string ErrorMessage { get; }
    }
}
