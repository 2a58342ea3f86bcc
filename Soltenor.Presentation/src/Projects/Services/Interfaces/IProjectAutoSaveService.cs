namespace Soltenor.Presentation.Projects.Services.Interfaces
{
    /// <summary>
    /// Announces, while auto-save is on, that the auto-save interval has elapsed.
    /// </summary>
    public interface IProjectAutoSaveService
    {
    }
}
