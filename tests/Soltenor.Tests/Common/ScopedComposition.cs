using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;

namespace Soltenor.Tests.Common
{
    /// <summary>
    /// A container of its own over the program's parts (<see cref="ProgramComposition.NewContainer"/>),
    /// for tests that need services of their own (files, storages), and a folder of its
    /// own holding copies of data/<c>area</c>, removed with the container.
    /// </summary>
    public class ScopedComposition : IDisposable
    {
        public CompositionContainer Container { get; } = ProgramComposition.NewContainer();

        public string Folder { get; }

        public T Get<T>() => Container.GetExportedValue<T>();

        public ScopedComposition(string area)
        {
            Folder = Path.Combine(Path.GetTempPath(), area + "-" + Guid.NewGuid().ToString("N"));
            var data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", area);
            Directory.CreateDirectory(Folder);
            foreach (var file in Directory.GetFiles(data, "*", SearchOption.AllDirectories))
            {
                var copy = Path.Combine(Folder, file.Substring(data.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
        }

        public string PathOf(string name) => Path.Combine(Folder, name);

        public virtual void Dispose()
        {
            Container.Dispose();
            Directory.Delete(Folder, true);
        }
    }
}
