/*
 * Applies a fix through Fix, and exposes the fixed values as a read-only collection along with a
 * preview SegmentViewModel.
 */
using System.Collections.ObjectModel;

namespace Soltenor.Core.Segments.Fixers
{
    public interface IFixer
    {
        ReadOnlyCollection<string> FixedValues { get; }
        SegmentViewModel Preview { get; }
        void Fix();
    }
}
