/*
 * Shared character and token tables that the Formal checks match against: apostrophe and quote
 * variants, number punctuation, number signs and brackets. Some characters appear in several
 * tables; the straight apostrophe, for example, is an apostrophe, a quote and a digit group
 * separator.
 */
namespace Soltenor.Formal.Common
{
    public static class Characters
    {
        public static readonly char[] Apostrophes = { '\'', '‘', '’', '`', 'ʹ', 'ʼ', 'ˈ', '′', '❛', '❜', '‛', 'ꞌ' };

        public static readonly char[] Quotes = { '"', '\'', '«', '»', '‘', '’', '‚', '“', '”', '„', '‹', '›', '「', '」', '《', '》', '『', '』' };

        public static readonly char[] ApostrophesThatCanBeQuotes = { '\'', '’', '‘', '‛' };

        public static readonly char[] DecimalSeparators = { '.', ',' };

        public static readonly char[] DigitGroupSeparators = { '\u00a0', ' ', '\0', '.', ',', '\'', '،' };

        public static readonly char[] NumberRanges = { '-', '–', '−', '—', '~', '～', 'à' };

        public static readonly string[] NumberSigns = { "#", "№", "nr.", "nr", "Nro", "n°", "Nr.", "Νο.", "No.", "Αρ.", "N°", "N.", "Nº", "n.º", "N.º" };

        public static readonly char[] Brackets = { '[', ']', '(', ')', '{', '}', '（', '）' };
    }
}
