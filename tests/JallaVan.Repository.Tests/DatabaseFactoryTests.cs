/*
 * Checks that DataWorker builds the Database class named in settings and reports each bad setting
 * with its own message. These tests share the DataWorker collection with RepositoryTests because
 * DataWorker.database is a static member.
 */
using System;
using JallaVan.Repository.Managers;
using Oracle.ManagedDataAccess.Client;
using Xunit;

namespace JallaVan.Repository.Tests
{
    // DataWorker keeps one database for all repositories, so the tests that set it run in turn.
    [Collection("DataWorker")]
    public class DatabaseFactoryTests
    {
        [Fact]
        public void TheOracleClassNamedInSettingsBindsItsCommandsByName()
        {
            new DataWorker(StandIn.Settings("JallaVan.Repository.Managers.OracleDatabase", "Data Source=localhost/XE"));

            // The connection is never opened. Only the command's flag and the stored connection
            // string are checked, and the repeated :a is what needs binding by name.
            var command = (OracleCommand)DataWorker.database.CreateCommand("SELECT :a, :a FROM DUAL", new OracleConnection());

            Assert.True(command.BindByName);
            Assert.Equal("Data Source=localhost/XE", DataWorker.database.ConnectionString);
        }

        [Theory]
        [InlineData(null, "Host=127.0.0.1", "Name not defined in ConnectionStrings of appsettings.json.")]
        [InlineData("JallaVan.Repository.Managers.OracleDatabase", "", "Database not defined in ConnectionStrings of appsettings.json.")]
        [InlineData("No.Such.Database", "Host=127.0.0.1", "Error instantiating database No.Such.Database. ")]
        public void ASettingMissingOrNamingNoTypeFails(string name, string database, string message)
        {
            // Each case throws a plain Exception, and only the start of its message is compared.
            Exception ex = Assert.Throws<Exception>(() => new DataWorker(StandIn.Settings(name, database)));

            Assert.StartsWith(message, ex.Message);
        }
    }
}
