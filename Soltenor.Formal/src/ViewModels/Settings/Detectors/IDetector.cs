/*
 * Declares a detector that scans translation units and returns the detection objects of type T it
 * finds.
 */
using System.Collections.Generic;

using Soltenor.Core.Segments;

namespace Soltenor.Formal.ViewModels.Settings.Detectors
{
    public interface IDetector<T> where T : DetectionObject
    {
        List<T> Detect(IEnumerable<ITranslationUnit> translationUnits);
    }
}
