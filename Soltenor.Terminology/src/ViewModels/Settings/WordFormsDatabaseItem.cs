/*
 * Holds the path, display text and default, existence and create-action flags of one word forms
 * database entry, all set once by the constructor; isCreateAction defaults to false.
 */
namespace Soltenor.Terminology.ViewModels.Settings
{
    public class WordFormsDatabaseItem
    {
        public WordFormsDatabaseItem(string path, string display, bool isDefault, bool exists, bool isCreateAction = false)
        {
            Path = path;
            Display = display;
            IsDefault = isDefault;
            Exists = exists;
            IsCreateAction = isCreateAction;
        }

        public string Path { get; }
        public string Display { get; }
        public bool IsDefault { get; }
        public bool Exists { get; }
        public bool IsCreateAction { get; }
    }
}
