/*
 * Reads country lists for the site through Dapper, using SQL text inherited from CommandText. Each
 * method takes a new connection from the injected provider and runs one query that has no
 * parameters. Rows are mapped to model properties by column name, and the connection is disposed
 * before the method returns.
 */
using NorlaRa.Domain.Models.Common;
using NorlaRa.Domain.Site.Models.Country;
using NorlaRa.Persistence.Site.Configuration;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Dapper;

namespace NorlaRa.Persistence.Site.Country
{
    public class CountryRepository : CommandText, ICountryRepository
    {
        private readonly ISqlConnectionProvider _sqlConnection;

        public CountryRepository(ISqlConnectionProvider sqlConnection)
        {
            _sqlConnection = sqlConnection;
        }

        public async Task<List<CountrySelectModel>> GetDestinations()
        {
            using (IDbConnection db = _sqlConnection.GetConnection)
            {
                // Dapper opens the closed connection for this query and closes it afterwards. An
                // empty result becomes an empty list, not null.
                return (await db.QueryAsync<CountrySelectModel>(_GetDestinations)).AsList();
            }
        }

        public async Task<List<CountrySelectModel>> GetLiving()
        {
            using (IDbConnection db = _sqlConnection.GetConnection)
            {
                return (await db.QueryAsync<CountrySelectModel>(_GetLiving)).AsList();
            }
        }

        public async Task<List<CountryModel>> GetActiveCountries()
        {
            using (IDbConnection db = _sqlConnection.GetConnection)
            {
                // Maps to CountryModel rather than the select model, because this query returns
                // the fuller column set.
                return (await db.QueryAsync<CountryModel>(_GetActiveCountries)).AsList();
            }
        }
    }
}
