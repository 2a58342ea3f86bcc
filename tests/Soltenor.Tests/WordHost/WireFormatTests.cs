/*
 * Checks the generated protobuf messages and the Packet envelope used between the client and the
 * Word host. The first test fixes a request's exact bytes and shows that parsing skips unknown
 * fields. It also round-trips repeated strings, a negative value in a repeated int field, and a
 * packed field. The second test wraps a request in a Packet as a method call, and an exception as
 * a reply, and reads both back.
 */
using System;
using System.Linq;
using Google.ProtocolBuffers;
using Soltenor.Com.Client;
using Soltenor.Com.Shmeme;
using Xunit;

namespace Soltenor.Tests.WordHost
{
    public class WireFormatTests
    {
        [Fact]
        public void Messages_WrittenAndReadBack_MatchFieldForField()
        {
            var request = CheckRequest.CreateBuilder().SetLanguageId(1033).SetWord("cat").Build();
            // field 1 varint 1033, field 2 "cat": the protobuf wire format byte for byte
            Assert.Equal(new byte[] { 0x08, 0x89, 0x08, 0x12, 0x03, 0x63, 0x61, 0x74 }, request.ToByteArray());
            // unknown fields 7 (varint 150) and 9 ("hi") ahead of the known ones are skipped
            var parsed = CheckRequest.ParseFrom(new byte[] { 0x38, 0x96, 0x01, 0x4A, 0x02, 0x68, 0x69 }.Concat(request.ToByteArray()).ToArray());
            // Passes only if the parsed message compares equal to the original, so the skipped
            // fields left no trace.
            Assert.Equal(request, parsed);

            // "häuser" checks that a non-ASCII suggestion survives the UTF-8 string encoding.
            var response = CheckResponse.CreateBuilder().SetCorrect(false).AddSuggestions("house").AddSuggestions("häuser").Build();
            var readBack = CheckResponse.ParseFrom(response.ToByteString());
            Assert.False(readBack.Correct);
            Assert.Equal(new[] { "house", "häuser" }, readBack.SuggestionsList);

            var start = StartResponse.CreateBuilder().AddLanguageId(1033).AddLanguageId(-1).Build();
            // The negative id matters here: a negative int32 varint takes ten bytes, and
            // SerializedSize must count them.
            Assert.Equal(start.SerializedSize, start.ToByteArray().Length);
            Assert.Equal(new[] { 1033, -1 }, StartResponse.ParseFrom(start.ToByteArray()).LanguageIdList);
            // the packed form of field 1 holding 5 and 300
            Assert.Equal(new[] { 5, 300 }, StartResponse.ParseFrom(new byte[] { 0x0A, 0x03, 0x05, 0xAC, 0x02 }).LanguageIdList);
        }

        [Fact]
        public void Packet_CarriesRequestAndException_AsTheDispatcherReadsThem()
        {
            var request = CheckRequest.CreateBuilder().SetLanguageId(1033).SetWord("helo").Build();
            // The packet is built, written to bytes and parsed again, the same way it travels.
            var call = Packet.ParseFrom(Packet.CreateBuilder().SetMethod("CheckWord").SetPayload(request.ToByteString()).Build().ToByteArray());
            Assert.Equal("CheckWord", call.Method);
            // HasException is false when only the method and payload are set.
            Assert.False(call.HasException);
            Assert.Equal(request, CheckRequest.ParseFrom(call.Payload));

            var failure = Utils.SerializeException(new MissingMethodException("Implementation not found"));
            var reply = Packet.ParseFrom(Packet.CreateBuilder().SetMethod("CheckWord").SetException(ByteString.CopyFrom(failure)).Build().ToByteArray());
            Assert.True(reply.HasException);
            // The exception bytes are carried unchanged in the packet, and deserializing them
            // restores both type and message.
            var exception = Utils.DeserializeException(reply.Exception.ToByteArray());
            Assert.IsType<MissingMethodException>(exception);
            Assert.Equal("Implementation not found", exception.Message);
        }
    }
}
