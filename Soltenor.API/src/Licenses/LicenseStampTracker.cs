namespace Soltenor.API.Licenses
{
    /// <summary>
    /// Holds the most recently observed license-change stamp and reports
    /// whether a newly observed stamp differs from it.
    /// </summary>
    public sealed class LicenseStampTracker
    {
        /// <summary>
        /// One lock guards every read and write of _stamp, so Accept and Observe do not interleave.
        /// </summary>
        readonly object _sync = new object();
        long? _stamp;

        /// <summary>May be null when no stamp has been received yet.</summary>
        public long? Current
        {
            get { lock (_sync) { return _stamp; } }
        }

        /// <summary>Records the given stamp. A null stamp is ignored rather
        /// than clearing a previously recorded one.</summary>
        public void Accept(long? stamp)
        {
            if (!stamp.HasValue)
            {
                return;
            }

            lock (_sync)
            {
                _stamp = stamp;
            }
        }

        /// <summary>
        /// Compares a newly observed stamp against the one held. Returns true
        /// when the stamp changed. A null stamp returns false; the first stamp
        /// observed is stored and returns false. The held stamp is otherwise
        /// left untouched.
        /// </summary>
        public bool Observe(long? stamp)
        {
            // A missing stamp can never signal a change and never overwrites the held one.
            if (!stamp.HasValue)
            {
                return false;
            }

            lock (_sync)
            {
                // The first stamp only sets the baseline; with nothing to compare against it is
                // not counted as a change.
                if (!_stamp.HasValue)
                {
                    _stamp = stamp;
                    return false;
                }

                // The stamp is not updated here, so the same differing stamp keeps returning true
                // until Accept records it.
                return _stamp.Value != stamp.Value;
            }
        }
    }
}
