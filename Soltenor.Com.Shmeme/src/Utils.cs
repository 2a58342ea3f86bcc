/*
 * Frames Packet messages on a pipe as a four-byte length prefix followed by the serialized bytes,
 * moved in chunks of at most 2048 bytes. WritePacket and ReadPacket mirror each other, so both
 * ends of a pipe must use them as a pair. Exceptions are turned into BinaryFormatter bytes and
 * back, and the binder decides which types the reverse step may resolve.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Soltenor.Com.Shmeme
{
    internal static class Utils
    {
        private const int BufferSize = 2048;

        internal static Packet ReadPacket(PipeStream stream)
        {
            // Reads the four-byte length prefix that WritePacket writes.
            int length = new BinaryReader(stream).ReadInt32();
            byte[] pack = new byte[length];

            for (int i = 0; i < length; )
            {
                // Example: a length of 5000 asks for 2048, 2048, then 904 bytes, with more rounds
                // if Read returns fewer.
                int buffersize = length - i;
                if (buffersize > BufferSize) buffersize = BufferSize;

                int read = stream.Read(pack, i, buffersize);
                if (read <= 0) break;
                i += read;
            }

            return Packet.ParseFrom(pack);
        }

        internal static void WritePacket(PipeStream pipe, Packet packet)
        {
            // The prefix is SerializedSize, so it must equal the length of ToByteArray for
            // ReadPacket to read the right count.
            new BinaryWriter(pipe).Write(packet.SerializedSize);

            var array = packet.ToByteArray();
            for (int i = 0; i < array.Length; i += BufferSize)
            {
                int buffersize = array.Length - i;
                if (buffersize > BufferSize) buffersize = BufferSize;

                pipe.Write(array, i, buffersize);
                pipe.Flush();
                // Each chunk is flushed, and the writer waits until the other end has read it
                // before sending the next.
                pipe.WaitForPipeDrain();
            }
        }

        internal static byte[] SerializeException(Exception e)
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (var ms = new MemoryStream())
            {
                bf.Serialize(ms, e);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Accepts a type only if it resolves and is an Exception subclass or one of the three
        /// named framework types; every other or unresolvable type throws SerializationException.
        /// </summary>
        private sealed class ExceptionBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type != null && (typeof(Exception).IsAssignableFrom(type)
                    || type.FullName == "System.Collections.ListDictionaryInternal"
                    || type.FullName == "System.Collections.ListDictionaryInternal+DictionaryNode"
                    || type.FullName == "System.Runtime.Serialization.SafeSerializationManager"))
                    return type;
                throw new SerializationException("Unexpected type in exception data: " + typeName);
            }
        }

        internal static Exception DeserializeException(byte[] bytes)
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new ExceptionBinder();
            using (var ms = new MemoryStream(bytes))
            {
                return (Exception)bf.Deserialize(ms);
            }
        }
    }
}
