/*
 * Builds SQL Server connections from a connection string kept for the provider's lifetime and
 * shared by every connection it hands out.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace NorlaRa.Persistence.Site.Configuration
{
    public class SqlConnectionProvider : ISqlConnectionProvider
    {
        private readonly String _connectionString;
        public SqlConnectionProvider(String connectionString)
        {
            _connectionString = connectionString;
        }

        public IDbConnection GetConnection
        {
            get
            {
                // Each read creates a new, unopened connection, so callers should wrap it in using
                // to dispose it.
                return new SqlConnection(_connectionString);
            }
        }
    }
}
