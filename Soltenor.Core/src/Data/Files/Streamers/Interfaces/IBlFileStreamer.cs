/*
 * Reads an IBlFile from a stream under a file name, and writes a loaded file using both the origin
 * stream and a separate stream for the modified output.
 */
using System.IO;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;

namespace Soltenor.Core.Data.Files.Streamers.Interfaces
{
	public interface IBlFileStreamer
	{
		IBlFile LoadBlFile(Stream fileStream, string fileName);
		void SaveBlFile(Stream originFileStream, IBlFile loadedFile, Stream modifedFileStream);
	}
}
