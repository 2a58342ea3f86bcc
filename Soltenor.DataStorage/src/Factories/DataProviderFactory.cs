/*
 * Builds the data provider for a storage type. It is exported through MEF as IDataProviderFactory,
 * so the composition container supplies the imported services. SqlCe storage gets a provider that
 * is told whether its path lies on a network drive. MsSql storage gets a provider that reads its
 * connection settings from the file at the path, using the serialization and system services.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using Soltenor.DataStorage.Domain;
using Soltenor.DataStorage.Providers;
using Soltenor.Licenses.Services;
using Soltenor.Utilities.Serialization;
using Soltenor.Utilities.System;

namespace Soltenor.DataStorage.Factories
{
    [Export(typeof(IDataProviderFactory))]
    internal class DataProviderFactory : IDataProviderFactory
    {
        private readonly ILicenseService _licenseService;
        private readonly IJsonSerializationService _serializationService;
        private readonly ISystemUtils _systemUtils;

        [ImportingConstructor]
        public DataProviderFactory(ILicenseService licenseService, IJsonSerializationService serializationService, ISystemUtils systemUtils)
        {
            _licenseService = licenseService;
            _serializationService = serializationService;
            _systemUtils = systemUtils;
        }

        /// <summary>
        /// Any storage type other than SqlCe or MsSql throws InvalidEnumArgumentException.
        /// </summary>
        public IDataProvider GetProvider(StorageType storageType, string storagePath)
        {
            switch (storageType)
            {
                case StorageType.SqlCe:
                    return new SqlCeProvider(storagePath, false, IsNetworkAccess(storagePath));
                case StorageType.MsSql:
                    return new MsSqlProvider(storagePath, _serializationService, _systemUtils);
                default:
                    throw new InvalidEnumArgumentException();
            }
        }

        /// <summary>
        /// If the path root cannot be turned into a DriveInfo, or its drive type cannot be read,
        /// the catch returns true and the path counts as network access.
        /// </summary>
        private static bool IsNetworkAccess(string storagePath)
        {
            var pathRoot = Path.GetPathRoot(storagePath);
            try
            {
                return new DriveInfo(pathRoot).DriveType == DriveType.Network;
            }
            catch
            {
                return true;
            }
        }
    }
}
