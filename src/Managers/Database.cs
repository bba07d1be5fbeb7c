using System.Data;

namespace JallaVan.Repository.Managers
{
    /// <summary>
    /// A database that the repositories run their SQL on. DatabaseFactory creates the subclass
    /// named in settings and sets its connection string.
    /// </summary>
    public abstract class Database
    {
        public string ConnectionString { get; set; }

        /// <summary>
        /// Placed before a parameter's name in the SQL.
        /// </summary>
        public abstract string ParameterPrefix { get; }

        /// <summary>
        /// Placed between MERGE and the target table.
        /// </summary>
        public abstract string ParameterMerge { get; }

        /// <summary>
        /// Ends a SELECT that reads no table.
        /// </summary>
        public abstract string ParameterFromDual { get; }

        public abstract IDbConnection CreateOpenConnection();

        public abstract IDbCommand CreateCommand(string commandText, IDbConnection connection);

        public abstract IDataParameter CreateParameter(string name, object value);
    }
}
