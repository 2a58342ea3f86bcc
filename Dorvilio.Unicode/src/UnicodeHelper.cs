/*
 * Turns an integer code into a character name built from slices of one shared word text. The
 * static constructor runs once before first use and inflates two embedded Deflate resources: the
 * word text and a binary index that maps each code to its (offset, length) slices. GetCharName
 * then joins those slices into the name.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Dorvilio.Unicode
{
	public static class UnicodeHelper
	{
		private const string StringResName = "Dorvilio.Unicode.UnicodeHelper.txt";
		private const string IndexResName = "Dorvilio.Unicode.UnicodeHelper.dat";

		private static readonly string Words;
		private static readonly Dictionary<int, Lexdef[]> Chars;

		public static string GetCharName(int code)
		{
			Lexdef[] lexdefs;
			if (!Chars.TryGetValue(code, out lexdefs))
				return string.Empty;
			// The capacity is every slice's length plus one separator per slice.
			var ret = new StringBuilder(lexdefs.Sum(i => i.Length) + lexdefs.Length);
			foreach (var i in lexdefs)
				ret.Append(Words, i.Idx, i.Length).Append(ret[ret.Length - 1] != '-' ? " " : string.Empty);
			if (ret.Length == 0)
				return string.Empty;
			ret[0] = char.ToUpperInvariant(ret[0]);
			// Drops the last appended character, normally the trailing space.
			--ret.Length;
			return ret.ToString();
		}

		static UnicodeHelper()
		{
			var asm = typeof(UnicodeHelper).Assembly;

			var strm = asm.GetManifestResourceStream(StringResName);
			if (strm == null)
				throw new FileNotFoundException("Resource not found", StringResName);
			using (var rdr = new StreamReader(new DeflateStream(strm, CompressionMode.Decompress)))
				Words = rdr.ReadToEnd();

			strm = asm.GetManifestResourceStream(IndexResName);
			if (strm == null)
				throw new FileNotFoundException("Resource not found", IndexResName);
			using (var br = new BinaryReader(new DeflateStream(strm, CompressionMode.Decompress)))
			{
				var count = br.ReadUInt16();
				Chars = new Dictionary<int, Lexdef[]>(count);
				var code = 0;
				for (var i = 0; i < count; i++)
				{
					var len = br.ReadByte();
					// 0xFF is an escape: an Int32 code follows, then the real slice count.
					// Otherwise the code is the previous one plus one, so after 65 comes 66.
					if (len == 0xFF)
					{
						code = br.ReadInt32();
						len = br.ReadByte();
					}
					var lexdefs = new Lexdef[len];
					for (var j = 0; j < len; j++)
						lexdefs[j] = new Lexdef(br);
					Chars.Add(code, lexdefs);
					++code;
				}
			}
		}

		private struct Lexdef
		{
			/// <summary>
			/// Offset into Words; Length is the slice's character count.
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
