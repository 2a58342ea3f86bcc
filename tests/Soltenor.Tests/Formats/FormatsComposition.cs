using Soltenor.Core.Data.Files.Storages.Interfaces;
using Soltenor.Core.Data.Files.Streamers.Interfaces;
using Soltenor.Tests.Common;
using Soltenor.Utilities.Languages;

namespace Soltenor.Tests.Formats
{
    /// <summary>
    /// The file formats as the program finds them, in a container of their own. Each test class
    /// works on copies of data/formats.
    /// </summary>
    public sealed class FormatsComposition : ScopedComposition
    {
        public FormatsComposition() : base("formats") { }

        public ILanguageService Languages => ProgramComposition.Instance.Get<ILanguageService>();

        public IBlFileStorage Storage(string path) => Get<IBlFileStorageFactory>().GetStorage(path);

        public IBlFileStreamer Streamer(string path) => ProgramComposition.Streamer(Container, path);
    }
}
