/*
 * Converts objects to and from UTF-8 JSON with DataContractJsonSerializer. Every string, byte and
 * type-based overload funnels into the single stream writer or the single stream reader. Default
 * values are never written, and empty input reads back as the type's default, so null round-trips
 * as empty output.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Soltenor.Server.Contracts.Utilities
{
    public static class JsonUtility
    {
        public static byte[] Serialized<T>(T obj)
        {
            using var ms = new MemoryStream();
            Serialized(obj, ms);
            return ms.ToArray();
        }

        public static string SerializedToString<T>(T obj)
        {
            return Encoding.UTF8.GetString(Serialized(obj));
        }

        public static void Serialized<T>(T obj, Stream stream)
        {
            // Uses the runtime type, so a derived instance writes its own members; a value equal
            // to default(T), such as 0 for int, writes nothing.
            if (!Equals(obj, default(T)))
            {
                new DataContractJsonSerializer(obj.GetType()).WriteObject(stream, obj);
            }
        }

        public static T DeserializedString<T>(string data)
        {
            return Deserialized<T>(Encoding.UTF8.GetBytes(data));
        }

        public static T Deserialized<T>(byte[] data)
        {
            using (var ms = new MemoryStream(data))
            {
                return (T)Deserialized(ms, typeof(T));
            }
        }

        public static T Deserialized<T>(Stream stream)
        {
            return (T)Deserialized(stream, typeof(T));
        }

        public static object DeserializedString(string data, Type type)
        {
            return Deserialized(Encoding.UTF8.GetBytes(data), type);
        }

        public static object Deserialized(byte[] data, Type type)
        {
            using var ms = new MemoryStream(data);
            return Deserialized(ms, type);
        }

        public static object Deserialized(Stream stream, Type type)
        {
            // Reading Length needs a seekable stream. Empty data gives a new default instance for
            // value types and null otherwise.
            if (stream.Length == 0)
            {
                return type.IsValueType
                    ? Activator.CreateInstance(type)
                    : null;
            }

            return new DataContractJsonSerializer(type).ReadObject(stream);
        }
    }
}
