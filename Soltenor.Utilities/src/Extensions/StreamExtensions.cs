using System.IO;
using System.Text;

namespace Soltenor.Utilities.Extensions
{
    /// <summary>
    /// The stream extensions.
    /// </summary>
    public static class StreamExtensions
    {
        /// <summary>
        /// The convert to string.
        /// </summary>
        /// <param name="stream">
        /// The stream.
        /// </param>
        /// <returns>
        /// The converted String.
        /// </returns>
        public static string ReadToString(this Stream stream)
        {
            // Disposing the reader also disposes the passed stream, so the caller must not use it
            // afterwards; reading starts at the stream's current position.
            using (var streamReader = new StreamReader(stream, Encoding.UTF8))
            {
                return streamReader.ReadToEnd();
            }
        }

        public static Stream ToStream(this string text)
        {
            // The caller owns the returned stream; it holds the UTF-8 bytes of the text and a null
            // text throws.
            return new MemoryStream(Encoding.UTF8.GetBytes(text));
        }
    }
}
