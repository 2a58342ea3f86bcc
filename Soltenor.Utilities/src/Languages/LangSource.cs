/*
 * Immutable carrier of raw language data (numeric id, code, English name, direction flag and
 * optional three-letter code) that Language's LangSource constructor copies, except the direction
 * flag, into a culture-backed language.
 */
namespace Soltenor.Utilities.Languages
{
    public class LangSource
    {
        public int Lcid { get; private set; }
        public string Code { get; private set; }
        public string Name { get; private set; }
        public bool RightToLeft { get; private set; }
        public string ThreeLetterCode { get; private set; }

        public LangSource(int lcid, string code, string name, bool rightToLeft, string threeLetterCode = null)
        {
            Lcid = lcid;
            Code = code;
            Name = name;
            RightToLeft = rightToLeft;
            ThreeLetterCode = threeLetterCode;
        }
    }
}
