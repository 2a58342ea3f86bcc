namespace Soltenor.Core.Data.Files.Services.Interfaces
{
    /// <summary>
    /// Saves a file locally and, for a file from a cloud system, uploads it there too.
    /// </summary>
    public interface ICloudBlFileSaver : IBlFileSaver
    {
    }
}
