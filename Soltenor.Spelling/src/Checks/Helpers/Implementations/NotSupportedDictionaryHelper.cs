namespace Soltenor.Spelling.Checks.Helpers.Implementations
{
    /// <summary>
    /// Not supported language helper.
    /// </summary>
    internal class NotSupportedDictionaryHelper : FakeDictionaryHelper
    {
        /// <summary>
        /// Exists only as a distinct type, so callers can tell an unsupported language apart by its
        /// type.
        /// </summary>
        public NotSupportedDictionaryHelper() : base() { }
    }
}
