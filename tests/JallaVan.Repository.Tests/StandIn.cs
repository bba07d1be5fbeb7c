/*
 * Builds an IConfiguration holding the two ConnectionStrings keys that the repositories are built
 * from. Also gives tests direct SQL access to the same PostgreSQL database, so they can set up and
 * inspect rows without going through the repositories. Each Query call opens and closes its own
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Configuration;
using Npgsql;

namespace JallaVan.Repository.Tests
{
    /// <summary>
    /// Settings that name the PostgreSQL stand-in that stubs/postgres.sh starts, and rows put
    /// straight into it.
    /// </summary>
    public static class StandIn
    {
        const string ConnectionString = "Host=127.0.0.1;Port=55432;Username=postgres;Database=postgres";

        /// <summary>
        /// The type name is assembly-qualified, so it can be found outside the assembly that does
        /// the lookup.
        /// </summary>
        public static readonly IConfiguration Config = Settings("JallaVan.Repository.Stubs.PostgreSqlDatabase, JallaVan.Repository.Stubs", ConnectionString);

        /// <summary>
        /// Either value may be null or empty, and the failure tests rely on that to leave a key
        /// without a value or blank.
        /// </summary>
        public static IConfiguration Settings(string name, string database)
        {
            return new ConfigurationBuilder()
                .AddInMemoryCollection(new Dictionary<string, string>
                {
                    ["ConnectionStrings:Name"] = name,
                    ["ConnectionStrings:Database"] = database
                })
                .Build();
        }

        public static List<Dictionary<string, object>> Query(string sql, object values = null)
        {
            using (var connection = new NpgsqlConnection(ConnectionString))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                {
                    // Each property of the values object becomes a parameter of the same name,
                    // with null turned into DBNull; no object means no parameters.
                    foreach (var property in values?.GetType().GetProperties() ?? new System.Reflection.PropertyInfo[0])
                    {
                        command.Parameters.AddWithValue(property.Name, property.GetValue(values) ?? DBNull.Value);
                    }
                    var rows = new List<Dictionary<string, object>>();
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Columns are keyed by the name the server reports, which PostgreSQL
                            // lower-cases for unquoted identifiers; hence row["idusuario"] in the
                            // tests.
                            rows.Add(Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, reader.GetValue));
                        }
                    }
                    return rows;
                }
            }
        }

        public static void Insert(string table, object row)
        {
            var names = row.GetType().GetProperties().Select(p => p.Name).ToList();
            // Table and column names go into the SQL text, and only the values travel as
            // parameters.
            Query($"INSERT INTO {table} ({string.Join(", ", names)}) VALUES ({string.Join(", ", names.Select(n => "@" + n))})", row);
        }
    }
}
