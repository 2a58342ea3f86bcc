/*
 * Provider for SQL Server whose path points to a JSON file with the server address, database name
 * and integrated-security flag. That file is read to build the connection string. The base class
 * is told the connection is permanent, so the main connection is opened once in the constructor
 * and stays open.
 */
using System.Data.SqlClient;
using System.IO;
using Soltenor.DataStorage.Domain;
using Soltenor.DataStorage.Schemas;
using Soltenor.Utilities.Serialization;
using Soltenor.Utilities.System;

namespace Soltenor.DataStorage.Providers
{
    internal class MsSqlProvider : BaseDataProvider
    {
        private readonly IJsonSerializationService _serializationService;
        private readonly ISystemUtils _systemUtils;

        public MsSqlProvider(string databasePath, IJsonSerializationService serializationService, ISystemUtils systemUtils) : base(databasePath, true)
        {
            _serializationService = serializationService;
            _systemUtils = systemUtils;
            // The serialization and system services must be assigned before this call, because
            // building the string reads the file through them.
            ConnectionString = CreateConnectionString(databasePath);
            CheckConnectionString = CreateCheckConnectionString(databasePath);

            _connection = new SqlConnection(ConnectionString);
            _connection.Open();
            _checkConnection = new SqlConnection(CheckConnectionString);
        }

        protected override string CreateConnectionString(string databasePath)
        {
            MsSqlStorageData jsonFileModel;
            using (Stream stream = _systemUtils.File.OpenRead(databasePath))
            {
                jsonFileModel = _serializationService.Deserialized<MsSqlStorageData>(stream);
            }
            var connection = new SqlConnectionStringBuilder
            {
                DataSource = jsonFileModel.ServerAddress,
                InitialCatalog = jsonFileModel.DatabaseName,
                IntegratedSecurity = jsonFileModel.IntegratedSecurity,
            };
            return connection.ToString();
        }

        protected override string CreateCheckConnectionString(string databasePath)
        {
            // The check connection uses the same settings as the main one, so the file is read a
            // second time.
            return CreateConnectionString(databasePath);
        }

        /// <summary>
        /// Creates nothing and reports the location as selected.
        /// </summary>
        public override StorageLocationType CreateDatabase(IStorageSchema schema, string defaultPath)
        {
            return StorageLocationType.Selected;
        }
    }
}
