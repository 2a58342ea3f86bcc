namespace Soltenor.Core.Segments.Views
{
    /// <summary>
    /// Views built on request with their own culture and case options.
    /// </summary>
    public enum ViewType
    {
        /// <summary>Text without tags, as sent to a spell checker.</summary>
        XmlEncode,
        /// <summary>Text with tags as spaces, compared case-sensitively or not.</summary>
        CharacterCaseInsensitive,
        /// <summary>The whole text, tags included.</summary>
        OriginalText
    }
}
