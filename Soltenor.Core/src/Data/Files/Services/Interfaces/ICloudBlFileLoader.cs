/*
 * An IBlFileLoader whose FileParameters are supplied through a separate SetFileParameters call.
 */
namespace Soltenor.Core.Data.Files.Services.Interfaces
{
    public interface ICloudBlFileLoader : IBlFileLoader
    {
        void SetFileParameters(FileParameters fileParameters);
    }
}
