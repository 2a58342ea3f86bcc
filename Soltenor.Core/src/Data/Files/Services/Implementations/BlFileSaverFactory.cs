/*
 * Chooses the saver by the runtime type of the file, not by any parameters. Only CloudBlFile
 * instances, including subclasses, go to the cloud saver, and every other file goes to the local
 * saver.
 */
using System.ComponentModel.Composition;
using Soltenor.Core.Data.Files.BlFiles.Implementations;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Core.Data.Files.Services.Interfaces;

namespace Soltenor.Core.Data.Files.Services.Implementations
{
	[Export(typeof(IBlFileSaverFactory))]
	public class BlFileSaverFactory : IBlFileSaverFactory
	{
		private readonly IBlFileSaver _blFileSaver;
		private readonly ICloudBlFileSaver _cloudBlFileSaver;

		[ImportingConstructor]
		public BlFileSaverFactory(IBlFileSaver blFileSaver, ICloudBlFileSaver cloudBlFileSaver)
		{
			_blFileSaver = blFileSaver;
			_cloudBlFileSaver = cloudBlFileSaver;
		}
		
		public IBlFileSaver Create(IBlFile file)
		{
			if (file is CloudBlFile)
			{
				return _cloudBlFileSaver;
			}
			
			return _blFileSaver;
		}
	}
}
