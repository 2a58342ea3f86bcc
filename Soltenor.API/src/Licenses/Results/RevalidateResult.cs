namespace Soltenor.API.Licenses.Results
{
    /// <summary>
    /// Outcome of revalidating an existing key against the license server
    /// (ILicenseApi.RevalidateKey).
    /// </summary>
    public enum RevalidateOutcome
    {
        /// <summary>The key is valid.</summary>
        Valid,
        /// <summary>The key was rejected.</summary>
        Invalid,
        /// <summary>The server reported an error result.</summary>
        Restricted,
        /// <summary>A transport or server failure.</summary>
        NetworkError
    }

    /// <summary>
    /// KeyChanged is separate from Outcome, so a key can change whatever the outcome.
    /// </summary>
    public class RevalidateResult
    {
        /// <summary>The outcome of the revalidation.</summary>
        public RevalidateOutcome Outcome { get; set; }

        /// <summary>True when revalidation resulted in a different key.</summary>
        public bool KeyChanged { get; set; }

        /// <summary>
        /// Text to go with the outcome; nothing here requires it to be set.
        /// </summary>
        public string Message { get; set; }
    }
}
