/*
 * Picks the loader for a file. Cloud parameters get the cloud loader after its parameters are set,
 * and anything else gets the local loader.
 */
using System.ComponentModel.Composition;
using Soltenor.Core.Data.Files.Services.Interfaces;

namespace Soltenor.Core.Data.Files.Services.Implementations
{
	[Export(typeof(IBlFileLoaderFactory))]
	public class BlFileLoaderFactory : IBlFileLoaderFactory
	{
		private readonly IBlFileLoader _blFileLoader;
		private readonly ICloudBlFileLoader _cloudBlFileLoader;

		[ImportingConstructor]
		public BlFileLoaderFactory(IBlFileLoader blFileLoader, ICloudBlFileLoader cloudBlFileLoader)
		{
			_blFileLoader = blFileLoader;
			_cloudBlFileLoader = cloudBlFileLoader;
		}

		public IBlFileLoader Create(FileParameters fileParameters)
		{
			if (fileParameters.IsCloud)
			{
				// The same cloud loader instance is returned on every call, so setting parameters
				// here overwrites those from any earlier Create call.
				_cloudBlFileLoader.SetFileParameters(fileParameters);

				return _cloudBlFileLoader;
			}
			
			return _blFileLoader;
		}
	}
}
