/*
 * Builds a translation unit from an SDL XLIFF segment element by reading its match percent,
 * confirmation status, lock flag and match-origin attributes, then passing the derived values to
 * the private constructor.
 */
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Soltenor.Core.Segments;
using Soltenor.Data.Formats.Xliff.Default;

namespace Soltenor.Data.Formats.Xliff.Sdl
{
    internal class SdlXliffTranslationUnit : TranslationUnit
    {
        public bool Locked { get; private set; }

        public bool ContextMatch { get; private set; }

        public bool PerfectMatch { get; private set; }

        /// <summary>
        /// The label passed to the base prefers "PM" over "CM", so a unit that is both a perfect
        /// and a context match is labelled "PM".
        /// </summary>
        private SdlXliffTranslationUnit(
            ISegment source,
            ISegment target,
            int matchPercent,
            string status,
            bool locked,
            bool contextMatch,
            bool perfectMatch,
            string id)
            : base(source, target, matchPercent, id, perfectMatch ? "PM" : contextMatch ? "CM" : null)
        {
            this.Status = status;
            this.Locked = locked;
            this.ContextMatch = contextMatch;
            this.PerfectMatch = perfectMatch;
        }

        /// <summary>
        /// Call after segments content processing has been completed
        /// </summary>
        public static SdlXliffTranslationUnit WithMetadata(ISegment source,
            ISegment target,
            XElement sdlSeg,
            string id)
        {
            // A missing percent becomes 0; NumberStyles.None accepts only digits, so a value such
            // as "95.5" or " 95" makes int.Parse throw.
            var matchPercent = sdlSeg.GetAttributeValue(XliffNames.SdlPercent,
                s => s == null ? 0 : int.Parse(s, NumberStyles.None), 0);

            var status = sdlSeg.GetAttributeValue(XliffNames.SdlConf, string.Empty);

            // The lock attribute counts when present, whatever its value.
            var locked = sdlSeg.GetAttributeValue(XliffNames.SdlLocked, s => s != null, false);

            // A 99 percent unit whose text match is "SourceAndTarget" is still not a context
            // match.
            var contextMatch = matchPercent == 100 &&
                               sdlSeg.GetAttributeValue(XliffNames.SdlTextMatch, s => s == "SourceAndTarget", false);

            // The unit's own origin system or any previous-origin child marked "Perfect Match"
            // makes it a perfect match; the null check keeps Elements from being called on a
            // missing segment.
            var perfectMatch = sdlSeg.GetAttributeValue(XliffNames.SdlOriginSystem, s => s == "Perfect Match", false) ||
                               (sdlSeg != null && sdlSeg.Elements(XliffNames.SdlPrevOrigin)
                                    .Any(e => e.GetAttributeValue(XliffNames.SdlOriginSystem,
                                                  s => s == "Perfect Match", false)));

            return new SdlXliffTranslationUnit(source, target, matchPercent, status, locked, contextMatch, perfectMatch, id);
        }

    }
}
