/*
 * Oracle flavour of Database: colon-prefixed parameters, MERGE INTO, and FROM DUAL for selects
 * that read no table, with connections and commands from the Oracle managed driver.
 */
using System.Data;
using Oracle.ManagedDataAccess.Client;

namespace JallaVan.Repository.Managers
{
    public class OracleDatabase : Database
    {
        public override string ParameterPrefix { get { return ":"; } }

        public override string ParameterMerge { get { return "INTO"; } }

        /// <summary>
        /// The leading space lets this be appended straight after a select list.
        /// </summary>
        public override string ParameterFromDual { get { return " FROM DUAL"; } }

        public override IDbConnection CreateOpenConnection()
        {
            OracleConnection connection = new OracleConnection(ConnectionString);
            // The connection is opened here, so callers get it ready to use and own closing it.
            connection.Open();

            return connection;
        }

        public override IDbCommand CreateCommand(string commandText, IDbConnection connection)
        {
            // By name, since the repositories repeat a placeholder but add its parameter once.
            return new OracleCommand(commandText, (OracleConnection)connection) { BindByName = true };
        }

        public override IDataParameter CreateParameter(string name, object value)
        {
            return new OracleParameter(name, value);
        }
    }
}
