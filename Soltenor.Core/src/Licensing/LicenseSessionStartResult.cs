namespace Soltenor.Core.Licensing
{
    /// <summary>
    /// Outcome of a license session start attempt.
    /// </summary>
    public class LicenseSessionStartResult
    {
        /// <summary>
        /// When false, UserMessage holds the text to show the user.
        /// </summary>
        public bool CanWork { get; set; }

        public string UserMessage { get; set; }
    }
}
