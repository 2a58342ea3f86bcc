/*
 * Creates or opens a file-backed System.IO.Packaging package through Pri.LongPath file access. It
 * wraps the package so parts can be written and read as byte arrays by relative URI. The wrapper
 * owns both the package and its file stream and releases them together on Dispose.
 */
namespace Soltenor.Utilities.Packages
{
    using global::System;
    using global::System.ComponentModel.Composition;
    using global::System.IO;
    using global::System.IO.Packaging;
    using File = Pri.LongPath.File;

    [Export(typeof(IPackageManager))]
    internal class PackageManager : IPackageManager
    {
        public IPackage Create(string path)
        {
            // FileMode.Create overwrites any existing file at the path, while Open below fails if
            // the file is missing.
            var stream = File.Open(path, FileMode.Create);
            var package = Package.Open(stream, FileMode.Create);

            return new PackageWrapper(package, stream);
        }

        public IPackage Open(string path)
        {
            var stream = File.Open(path, FileMode.Open);
            var package = Package.Open(stream, FileMode.Open);

            return new PackageWrapper(package, stream);
        }
    }

    internal class PackageWrapper : IPackage
    {
        private readonly Package package;
        private readonly Stream stream;

        public PackageWrapper(Package package, Stream stream)
        {
            this.package = package;
            this.stream = stream;
        }

        /// <summary>
        /// The package is disposed first because it flushes its parts into the stream, which must
        /// still be open at that point.
        /// </summary>
        public void Dispose()
        {
            ((IDisposable)this.package).Dispose();
            this.stream.Dispose();
        }

        public void CreatePart(string uri, string contentType, byte[] data)
        {
            // The URI must be relative, such as /data/item.json; Package.CreatePart throws if a
            // part with that URI already exists.
            var part = package.CreatePart(new Uri(uri, UriKind.Relative), contentType);

            if (part != null)
            {
                using (var stream = part.GetStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }
        }

        public byte[] GetPart(string uri)
        {
            // A missing part yields null rather than an exception, so callers can test for
            // optional parts.
            if (!ExistPart(uri))
            {
                return null;
            }

            var part = package.GetPart(new Uri(uri, UriKind.Relative));

            using (var stream = part.GetStream())
            {
                var data = new byte[stream.Length];
                // Reads repeat until the buffer is filled, and parts larger than int.MaxValue
                // bytes cannot be read.
                var offset = 0;
                while (offset < data.Length)
                {
                    var read = stream.Read(data, offset, data.Length - offset);
                    if (read == 0)
                    {
                        break;
                    }

                    offset += read;
                }

                return data;
            }
        }

        private bool ExistPart(string uri)
        {
            return this.package.PartExists(new Uri(uri, UriKind.Relative));
        }
    }
}
