/*
 * Builds the shared database object from configuration: it reads the keys ConnectionStrings:Name
 * and ConnectionStrings:Database, creates the type named by the first through its parameterless
 * constructor, casts it to Database and gives it the second as its connection string. Each
 * DataWorker construction runs this factory and stores the result in a static field. The static
 * database property therefore serves every subclass and caller, is null until the first DataWorker
 * is built, and afterwards holds the instance from the latest construction.
 */
using System;


using Microsoft.Extensions.Configuration;


namespace JallaVan.Repository.Managers
{

    public class ConnectionStrings
    {
        public string Name { get; set; }
        public string Database { get; set; }
    }

    public sealed class DatabaseFactory
    {
        private ConnectionStrings _connectionSettings;

        public DatabaseFactory(IConfiguration config)
        {
            // Missing keys yield null here; they are only rejected later in CreateDatabase.
            var className = config["ConnectionStrings:Name"];
            var connectionString = config["ConnectionStrings:Database"];

            _connectionSettings = new ConnectionStrings
            {
                Name = className,
                Database = connectionString
            };
        }

        public Database CreateDatabase()
        {
            // Database is checked before Name, so when both are empty the Database message is the
            // one thrown.
            if (_connectionSettings.Database == null || _connectionSettings.Database.Length == 0)
            {
                throw new Exception("Database not defined in ConnectionStrings of appsettings.json.");
            }
            if (_connectionSettings.Name == null || _connectionSettings.Name.Length == 0)
            {
                throw new Exception("Name not defined in ConnectionStrings of appsettings.json.");
            }
            try
            {
                // Type.GetType returns null for a name it cannot resolve, and GetConstructor then
                // throws; that error and a failed cast to Database are both caught below.
                Type classEntity = Type.GetType(_connectionSettings.Name);
                var constructor = classEntity.GetConstructor(new Type[0]);
                var classInstance = (Database)constructor.Invoke(null);
                classInstance.ConnectionString = _connectionSettings.Database;

                return classInstance;
            }
            catch (Exception ex)
            {
                // The rethrown exception carries the type name and the original message text.
                throw new Exception("Error instantiating database " + _connectionSettings.Name + ". " + ex.Message);
            }

        }
    }

    public class DataWorker
    {
        public DataWorker(IConfiguration config)
        {
            try
            {
                DatabaseFactory factory = new DatabaseFactory(config);
                _database = factory.CreateDatabase();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static Database database { get { return _database; } }
        private static Database _database = null;
    }

}
