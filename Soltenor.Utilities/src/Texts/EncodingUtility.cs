using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;

namespace Soltenor.Utilities.Texts
{
	public static class EncodingUtility
	{
		public static Encoding DetectEncoding(Stream stream, Encoding fallbackEncoding = null)
		{
			// Is stream utf8 or ansi?
			var streamReader = new StreamReader(stream, Encoding.UTF8);
			// Only the first line is checked for the text "UTF-8", e.g. an XML declaration, to
			// choose the upper-case web name.
			var readLine = streamReader.ReadLine();
			var isUtf8 = (readLine ?? string.Empty).Contains("UTF-8");
			// Rewinds because the reader buffered bytes beyond the first line.
			stream.Position = 0;

			var startPosition = stream.Position;
			var data = Enumerable.Repeat(1, 4).Select(i => stream.ReadByte()).Where(i => i >= 0)
				.Select(i => (byte) i).ToArray();
			// Fewer than four bytes cannot be classified, so the fallback is returned and the
			// position restored.
			if (data.Length < 4)
			{
				stream.Position = startPosition;
				return fallbackEncoding;
			}

			// First two bytes as a 16-bit big-endian value, e.g. FF FE becomes 0xfffe.
			int sig = data[0] << 8 | data[1];
			int sig2 = data[2] << 8 | data[3];

			// restore reader
			stream.Position = startPosition;

			switch (sig)
			{
				// UTF-16, BE:
				case 0xfeff:
					 // FE FF 00 00 is a four-byte order this method refuses.
					 if (sig2 == 0)
					 {
					 	throw new FormatException("UCS4_3412 encoding is not supported");
					 }
					 return Encoding.BigEndianUnicode;
				// UTF-16, LE:
				case 0xfffe:
					// FF FE 00 00 is the UTF-32 little-endian mark, so it must be tested before
					// plain UTF-16 LE.
					if (sig2 == 0)
					{
						return Encoding.UTF32;
					}
					return Encoding.Unicode;

				// EBCDIC
				case 0x4c6f:
					if (sig2 == 0xa794)
					{
						throw new FormatException("UnknownEncoding_ebcdic");
					}
					break;
			}

			// Second pass runs only when the first switch did not return or throw.
			switch (sig)
			{
				case 0xefbb:
					// UTF-8
					if ((sig2 & 0xff00) == 0xbf00)
					{
						if (!isUtf8)
						{
							return Encoding.UTF8;
						}
						return new UpperUtf8Encoding(true);							
					}
					break;
				case 0x0000:
					switch (sig2)
					{
						case 0xfeff:
							// UTF-32BE (Byte order: 00 00 FE FF)
							return NoBomEncodings.Utf32BigEndian;
						case 0xfffe:
							// Unusual Byte order - 2143
							throw new FormatException("UCS4_2143");
						// "<" encoded as 00 00 00 3C starts a UTF-32 big-endian file with no mark.
						case 0x003c:
							// UTF-32BE without BOM
							return NoBomEncodings.Utf32BigEndian;
						case 0x3c00:
							// Unusual byte order - 2143
							throw new FormatException("UCS4_2143");
						default:
							break;
					}
					break;
				
				// UTF-16BE without BOM
				case 0x003c:
					if (sig2 == 0)
					{
						throw new FormatException("UCS4_3412");
					}
					return NoBomEncodings.Utf16BigEndian;
				// 3C 00 followed by two zero bytes is "<" in UTF-32 little-endian; otherwise
				// UTF-16 little-endian.
				case 0x3c00:
					if (sig2 != 0)
					{
						return NoBomEncodings.Utf16LittleEndian;
					}
					return NoBomEncodings.Utf32LittleEndian;

				// "<?xm" without BOM
				case 0x3c3f:
					// Plain "<?xm" means an ASCII-compatible file without a mark, read as UTF-8.
					if (sig2 == 0x786d)
					{
						if (!isUtf8)
						{
							return NoBomEncodings.Utf8;
						}
						return new UpperUtf8Encoding(false);

					}
					break;
			}

			return fallbackEncoding;
		}

		public static Encoding DetectInputEncoding(byte[] data)
		{
			// Detection by the Ude charset detector; null when it cannot tell.
			var detector = new Ude.CharsetDetector();
			detector.Feed(data, 0, data.Length);
			detector.DataEnd();
			return detector.Charset == null ? null : Encoding.GetEncoding(detector.Charset);
		}
	}

	[ExcludeFromCodeCoverage]
	internal static class NoBomEncodings
	{
		// BOM term described at Unicode site
		// http://www.unicode.org/faq/utf_bom.html

		/// <summary>
		/// Big endian Unicode without BOM.
		/// </summary>
		public static readonly Encoding Utf16BigEndian = new UnicodeEncoding(bigEndian: true, byteOrderMark: false);

		/// <summary>
		/// Little endian Unicode without BOM.
		/// </summary>
		public static readonly Encoding Utf16LittleEndian = new UnicodeEncoding(bigEndian: false, byteOrderMark: false);

		/// <summary>
		/// Big endian UTF-32 without BOM.
		/// </summary>
		public static readonly Encoding Utf32BigEndian = new UTF32Encoding(bigEndian: true, byteOrderMark: false);

		/// <summary>
		/// Little endian UTF-32 without BOM.
		/// </summary>
		public static readonly Encoding Utf32LittleEndian = new UTF32Encoding(bigEndian: false, byteOrderMark: false);

		public static readonly Encoding Utf8 = new UTF8Encoding(false);
	}
	
	// UTF-8 encoding whose web name is reported in upper case.
	[ExcludeFromCodeCoverage]
	internal class UpperUtf8Encoding : UTF8Encoding
	{
		public UpperUtf8Encoding(bool encoderEmitUtf8Identifier) : base(encoderEmitUtf8Identifier)
		{
		}

		/// <summary>
		/// Only the reported web name changes, e.g. "utf-8" becomes "UTF-8"; encoding itself is
		/// unchanged.
		/// </summary>
		public override string WebName { get { return base.WebName.ToUpper(); }}
	}
}
