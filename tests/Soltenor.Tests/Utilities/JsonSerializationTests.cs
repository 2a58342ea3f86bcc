using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Text;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.AppSettings.SpecificSettings.CultureDependent;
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

        /// <summary>
        /// A profile is written and read as the profile loader does it (its own save and load stop
        /// at the user settings' WPF state and the licence here): the lists read back are the saved
        /// ones, not the defaults the getters make with the saved items added.
        /// </summary>
        [Fact]
        public void AProfileSavedWithChangedListsReadsBackEqual()
        {
            var json = ProgramComposition.Instance.Get<IJsonSerializationService>();
            var settings = new SettingsContainer();
            settings.Formal.Untranslatables.UntranslatablesList.Value = new List<string> { "Soltenor" };
            settings.CultureSettingsByCode["de-DE"] = new CultureSpecificSettings();
            settings.CultureSettingsByCode["de-DE"].QuotesApostrophes.Quotes.Value = new ObservableCollection<Quotes> { new Quotes('„', '“') };
            var saved = json.Serialized<ISettingsContainer>(settings);

            var loaded = json.Deserialized<SettingsContainer>(saved);

            Assert.Equal(new[] { "Soltenor" }, loaded.Formal.Untranslatables.UntranslatablesList.Value);
            Assert.Equal('„', Assert.Single(loaded.CultureSettingsByCode["de-DE"].QuotesApostrophes.Quotes.Value).Initial);
            Assert.Equal(saved, json.Serialized<ISettingsContainer>(loaded));
        }
    }
}
