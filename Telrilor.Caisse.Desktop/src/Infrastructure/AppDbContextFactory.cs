using System.Data.SQLite;
using Telrilor.Caisse.Desktop.Infrastructure.SqliteDev;

namespace Telrilor.Caisse.Desktop.Infrastructure
{
    /// <summary>
    /// Returns a new context on the local SQLite file for each call; the caller disposes it, and
    /// the context owns (and disposes) its connection.
    /// </summary>
    public static class AppDbContextFactory
    {
        public static CaisseSqliteDbContext Create()
        {
            return new CaisseSqliteDbContext(new SQLiteConnection(SqliteBootstrap.GetConnectionString()));
        }
    }
}
