/*
 * Exposes a property from which repositories obtain an IDbConnection to run their queries.
 */
using System.Data;

namespace NorlaRa.Persistence.Site.Configuration
{
    public interface ISqlConnectionProvider
    {
        IDbConnection GetConnection { get; }
    }
}
