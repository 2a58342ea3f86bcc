/*
 * Reader that passes through characters XmlUtils accepts and replaces any other character with the
 * text of a hex character reference, so code 1 becomes the eight characters "&#x0001;". Pending
 * reference characters wait in _entityContent and are handed out one per Read before the stream is
 * read again. Peek mirrors this, and base TextReader bulk reads are built on Read, so they see the
 * same output.
 */
using System.IO;
using System.Text;
using Soltenor.Utilities.Xml;

namespace Soltenor.Core.Utils
{
    public class TextReaderXmlSafe : TextReader
    {
        private readonly StreamReader _internalReader;
        private readonly StringBuilder _entityContent = new StringBuilder();

        public TextReaderXmlSafe(Stream stream, Encoding encoding)
        {
            // The true flag lets a byte order mark override the given encoding.
            _internalReader = new StreamReader(stream, encoding, true);
        }

        public TextReaderXmlSafe(Stream stream)
            : this(stream, Encoding.UTF8)
        {
        }

        public override int Read()
        {
            var content = ReadEntityContent();
            if (content != -1) return content;

            var read = _internalReader.Read();
            if (read == -1) return -1;
            if (XmlUtils.IsXmlAcceptableChar((char)read))
            {
                return read;
            }

            _entityContent.AppendFormat(@"&#x{0:x4};", read);
            return ReadEntityContent();
        }

        private int ReadEntityContent()
        {
            var peek = PeekEntityContent();

            if (peek != -1)
            {
                _entityContent.Remove(0, 1);
            }

            return peek;
        }

        private int PeekEntityContent()
        {
            if (_entityContent.Length == 0) return -1;
            return _entityContent[0];
        }

        public override int Peek()
        {
            var entity = PeekEntityContent();
            if (entity != -1) return entity;
            var peek = _internalReader.Peek();
            if (peek != -1)
            {
                if (XmlUtils.IsXmlAcceptableChar((char)peek))
                {
                    return peek;
                }
                // An unacceptable next character will be read out as a reference starting with
                // '&'.
                return '&';
            }
            return -1;
        }
    }
}
