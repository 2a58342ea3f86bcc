// Stand-in for Google.ProtocolBuffers 2.4 lite (protobuf-csharp-port): coded input and output
// streams for the protobuf wire format (varints, fixed 32/64, length-delimited, packed repeated).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Google.ProtocolBuffers
{
    public interface ICodedInputStream
    {
        bool ReadTag(out uint fieldTag, out string fieldName);
        bool ReadString(ref string value);
        bool ReadBytes(ref ByteString value);
        bool ReadInt32(ref int value);
        bool ReadBool(ref bool value);
        void ReadStringArray(uint fieldTag, string fieldName, ICollection<string> list);
        void ReadInt32Array(uint fieldTag, string fieldName, ICollection<int> list);
        bool SkipField(uint tag);
    }

    public interface ICodedOutputStream
    {
        void WriteString(int fieldNumber, string fieldName, string value);
        void WriteBytes(int fieldNumber, string fieldName, ByteString value);
        void WriteInt32(int fieldNumber, string fieldName, int value);
        void WriteBool(int fieldNumber, string fieldName, bool value);
        void WriteStringArray(int fieldNumber, string fieldName, IEnumerable<string> list);
        void WriteInt32Array(int fieldNumber, string fieldName, IEnumerable<int> list);
    }

    public sealed class CodedInputStream : ICodedInputStream
    {
        private readonly byte[] _buffer;
        private int _position;

        public CodedInputStream(byte[] buffer) { _buffer = buffer; }

        public bool IsAtEnd => _position >= _buffer.Length;

        private byte ReadByte()
        {
            if (IsAtEnd) throw InvalidProtocolBufferException.Truncated();
            return _buffer[_position++];
        }

        internal static ulong ReadRawVarint(Func<int> next)
        {
            ulong result = 0;
            for (int shift = 0; shift < 64; shift += 7)
            {
                int b = next();
                if (b < 0) throw InvalidProtocolBufferException.Truncated();
                result |= (ulong)(b & 0x7F) << shift;
                if ((b & 0x80) == 0) return result;
            }
            throw new InvalidProtocolBufferException("Protocol message contained a malformed varint.");
        }

        private ulong ReadVarint() => ReadRawVarint(() => ReadByte());

        private byte[] ReadLengthDelimited()
        {
            int length = (int)ReadVarint();
            if (length < 0 || length > _buffer.Length - _position) throw InvalidProtocolBufferException.Truncated();
            var data = new byte[length];
            Buffer.BlockCopy(_buffer, _position, data, 0, length);
            _position += length;
            return data;
        }

        public bool ReadTag(out uint fieldTag, out string fieldName)
        {
            fieldName = null;
            if (IsAtEnd)
            {
                fieldTag = 0;
                return false;
            }
            fieldTag = (uint)ReadVarint();
            if (fieldTag == 0) throw InvalidProtocolBufferException.InvalidTag();
            return true;
        }

        public bool ReadString(ref string value)
        {
            value = Encoding.UTF8.GetString(ReadLengthDelimited());
            return true;
        }

        public bool ReadBytes(ref ByteString value)
        {
            value = new ByteString(ReadLengthDelimited());
            return true;
        }

        public bool ReadInt32(ref int value)
        {
            value = (int)ReadVarint();
            return true;
        }

        public bool ReadBool(ref bool value)
        {
            value = ReadVarint() != 0;
            return true;
        }

        public void ReadStringArray(uint fieldTag, string fieldName, ICollection<string> list)
        {
            string value = null;
            ReadString(ref value);
            list.Add(value);
        }

        /// <summary>Takes one element, or every element of a packed (length-delimited) run.</summary>
        public void ReadInt32Array(uint fieldTag, string fieldName, ICollection<int> list)
        {
            if (WireFormat.GetTagWireType(fieldTag) == WireFormat.WireTypeLengthDelimited)
            {
                var packed = new CodedInputStream(ReadLengthDelimited());
                while (!packed.IsAtEnd) list.Add((int)packed.ReadVarint());
                return;
            }
            int value = 0;
            ReadInt32(ref value);
            list.Add(value);
        }

        public bool SkipField(uint tag)
        {
            switch (WireFormat.GetTagWireType(tag))
            {
                case WireFormat.WireTypeVarint: ReadVarint(); return true;
                case WireFormat.WireTypeFixed64: Skip(8); return true;
                case WireFormat.WireTypeLengthDelimited: ReadLengthDelimited(); return true;
                case WireFormat.WireTypeFixed32: Skip(4); return true;
                case WireFormat.WireTypeEndGroup: return false;
                case WireFormat.WireTypeStartGroup:
                    // The skip ends at the first end-group tag without checking that its field
                    // number matches the start tag, and nested groups recurse with no depth limit.
                    // The library's CodedInputStream throws InvalidProtocolBufferException when
                    // the end tag does not match.
                    while (ReadTag(out uint inner, out _) && SkipField(inner)) { }
                    return true;
                default: throw new InvalidProtocolBufferException("Protocol message tag had invalid wire type.");
            }
        }

        private void Skip(int count)
        {
            if (count > _buffer.Length - _position) throw InvalidProtocolBufferException.Truncated();
            _position += count;
        }
    }

    public sealed class CodedOutputStream : ICodedOutputStream
    {
        private readonly Stream _output;

        /// <summary>
        /// Each byte goes straight to the given stream, with no buffer and no Flush method. The
        /// library's CodedOutputStream is made through CreateInstance, buffers its output, and must
        /// be flushed before the stream holds the message.
        /// </summary>
        public CodedOutputStream(Stream output) { _output = output; }

        private void WriteVarint(ulong value)
        {
            while (value > 0x7F)
            {
                _output.WriteByte((byte)(value & 0x7F | 0x80));
                value >>= 7;
            }
            _output.WriteByte((byte)value);
        }

        private void WriteTag(int fieldNumber, int wireType) => WriteVarint(WireFormat.MakeTag(fieldNumber, wireType));

        private void WriteLengthDelimited(int fieldNumber, byte[] data)
        {
            WriteTag(fieldNumber, WireFormat.WireTypeLengthDelimited);
            WriteVarint((ulong)data.Length);
            _output.Write(data, 0, data.Length);
        }

        public void WriteString(int fieldNumber, string fieldName, string value) => WriteLengthDelimited(fieldNumber, Encoding.UTF8.GetBytes(value));

        public void WriteBytes(int fieldNumber, string fieldName, ByteString value) => WriteLengthDelimited(fieldNumber, value.Bytes);

        /// <summary>A negative int32 is sign-extended to ten bytes, as the wire format says.</summary>
        public void WriteInt32(int fieldNumber, string fieldName, int value)
        {
            WriteTag(fieldNumber, WireFormat.WireTypeVarint);
            WriteVarint((ulong)(long)value);
        }

        public void WriteBool(int fieldNumber, string fieldName, bool value)
        {
            WriteTag(fieldNumber, WireFormat.WireTypeVarint);
            WriteVarint(value ? 1UL : 0UL);
        }

        public void WriteStringArray(int fieldNumber, string fieldName, IEnumerable<string> list)
        {
            foreach (var value in list) WriteString(fieldNumber, fieldName, value);
        }

        public void WriteInt32Array(int fieldNumber, string fieldName, IEnumerable<int> list)
        {
            foreach (var value in list) WriteInt32(fieldNumber, fieldName, value);
        }

        public static int ComputeRawVarintSize(ulong value)
        {
            int size = 1;
            while ((value >>= 7) != 0) size++;
            return size;
        }

        private static int ComputeTagSize(int fieldNumber) => ComputeRawVarintSize(WireFormat.MakeTag(fieldNumber, 0));

        public static int ComputeInt32SizeNoTag(int value) => ComputeRawVarintSize((ulong)(long)value);

        public static int ComputeStringSizeNoTag(string value)
        {
            int length = Encoding.UTF8.GetByteCount(value);
            return ComputeRawVarintSize((ulong)length) + length;
        }

        public static int ComputeInt32Size(int fieldNumber, int value) => ComputeTagSize(fieldNumber) + ComputeInt32SizeNoTag(value);

        public static int ComputeBoolSize(int fieldNumber, bool value) => ComputeTagSize(fieldNumber) + 1;

        public static int ComputeStringSize(int fieldNumber, string value) => ComputeTagSize(fieldNumber) + ComputeStringSizeNoTag(value);

        public static int ComputeBytesSize(int fieldNumber, ByteString value) =>
            ComputeTagSize(fieldNumber) + ComputeRawVarintSize((ulong)value.Length) + value.Length;
    }
}
