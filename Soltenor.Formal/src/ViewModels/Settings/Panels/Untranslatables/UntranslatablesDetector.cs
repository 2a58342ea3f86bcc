/*
 * Compares each translation unit's tag-free source and target through the tokenization service,
 * and collects source words that appear unchanged among the target's tokens. The per-text Detect
 * walks the source tokens in order and joins adjacent hits into one phrase. The per-unit Detect
 * runs it over every unit with a non-empty target, counts identical phrases, and orders them by
 * count, highest first.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.AppSettings.SpecificSettings.Formals;
using Soltenor.Core.Segments;
using Soltenor.Core.Services;
using Soltenor.Formal.ViewModels.Settings.Detectors;
using Soltenor.Utilities.Languages;

namespace Soltenor.Formal.ViewModels.Settings.Panels.Untranslatables
{
    /// <summary>
    /// Finds source words that stand unchanged in the target: runs of consecutive source words
    /// with letters that the target also holds. Words already in the untranslatables list are not
    /// reported.
    /// </summary>
    public class UntranslatablesDetector : IDetector<DetectionObject>
    {
        private readonly UntranslatablesSettings _settings;
        private readonly ITokenizationService _tokenizationService;

        public UntranslatablesDetector(UntranslatablesSettings settings, ITokenizationService tokenizationService)
        {
            _settings = settings;
            _tokenizationService = tokenizationService;
        }

        public IEnumerable<string> Detect(string sourceText, Language sourceLanguage, string targetText, Language targetLanguage)
        {
            // Target tokens go into a set, so a source word counts as present wherever it stands
            // in the target and however often; the default string comparer makes the match exact
            // and case-sensitive.
            var targetWords = new HashSet<string>(_tokenizationService.Tokenize(targetLanguage, targetText).Select(t => t.Text));
            var known = new HashSet<string>(_settings.UntranslatablesList.Value.Where(x => !string.IsNullOrEmpty(x)));
            var run = new List<string>();
            // Tokens with no letter or digit are filtered out before the loop, so they neither end
            // a run nor appear in one.
            foreach (var token in _tokenizationService.Tokenize(sourceLanguage, sourceText).Where(t => t.Text.Any(char.IsLetterOrDigit)))
            {
                // A digit-only token such as "42" fails the letter test and ends the current run,
                // as does a word missing from the target or one already in the untranslatables
                // list.
                if (token.Text.Any(char.IsLetter) && targetWords.Contains(token.Text) && !known.Contains(token.Text))
                {
                    run.Add(token.Text);
                    continue;
                }
                if (run.Count > 0) yield return string.Join(" ", run);
                run.Clear();
            }
            // The loop emits a run only when a later token breaks it, so a run that reaches the
            // end of the source is flushed here.
            if (run.Count > 0) yield return string.Join(" ", run);
        }

        public List<DetectionObject> Detect(IEnumerable<ITranslationUnit> translationUnits)
        {
            return translationUnits
                .Where(tu => !tu.Target.IsEmpty)
                .SelectMany(tu => Detect(tu.Source.Views.OmitTags.Text, tu.Languages.Source, tu.Target.Views.OmitTags.Text, tu.Languages.Target))
                .GroupBy(x => x)
                .Select(g => new DetectionObject(g.Key, g.Count()))
                .OrderByDescending(x => x.Count)
                .ToList();
        }
    }
}
