/*
 * Wraps translation units, a language pair and a file name as a BlFile, and also keeps the path of
 * a settings file.
 */
namespace Soltenor.Data.Formats.Ttx
{
	using System.Collections.Generic;
	using Soltenor.Core.Data.Files.BlFiles.Implementations;
	using Soltenor.Core.Segments;
	using Soltenor.Utilities.Languages;

	public class TtxFile : BlFile
	{
		public string SettingsFilePath
		{
			get;
			private set;
		}


		/// <summary>
		/// The cast works only because the array's element type is usable as ITranslationUnit; the
		/// resulting list keeps the array's fixed size.
		/// </summary>
		public TtxFile( TranslationUnit[] tus, LanguagePair codes, string fullName, string settingsPath )
			: base( fullName, (IList<ITranslationUnit>)tus, codes )
		{
			this.SettingsFilePath = settingsPath;
		}

	}
}
