using System.Runtime.Serialization;
using System.Text;
using Soltenor.Utilities.Serialization;
using Xunit;
using Soltenor.Tests.Common;

namespace Soltenor.Tests.Utilities
{
    public class JsonSerializationTests
    {
        [DataContract]
        public class Project
        {
            [DataMember(Name = "id")] public string Id { get; set; }
            public string NotSent { get; set; }
        }

        [Fact]
        public void UsesDataMemberNamesAndWritesAnonymousTypes()
        {
            var json = ProgramComposition.Instance.Get<IJsonSerializationService>();

            Assert.Equal("7", json.Deserialized<Project>(Encoding.UTF8.GetBytes("{\"id\":\"7\",\"NotSent\":\"x\"}")).Id);
            Assert.Equal("{\"id\":\"8\"}", json.SerializedToString(new Project { Id = "8", NotSent = "x" }));
            Assert.Equal("{\"query\":\"q\"}", json.SerializedToString(new { query = "q" }));
        }
    }
}
