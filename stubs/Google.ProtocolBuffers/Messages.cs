// Stand-in for Google.ProtocolBuffers 2.4 lite (protobuf-csharp-port): message and builder bases,
// ByteString, helpers and the RPC interfaces the generated code and the RPC scheme call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Google.ProtocolBuffers
{
    public interface IMessageLite
    {
        bool IsInitialized { get; }
        int SerializedSize { get; }
        void WriteTo(ICodedOutputStream output);
        ByteString ToByteString();
        byte[] ToByteArray();
    }

    public interface IMessageLite<TMessage, TBuilder> : IMessageLite
        where TMessage : IMessageLite<TMessage, TBuilder> where TBuilder : IBuilderLite<TMessage, TBuilder>
    {
    }

    public interface IBuilderLite<TMessage, TBuilder>
        where TMessage : IMessageLite<TMessage, TBuilder> where TBuilder : IBuilderLite<TMessage, TBuilder>
    {
        TBuilder MergeFrom(IMessageLite other);
        TBuilder MergeFrom(ByteString data);
        TMessage Build();
    }

    public abstract class GeneratedMessageLite<TMessage, TBuilder> : IMessageLite<TMessage, TBuilder>
        where TMessage : GeneratedMessageLite<TMessage, TBuilder> where TBuilder : GeneratedBuilderLite<TMessage, TBuilder>
    {
        protected abstract TMessage ThisMessage { get; }
        public abstract TMessage DefaultInstanceForType { get; }
        public abstract TBuilder CreateBuilderForType();
        public abstract TBuilder ToBuilder();
        public abstract bool IsInitialized { get; }
        public abstract int SerializedSize { get; }
        public abstract void WriteTo(ICodedOutputStream output);
        public abstract void PrintTo(TextWriter writer);

        public byte[] ToByteArray()
        {
            var stream = new MemoryStream();
            WriteTo(new CodedOutputStream(stream));
            return stream.ToArray();
        }

        public ByteString ToByteString() => new ByteString(ToByteArray());

        protected static void PrintField(string name, bool hasValue, object value, TextWriter writer)
        {
            // Values are written through their ToString. Strings are neither quoted nor escaped, a
            // ByteString prints its type name, a bool prints True or False, and a nested message
            // is not set in braces. The library's lite PrintField quotes and escapes strings and
            // bytes, writes true or false, and prints nested messages inside braces.
            if (hasValue) writer.WriteLine("{0}: {1}", name, value);
        }

        protected static void PrintField<T>(string name, IList<T> value, TextWriter writer)
        {
            foreach (var item in value) writer.WriteLine("{0}: {1}", name, item);
        }
    }

    public abstract class GeneratedBuilderLite<TMessage, TBuilder> : IBuilderLite<TMessage, TBuilder>
        where TMessage : GeneratedMessageLite<TMessage, TBuilder> where TBuilder : GeneratedBuilderLite<TMessage, TBuilder>
    {
        protected abstract TBuilder ThisBuilder { get; }
        protected abstract TMessage MessageBeingBuilt { get; }
        public abstract bool IsInitialized { get; }
        public abstract TMessage DefaultInstanceForType { get; }
        public abstract TBuilder Clear();
        public abstract TBuilder Clone();
        public abstract TMessage BuildPartial();
        public abstract TBuilder MergeFrom(TMessage other);
        public abstract TBuilder MergeFrom(ICodedInputStream input);
        public abstract TBuilder MergeFrom(ICodedInputStream input, ExtensionRegistry extensionRegistry);

        /// <summary>A message of another type is merged through its wire bytes.</summary>
        public virtual TBuilder MergeFrom(IMessageLite other) => MergeFrom(other.ToByteString());

        public TBuilder MergeFrom(ByteString data) => MergeFrom(data, ExtensionRegistry.Empty);
        public TBuilder MergeFrom(ByteString data, ExtensionRegistry extensionRegistry) => MergeFrom(data.ToByteArray(), extensionRegistry);
        public TBuilder MergeFrom(byte[] data) => MergeFrom(data, ExtensionRegistry.Empty);
        public TBuilder MergeFrom(byte[] data, ExtensionRegistry extensionRegistry) => MergeFrom(new CodedInputStream(data), extensionRegistry);
        public TBuilder MergeFrom(Stream input) => MergeFrom(input, ExtensionRegistry.Empty);

        public TBuilder MergeFrom(Stream input, ExtensionRegistry extensionRegistry)
        {
            var buffer = new MemoryStream();
            input.CopyTo(buffer);
            return MergeFrom(buffer.ToArray(), extensionRegistry);
        }

        public TBuilder MergeDelimitedFrom(Stream input) => MergeDelimitedFrom(input, ExtensionRegistry.Empty);

        public TBuilder MergeDelimitedFrom(Stream input, ExtensionRegistry extensionRegistry)
        {
            int length = (int)CodedInputStream.ReadRawVarint(() => input.ReadByte());
            var data = new byte[length];
            for (int read = 0, n; read < length; read += n)
                if ((n = input.Read(data, read, length - read)) <= 0) throw InvalidProtocolBufferException.Truncated();
            return MergeFrom(data, extensionRegistry);
        }

        public TMessage Build()
        {
            if (!IsInitialized) throw new UninitializedMessageException(typeof(TMessage).Name);
            return BuildPartial();
        }

        public TMessage BuildParsed()
        {
            if (!IsInitialized) throw new InvalidProtocolBufferException("Message missing required fields: " + typeof(TMessage).Name);
            return BuildPartial();
        }

        /// <summary>Lite messages keep no unknown fields: the field is read past and dropped.</summary>
        protected virtual bool ParseUnknownField(ICodedInputStream input, ExtensionRegistry extensionRegistry, uint tag, string fieldName)
        {
            return input.SkipField(tag);
        }
    }

    public sealed class ByteString : IEquatable<ByteString>
    {
        private readonly byte[] _bytes;

        internal ByteString(byte[] bytes) { _bytes = bytes; }

        public static ByteString Empty { get; } = new ByteString(new byte[0]);

        public int Length => _bytes.Length;

        public static ByteString CopyFrom(byte[] bytes) => new ByteString((byte[])bytes.Clone());

        public byte[] ToByteArray() => (byte[])_bytes.Clone();

        internal byte[] Bytes => _bytes;

        /// <summary>
        /// No == operator is declared here, so == between two ByteStrings compares references, as
        /// the null test on this line does. The library's ByteString overloads == and != to compare
        /// contents.
        /// </summary>
        public bool Equals(ByteString other) => other != null && _bytes.SequenceEqual(other._bytes);

        public override bool Equals(object obj) => Equals(obj as ByteString);

        public override int GetHashCode()
        {
            int hash = 23;
            foreach (var b in _bytes) hash = hash * 31 + b;
            return hash;
        }
    }

    public sealed class ExtensionRegistry
    {
        private ExtensionRegistry() { }
        public static ExtensionRegistry Empty { get; } = new ExtensionRegistry();
    }

    public static class WireFormat
    {
        public const int WireTypeVarint = 0, WireTypeFixed64 = 1, WireTypeLengthDelimited = 2,
                         WireTypeStartGroup = 3, WireTypeEndGroup = 4, WireTypeFixed32 = 5;

        public static uint MakeTag(int fieldNumber, int wireType) => (uint)(fieldNumber << 3) | (uint)wireType;

        public static int GetTagWireType(uint tag) => (int)(tag & 7);

        public static bool IsEndGroupTag(uint tag) => GetTagWireType(tag) == WireTypeEndGroup;
    }

    public static class ThrowHelper
    {
        public static void ThrowIfNull(object value, string name)
        {
            if (value == null) throw new ArgumentNullException(name);
        }

        public static Exception CreateMissingMethod(Type serviceType, string methodName)
        {
            return new MissingMethodException(serviceType.FullName, methodName);
        }
    }

    public class InvalidProtocolBufferException : IOException
    {
        public InvalidProtocolBufferException(string message) : base(message) { }

        public static InvalidProtocolBufferException InvalidTag() => new InvalidProtocolBufferException("Protocol message contained an invalid tag (zero).");

        internal static InvalidProtocolBufferException Truncated() => new InvalidProtocolBufferException("The input ended in the middle of a field.");
    }

    public class UninitializedMessageException : Exception
    {
        public UninitializedMessageException(string messageType) : base("Message missing required fields: " + messageType) { }
    }

    public interface IRpcDispatch
    {
        TMessage CallMethod<TMessage, TBuilder>(string method, IMessageLite request, IBuilderLite<TMessage, TBuilder> response)
            where TMessage : IMessageLite<TMessage, TBuilder> where TBuilder : IBuilderLite<TMessage, TBuilder>;
    }

    public interface IRpcServerStub : IDisposable
    {
        IMessageLite CallMethod(string methodName, ICodedInputStream input, ExtensionRegistry registry);
    }
}

namespace Google.ProtocolBuffers.Descriptors
{
    /// <summary>The generated files alias this namespace; lite messages carry no descriptors.</summary>
    internal enum FieldType { }
}
