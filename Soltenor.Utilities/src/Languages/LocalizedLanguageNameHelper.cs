namespace Soltenor.Utilities.Languages
{
    /// <summary>
    /// Reads a language's display name in the current UI culture from the Languages resources,
    /// keyed "lcid&lt;id&gt;" ("lcid_&lt;n&gt;" for the negative id -n); null when there is none,
    /// so the caller falls back to the English name.
    /// </summary>
    public static class LocalizedLanguageNameHelper
    {
        public static string GetLocalizedName(int id)
        {
            return Resources.Languages.ResourceManager.GetString(("lcid" + id).Replace('-', '_'), Resources.Languages.Culture);
        }

        /// <summary>
        /// The label shown when every language is selected.
        /// </summary>
        public static string AllLanguages()
        {
            return Resources.Languages.ResourceManager.GetString("AllLanguages", Resources.Languages.Culture);
        }
    }
}
