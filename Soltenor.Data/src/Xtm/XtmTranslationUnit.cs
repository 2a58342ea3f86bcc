using Soltenor.Core.Segments;

namespace Soltenor.Data.Formats.Xtm
{
    /// <summary>
    /// An XTM unit: its confirmation and the target's state, which the XTM protection rule reads.
    /// </summary>
    internal class XtmTranslationUnit : TranslationUnit
    {
        public bool Confirmed { get; }
        public string State { get; }
        public string StateQualifier { get; }

        public XtmTranslationUnit(ISegment source, ISegment target, int matchPercent, bool confirmed, string state, string stateQualifier, string id)
            : base(source, target, matchPercent, id)
        {
            Confirmed = confirmed;
            State = state;
            StateQualifier = stateQualifier;
        }
    }
}
