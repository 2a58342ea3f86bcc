namespace Soltenor.Data.Formats.Ttx
{
	using Soltenor.Core.Segments;

	/// <summary>
	/// A TTX unit; IsXu tells a unit pretranslated from a translation memory (Origin="xu").
	/// </summary>
	internal class TtxTranslationUnit : TranslationUnit
	{
		public bool IsXu { get; private set; }

		public TtxTranslationUnit( ISegment source, ISegment target, int matchPercent, bool isXu )
			: base( source, target, matchPercent )
		{
			this.IsXu = isXu;
		}
	}
}
