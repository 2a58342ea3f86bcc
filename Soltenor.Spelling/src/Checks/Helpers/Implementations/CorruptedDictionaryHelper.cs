/*
 * A dictionary helper that keeps every no-op behavior of FakeDictionaryHelper unchanged.
 */
using Soltenor.Spelling.Checks.Helpers.Interfaces;

namespace Soltenor.Spelling.Checks.Helpers.Implementations
{
    internal class CorruptedDictionaryHelper : FakeDictionaryHelper
    {
        public CorruptedDictionaryHelper() { }
    }
}
