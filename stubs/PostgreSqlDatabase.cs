// Stand-in for the Oracle server: a Database that hands the repositories' Oracle SQL to
// PostgreSQL through Npgsql, adapting the two Oracle spellings that PostgreSQL reads otherwise.
using System.Data;
using System.Text.RegularExpressions;
using JallaVan.Repository.Managers;
using Npgsql;

namespace JallaVan.Repository.Stubs
{
    public class PostgreSqlDatabase : Database
    {
        public override string ParameterPrefix { get { return ":"; } }

        public override string ParameterMerge { get { return "INTO"; } }

        public override string ParameterFromDual { get { return ""; } }

        public override IDbConnection CreateOpenConnection()
        {
            NpgsqlConnection connection = new NpgsqlConnection(ConnectionString);
            connection.Open();

            return connection;
        }

        public override IDbCommand CreateCommand(string commandText, IDbConnection connection)
        {
            // PostgreSQL's TO_DATE drops the time of day that Oracle's keeps.
            string sql = Regex.Replace(commandText, @"\bTO_DATE\s*\(", "TO_TIMESTAMP(", RegexOptions.IgnoreCase);

            // PostgreSQL's MERGE takes no target alias before an updated column.
            Match merge = Regex.Match(sql, @"\bMERGE\s+INTO\s+\w+\s+(\w+)", RegexOptions.IgnoreCase);
            if (merge.Success)
            {
                string alias = merge.Groups[1].Value;
                sql = Regex.Replace(sql, @"\bUPDATE\s+SET\b.*?(?=\bWHEN\b|$)",
                    set => Regex.Replace(set.Value, $@"\b{alias}\.(\w+\s*=)", "$1", RegexOptions.IgnoreCase),
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
            }

            return new NpgsqlCommand(sql, (NpgsqlConnection)connection);
        }

        public override IDataParameter CreateParameter(string name, object value)
        {
            return new NpgsqlParameter(name, value);
        }
    }
}
