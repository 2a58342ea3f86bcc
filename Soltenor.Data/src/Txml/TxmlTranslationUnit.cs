using Soltenor.Core.Segments;

namespace Soltenor.Data.Formats.Txml
{
	/// <summary>
	/// A TXML segment; its match percent is the target's score.
	/// </summary>
	internal class TxmlTranslationUnit : TranslationUnit
	{
		public TxmlTranslationUnit(ISegment source, ISegment target, int matchPercent, string id) : base(source, target, matchPercent, id) { }
	}
}
