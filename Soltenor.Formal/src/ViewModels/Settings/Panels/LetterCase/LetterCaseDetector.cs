using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Core.AppSettings.SpecificSettings.Formals;
using Soltenor.Core.Segments;
using Soltenor.Formal.ViewModels.Settings.Detectors;

namespace Soltenor.Formal.ViewModels.Settings.Panels.LetterCase
{
    /// <summary>
    /// Finds target words of a special letter case (an upper-case letter after a lower-case one,
    /// such as "iPhone" or "eBay") that the special letter case list and the exclusions lack.
    /// </summary>
    public class LetterCaseDetector : IDetector<DetectionObject>
    {
        private static readonly Regex SpecialCase = new Regex(@"\b\w*\p{Ll}\p{Lu}\w*\b");
        private readonly LetterCaseSettings _settings;

        public LetterCaseDetector(LetterCaseSettings settings)
        {
            _settings = settings;
        }

        public List<DetectionObject> Detect(IEnumerable<ITranslationUnit> translationUnits)
        {
            var known = new HashSet<string>(_settings.SpecialLetterCaseList.Value.Concat(_settings.Exclusions.Value));
            return translationUnits
                .SelectMany(tu => SpecialCase.Matches(tu.Target.Views.OmitTags.Text).OfType<Match>())
                .Select(m => m.Value)
                .Where(w => !known.Contains(w))
                .GroupBy(w => w)
                .Select(g => new DetectionObject(g.Key, g.Count()))
                .OrderByDescending(x => x.Count)
                .ToList();
        }
    }
}
