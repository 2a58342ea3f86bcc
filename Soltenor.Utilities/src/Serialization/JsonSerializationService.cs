/*
 * Turns objects into JSON and back, to and from a file path, a byte array, a stream or a string.
 * The path and byte-array overloads make their own stream, hand it to the stream overloads and
 * dispose it afterwards. The stream overloads wrap the caller's stream in a UTF-8 writer or reader
 * and leave it open. The string overloads never touch a stream. Every use of _serializer builds a
 * new serializer, so no serializer state is kept between calls.
 */
using System.ComponentModel.Composition;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Soltenor.Utilities.Serialization
{
    /// <summary>
    /// JSON through Newtonsoft.Json: [DataContract]/[DataMember(Name)] are honoured, anonymous
    /// types serialize by their properties; text is UTF-8 without a byte order mark. A list or object
    /// read from the text replaces the default its getter made, so saved lists don't add to defaults.
    /// </summary>
    [Export(typeof(IJsonSerializationService))]
    internal class JsonSerializationService : IJsonSerializationService
    {
        private static readonly Encoding Utf8 = new UTF8Encoding(false);
        /// <summary>
        /// This is a property, not a field, so each access creates a new JsonSerializer with these
        /// settings.
        /// </summary>
        private static JsonSerializer _serializer => JsonSerializer.Create(new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });

        public void Serialized<T>(T obj, string path)
        {
            // File.Create truncates an existing file at the path, so the old contents are
            // replaced, not appended to.
            using (var stream = File.Create(path))
            {
                Serialized(obj, stream);
            }
        }

        public byte[] Serialized<T>(T obj)
        {
            // Goes through the string form, so the bytes are plain UTF-8 with no byte order mark
            // at the front.
            return Utf8.GetBytes(SerializedToString(obj));
        }

        public void Serialized<T>(T obj, Stream stream)
        {
            // The last argument is leaveOpen = true: disposing the writer flushes the JSON into
            // the stream but leaves the stream open for the caller.
            using (var writer = new StreamWriter(stream, Utf8, 4096, true))
            {
                // Passing typeof(T) makes T, not the runtime type of obj, the declared type of the
                // root value.
                _serializer.Serialize(writer, obj, typeof(T));
            }
        }

        public string SerializedToString<T>(T obj)
        {
            using (var writer = new StringWriter())
            {
                _serializer.Serialize(writer, obj, typeof(T));
                return writer.ToString();
            }
        }

        public T Deserialized<T>(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                return Deserialized<T>(stream);
            }
        }

        public T Deserialized<T>(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                return Deserialized<T>(stream);
            }
        }

        public T Deserialized<T>(Stream stream)
        {
            // BOM detection is on, so a UTF-8 or UTF-16 byte order mark in the input is honoured
            // and skipped. With leaveOpen = true, disposing the readers leaves the caller's stream
            // open.
            using (var reader = new StreamReader(stream, Utf8, true, 4096, true))
            using (var json = new JsonTextReader(reader))
            {
                return _serializer.Deserialize<T>(json);
            }
        }

        public T DeserializedString<T>(string data)
        {
            using (var json = new JsonTextReader(new StringReader(data)))
            {
                return _serializer.Deserialize<T>(json);
            }
        }
    }
}
