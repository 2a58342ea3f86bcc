using System;

namespace Soltenor.Presentation.Profiles
{
    /// <summary>
    /// A profile that could not be read, neither as written nor after correction; keeps both causes.
    /// </summary>
    public class ProfileCorruptedException : Exception
    {
        public Exception CorrectionException { get; }

        public ProfileCorruptedException(Exception exception, Exception correctionException)
            : base("The profile is corrupted.", exception)
        {
            CorrectionException = correctionException;
        }
    }
}
