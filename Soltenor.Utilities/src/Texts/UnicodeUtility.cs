/*
 * Gives display data for a character code: a localized name with fallback to UnicodeHelper, the
 * string value, an Alt or U+ code, and the single-byte code in the default code page.
 */
using System;
using System.Text;
using Soltenor.Utilities.Resources;

namespace Soltenor.Utilities.Texts
{
	public static class UnicodeUtility
	{
		public static string GetLocalizedCharName(int code)
		{
			var key = "u" + code;
			// Code 65 is looked up as key 'u65'. When the resource has no such entry, the name
			// comes from UnicodeHelper instead.
			return Characters.ResourceManager.GetString(key) ?? UnicodeHelper.GetCharName(code);
		}

		public static string GetValue(int code)
		{
			return Char.ConvertFromUtf32(code);
		}

		public static string GetAltCode(int byteCode, int code)
		{
			// For example, byteCode 233 gives 'Alt+0233'. Zero gives the hex form instead, so code
			// 8364 gives 'U+20AC'.
			return byteCode > 0 ? "Alt+0" + byteCode : $"U+{code:X4}";
		}

		public static int GetCode(string text)
		{
			var encoding = Encoding.GetEncoding(
											Encoding.Default.CodePage,
											EncoderFallback.ExceptionFallback,
											DecoderFallback.ExceptionFallback
											);

			try
			{
				var bytes = encoding.GetBytes(text);
				// Returns -1 when the text needs more than one byte, or when the exception
				// fallback throws because a character cannot be encoded.
				return bytes.Length == 1 ? bytes[0] : -1;
			}
			catch (EncoderFallbackException)
			{
				return -1;
			}
		}
	}
}
