
namespace Soltenor.Core.Messages.Settings
{
    /// <summary>
    /// Сообщение о загрузке профиля
    /// </summary>
    public class ProfileLoadedMessage
    {
        /// <summary>
        /// Name of the profile that was just loaded.
        /// </summary>
        public string Name { get; private set; }

        public ProfileLoadedMessage(string name)
        {
            Name = name;
        }
    }
}
