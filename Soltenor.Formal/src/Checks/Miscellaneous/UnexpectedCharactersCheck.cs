/*
 * Reports target characters that fall outside the target culture's alphabet. Ranges found by the
 * Corrupted regex are always reported, while the per-character scan runs only when the alphabet is
 * non-empty. Surrogate pairs are tested as one code point against the alphabet alone. Single
 * characters pass if they are in the ignore list or in the alphabet.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.AppSettings.SpecificSettings.CultureDependent;
using Soltenor.Core.AppSettings.SpecificSettings.Formals;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Extensions;
using Soltenor.Core.Segments;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.Miscellaneous
{
    class UnexpectedCharactersCheck : BaseCheck
    {
        /// <summary>
        /// A fixed set of symbols that is always ignored, joined with the user's own list.
        /// </summary>
        private const string AlwaysIgnoredChars = "\\\"'-+=*#@$%^&()~/|<>™×°©±®¹²³№℃①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮ª¶§¦^¡¢¤£¥ªº‰℗¼½¾⅓⅔⅛⅜⅝⅞♦♥♣♠♂♀♪♫☻☺◦€Ω∞∑∏∂∫∩∀∃∅∇∈∉∋∝∠∪∴≅⊂⊃⊕⊗⊥";
        private readonly List<char> _ignoredChars;
        private readonly List<AlphabetCharSet> _alphabet;

        public UnexpectedCharactersCheck(MiscellaneousSettings settings, CultureSpecificSettings cultureSettings)
        {
            _alphabet = cultureSettings.Alphabets.Alphabet.Value;
            var ignoredChars = settings.UnexpectedCharactersIgnoresList.Value ?? string.Empty;
            // Spaces in the user's list are dropped, so the list can be written space-separated; a
            // null setting adds nothing.
            _ignoredChars = (AlwaysIgnoredChars + ignoredChars.Replace(" ", "")).ToList();
        }

        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            var segmentView = unit.Target.Views.OmitTags;
            // The same list also collects the scan's hits, so one error covers both sources.
            var corrupted = segmentView.GetRanges(RegexUtils.Characters.Corrupted);
            if (_alphabet.Any())
            {
                for (var i = 0; i < segmentView.Text.Length;)
                {
                    var segmentTextCharacter = segmentView.Text[i];
                    // A high surrogate in the last position has no partner, so it falls to the
                    // single-character branch, as does a lone low surrogate.
                    if (char.IsHighSurrogate(segmentTextCharacter) && i + 1 != segmentView.Text.Length)
                    {
                        var segmentTextNextCharacter = segmentView.Text[i + 1];
                        var validSurrogatePair = _alphabet.Include(new AlphabetCharSet(char.ConvertToUtf32(segmentTextCharacter, segmentTextNextCharacter)));
                        if (!validSurrogatePair)
                        {
                            // bad surrogate pair, ignoring for especific characters and ranges
                            corrupted.Add(segmentView.GetRange(i, 2));
                        }
                        // Both halves are consumed so that the low surrogate is not tested again
                        // on its own.
                        i += 2;
                    }
                    else
                    {
                        if (!segmentTextCharacter.IsCommonChar(_ignoredChars) && !_alphabet.Include(new AlphabetCharSet(segmentTextCharacter)))
                        {
                            // normal char, ignoring for especific characters and ranges, adding for alphabet control
                            corrupted.Add(segmentView.GetRange(i, 1));
                        }

                        i++;
                    }
                }
            }

            if (corrupted.Any())
            {
                yield return CheckErrorFactory.CreateCommon(ErrorKind.Formal.Miscellaneous.UnexpectedCharacters, unit, null, corrupted);
            }
        }       
    }
}
