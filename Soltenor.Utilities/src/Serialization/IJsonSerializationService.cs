/*
 * Converts objects to and from JSON through a file path, bytes, a stream or text.
 */
using System.IO;

namespace Soltenor.Utilities.Serialization
{
    public interface IJsonSerializationService
    {
        void Serialized<T>(T obj, string path);
        byte[] Serialized<T>(T obj);
        void Serialized<T>(T obj, Stream stream);
        string SerializedToString<T>(T obj);

        /// <summary>
        /// Here the string is a file path; DeserializedString takes JSON text instead.
        /// </summary>
        T Deserialized<T>(string path);
        T Deserialized<T>(byte[] data);
        T Deserialized<T>(Stream stream);
        T DeserializedString<T>(string data);
    }
}
