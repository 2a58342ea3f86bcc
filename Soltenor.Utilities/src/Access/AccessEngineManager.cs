/*
 * Picks an OLE DB provider by process bitness, builds engines on it, and checks whether that
 * provider can be loaded. The check runs on the first read of IsInstalled, and its answer is
 * cached for the life of the instance.
 */
using System;
using System.ComponentModel.Composition;
using System.Data.OleDb;
using System.IO;
using Soltenor.Utilities.Enviroments;
using Soltenor.Utilities.Logs;

namespace Soltenor.Utilities.Access
{
	[Export(typeof(IAccessEngineManager))]
	internal class AccessEngineManager : IAccessEngineManager
	{
		private readonly IEnviromentUtility _enviroment;

		private const string AceProvider = "Microsoft.ACE.OLEDB.12.0;";
		private const string JetProvider = "Microsoft.Jet.OLEDB.4.0;";

		private string ActiveProvider 
		{
			get
			{
				if (_enviroment.Is64BitProcess)
					return AceProvider;
				return JetProvider;
			}
		}

		private bool? _isInstalled = null;

		public bool IsInstalled
		{
			get
			{
				if (!_isInstalled.HasValue)
					_isInstalled = CheckInstalledAccessEngine();

				return _isInstalled.Value;
			}
		}

		[ImportingConstructor]
		public AccessEngineManager(IEnviromentUtility enviroment)
		{
			_enviroment = enviroment;
		}

		public IAccessEngine Create(string database)
		{
			return new AccessEngine(ActiveProvider, database);
		}

		private bool CheckInstalledAccessEngine()
		{
			// A new GUID-named path in the temp folder names a file that does not exist, so
			// opening it only tests whether the provider loads.
			var dbPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".sdltb");

			try
			{
				using (var connection = new OleDbConnection(string.Format("Provider={0}Data Source={1};", ActiveProvider, dbPath)))
				{
					connection.Open();
				}
			}
			catch (InvalidOperationException)
			{
				// Only InvalidOperationException counts as not installed. An OleDbException means
				// the provider ran and failed on the missing file, and any other error is logged;
				// both fall through to true.
				return false;
			}
			catch (OleDbException) { }
			catch (Exception ex)
			{
				CrashFileLogger.Log(ex, "AccessEngineManager.CheckInstalledAccessEngine");
			}
			return true;
		}
	}
}
