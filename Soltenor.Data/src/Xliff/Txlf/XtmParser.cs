/*
 * Recognizes XLIFF documents produced by XTM and turns each translation unit into an XTM-specific
 * unit. The base parser supplies the unit position. ParseTu parses the source and target segments,
 * picks the best match quality from the alt-trans entries, and reads the confirmation flag and the
 * target state attributes.
 */
using System.Linq;
using System.Xml.Linq;
using Soltenor.Core.Segments;
using Soltenor.Data.Formats.Xliff.Default;
using Soltenor.Utilities.Xml;

namespace Soltenor.Data.Formats.Xliff.Txlf;

internal sealed class XtmParser : XliffParser
{
    internal XtmParser(XElement xliff) : base(xliff) { }

    /// <summary>
    /// Accepts the document when any file element has both tool and product-name starting with
    /// "xtm", ignoring case. A missing attribute counts as empty and fails the check.
    /// </summary>
    public static bool IsAcceptable(XElement xliff, string fileName) =>
        xliff.Elements(XliffNames.Default.File).Where(file =>
            (file.GetAttributeValue("tool")         ?? "").StartsWith("xtm", System.StringComparison.OrdinalIgnoreCase) &&
            (file.GetAttributeValue("product-name") ?? "").StartsWith("xtm", System.StringComparison.OrdinalIgnoreCase)).Any();

    protected override ITranslationUnit ParseTu(TuPosition pos)
    {
        var sourceSegment = ParseSegment(pos.Source, pos.OriginalFileName, false);
        var targetSegment = ParseSegment(pos.Target, pos.OriginalFileName, true);
        string? id = XmlUtils.GetAttributeValue(pos.Tu, "id");

        // A trailing percent sign is stripped before parsing, so "95%" gives 95. Values that are
        // missing or cannot be parsed are skipped, and the highest one wins. With no usable
        // alt-trans the result is null, which is stored as 0.
        int? matchQualityPercentage = pos.Tu
            .Elements(XliffNames.Xtm.AltTrans)
            .Select(altTrans => new {
                altTrans,
                mqStr = altTrans.GetAttributeValue(XliffNames.Xtm.MatchQuality) })
            .Select(b => new { 
                b,
                matchQuality = (b.mqStr ?? "").TrimEnd('%') })
            .Select(b => new { 
                b,
                percentage = int.TryParse(b.matchQuality, out int mq) ? (int?)mq : default })
            .Where(b => b.percentage.HasValue)
            .OrderByDescending(b => b.percentage)
            .Select(b => b.percentage)
            .FirstOrDefault();

        // Only the exact string "1" counts as confirmed.
        var confirmed = XmlUtils.GetAttributeValue(pos.Tu, "confirmed") == "1";

        var state          = XmlUtils.GetAttributeValue(pos.Target, "state");
        var stateQualifier = XmlUtils.GetAttributeValue(pos.Target, "state-qualifier");

        return new Formats.Xtm.XtmTranslationUnit(
            sourceSegment,
            targetSegment,
            matchQualityPercentage ?? 0,
            confirmed,
            state,
            stateQualifier,
            id);
    }
}
