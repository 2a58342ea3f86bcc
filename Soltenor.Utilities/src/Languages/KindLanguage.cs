/*
 * Wraps a copy of an existing Language with a LangKind tag, which only the constructor sets
 * because the setter is private.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Soltenor.Utilities.Languages
{
    [DebuggerDisplay("({Id}) {EnglishName}: {Kind}")]
    [ExcludeFromCodeCoverage]
    public class KindLanguage : Language
    {
        public LangKind Kind { get; private set; }

        public KindLanguage(Language language, LangKind kind)
            : base(language)
        {
            Kind = kind;
        }
    }
}
