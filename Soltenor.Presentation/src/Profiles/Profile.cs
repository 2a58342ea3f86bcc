namespace Soltenor.Presentation.Profiles
{
    /// <summary>
    /// A recently used profile, identified by its file path; Name is the file name without its extension.
    /// </summary>
    public class Profile
    {
        public string Name { get; private set; }

        public string Path { get; private set; }

        public Profile(string profilePath)
        {
            Path = profilePath;
            Name = Pri.LongPath.Path.GetFileNameWithoutExtension(profilePath);
        }
    }
}
