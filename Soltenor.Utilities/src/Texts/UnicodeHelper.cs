/*
 * Looks up character names from two deflate-compressed embedded resources, which the static
 * constructor loads once. One is a string of name words, and the other is a binary index mapping
 * each code to a list of word slices. GetCharName joins those slices back into a name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Soltenor.Utilities.Texts
{
	public static class UnicodeHelper
	{
		private const string StringResName = "Soltenor.Utilities.Texts.UnicodeHelper.txt";
		private const string IndexResName = "Soltenor.Utilities.Texts.UnicodeHelper.dat";

		private static readonly string Words;
		private static readonly Dictionary<int, Lexdef[]> Chars;

		public static string GetCharName(int code)
		{
			Lexdef[] wordref;
			if (!Chars.TryGetValue(code, out wordref))
			{
				return string.Empty;
			}

			// Words are joined with spaces, except after a word ending in a hyphen. The final char
			// is then dropped and the first letter capitalized, so slices 'latin' and 'capital'
			// give 'Latin capital'.
			var sb = new StringBuilder(wordref.Sum(i => i.Length) + wordref.Length);
			foreach (var wordpos in wordref)
			{
				sb.Append(Words, wordpos.Idx, wordpos.Length)
					.Append(sb[sb.Length - 1] != '-' ? " " : string.Empty);
			}

			if (sb.Length == 0)
			{
				return string.Empty;
			}

			sb[0] = char.ToUpperInvariant(sb[0]);
			sb.Length--;

			return sb.ToString();
		}

		static UnicodeHelper()
		{
			var asm = Assembly.GetExecutingAssembly();

			// A missing resource throws here, which makes every later use of the class fail.
			using (var reader = new StreamReader(new DeflateStream(asm.GetManifestResourceStream(StringResName) ??
																   // ReSharper disable once PossibleNullReferenceException
																   throw new FileNotFoundException("Resource not found",
																															StringResName),
																	CompressionMode.Decompress)))
			{
				Words = reader.ReadToEnd();
			}

			using (var reader = new BinaryReader(new DeflateStream(asm.GetManifestResourceStream(IndexResName) ??
																   // ReSharper disable once PossibleNullReferenceException
																   throw new FileNotFoundException("Resource not found",
																															IndexResName),
																	CompressionMode.Decompress)))
			{
				// The index starts with an unsigned 16-bit entry count. Codes run consecutively
				// from 0, one per entry.
				var ccount = reader.ReadUInt16();
				Chars = new Dictionary<int, Lexdef[]>(ccount);

				var curcode = 0;

				for (var i = 0; i < ccount; i++)
				{
					var codeinc = reader.ReadByte();
					// A 255 byte is not a count. It is a marker followed by a 32-bit code to jump
					// to and then the real count, so counts run from 0 to 254.
					if (codeinc == 255)
					{
						curcode = reader.ReadInt32();
						codeinc = reader.ReadByte();
					}
					var wordcount = codeinc;
					var wordref = new Lexdef[wordcount];
					for (var j = 0; j < wordcount; j++)
					{
						wordref[j] = new Lexdef(reader);
					}
					Chars.Add(curcode, wordref);
					curcode++;
				}
			}
		}

		private struct Lexdef
		{
			/// <summary>
			/// The offset into Words and the slice length in chars, read as a 16-bit and an 8-bit
			/// value.
			/// </summary>
			public readonly ushort Idx;
			public readonly byte Length;

			public Lexdef(BinaryReader br)
			{
				Idx = br.ReadUInt16();
				Length = br.ReadByte();
			}
		}
	}
}
