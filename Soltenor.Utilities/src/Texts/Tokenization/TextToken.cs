/*
 * A piece of text with its start index and a length that may differ from the text's own length.
 */
namespace Soltenor.Utilities.Texts.Tokenization
{
	public class TextToken
	{
		public string Text { get; private set; }
		public int Index { get; private set; }
		public int Length { get; private set; }

		public TextToken(int index, string text) : this(index, text, text.Length)
		{
		}

		public TextToken(int index, string text, int length)
		{
			Text = text;
			Index = index;
			Length = length;
		}

		/// <summary>
		/// True when this token starts inside the given token's span. For example, a span starting
		/// at 5 with length 3 contains starts 5 to 7 but not 8.
		/// </summary>
		public bool IsSubToken(TextToken token)
		{
			return (token.Index <= Index && Index < token.Index + token.Length);
		}
	}
}
