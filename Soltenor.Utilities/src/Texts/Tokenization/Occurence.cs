/*
 * Holds a start index and text, both set only by the constructor. TokenizedTextSearcher fills them
 * with a match's token position and its joined, padded token texts.
 */
namespace Soltenor.Utilities.Texts.Tokenization
{
	public class Occurence
	{
		public int Index { get; private set; }
		public string Text { get; private set; }

		public Occurence(int index, string text)
		{
			Index = index;
			Text = text;
		}
	}
}
