/*
 * Resolves the service mode (Comptoir or Table) from an appSettings "ServiceMode" entry first,
 * then from the service_mode row of the SQLite __AppMode table, and otherwise uses Comptoir. The
 * result is cached in static fields until Invalidate is called. Persist stores a new mode and
 * invalidates the cache, so the next Current read reloads it. The activity key lives in the same
 * table but is read straight from the database on every access, without caching.
 */
using System;
using System.Configuration;
using System.Data.SQLite;
using Telrilor.Caisse.Desktop.Infrastructure;

namespace Telrilor.Caisse.Desktop.Common
{
    
    public static class AppServiceMode
    {
        private const string MODE_KEY = "service_mode";
        private const string ACTIVITY_KEY = "activity";

        private static readonly object _gate = new object();
        private static bool _loaded;
        private static ServiceMode _mode;

        
        /// <summary>
        /// The first access loads and caches the mode, and later reads return the cached value
        /// until Invalidate runs.
        /// </summary>
        public static ServiceMode Current
        {
            get { EnsureLoaded(); return _mode; }
        }

        public static bool IsComptoir
        {
            get { return Current == ServiceMode.Comptoir; }
        }

        public static bool IsTable
        {
            get { return Current == ServiceMode.Table; }
        }

        public static void Invalidate()
        {
            lock (_gate)
                _loaded = false;
        }

        
        /// <summary>
        /// Persisting does not override an appSettings "ServiceMode" value, which still wins on
        /// reload. A failed write throws before Invalidate and leaves the cache unchanged.
        /// </summary>
        public static void Persist(ServiceMode mode)
        {
            WriteAppMode(MODE_KEY, mode.ToString());
            Invalidate();
        }

        

        
        /// <summary>
        /// Opens a connection on each get and returns null when the row is missing or the read
        /// fails.
        /// </summary>
        public static string Activity
        {
            get { return ReadAppMode(ACTIVITY_KEY); }
        }

        /// <summary>
        /// Blank input is ignored, so a stored activity can't be cleared through this method; other
        /// values are trimmed before the upsert.
        /// </summary>
        public static void PersistActivity(string activityKey)
        {
            if (string.IsNullOrWhiteSpace(activityKey)) return;
            WriteAppMode(ACTIVITY_KEY, activityKey.Trim());
        }

        private static void EnsureLoaded()
        {
            if (_loaded) return;
            lock (_gate)
            {
                if (_loaded) return;
                _mode = Resolve();
                _loaded = true;
            }
        }

        private static ServiceMode Resolve()
        {
            ServiceMode parsed;
            if (TryParse(ConfigurationManager.AppSettings["ServiceMode"], out parsed))
                return parsed;
            if (TryParse(ReadAppMode(MODE_KEY), out parsed))
                return parsed;
            return ServiceMode.Comptoir;
        }

        /// <summary>
        /// Example: " restaurant " trims to a match for "Restaurant" and maps to Table; "" or "Bar"
        /// returns false with mode left as Comptoir.
        /// </summary>
        private static bool TryParse(string raw, out ServiceMode mode)
        {
            mode = ServiceMode.Comptoir;
            if (string.IsNullOrWhiteSpace(raw)) return false;
            raw = raw.Trim();
            if (raw.Equals("Comptoir", StringComparison.OrdinalIgnoreCase))
            {
                mode = ServiceMode.Comptoir;
                return true;
            }
            if (raw.Equals("Table", StringComparison.OrdinalIgnoreCase)
                || raw.Equals("ServiceTable", StringComparison.OrdinalIgnoreCase)
                || raw.Equals("Restaurant", StringComparison.OrdinalIgnoreCase))
            {
                mode = ServiceMode.Table;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null for a missing row, a NULL value or any exception, which sends Resolve on to
        /// its default.
        /// </summary>
        private static string ReadAppMode(string key)
        {
            try
            {
                using (var conn = new SQLiteConnection(SqliteBootstrap.GetConnectionString()))
                {
                    conn.Open();
                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandText =
                            "SELECT value FROM __AppMode WHERE key = @k LIMIT 1;";
                        cmd.Parameters.AddWithValue("@k", key);
                        object value = cmd.ExecuteScalar();
                        return value == null || value == DBNull.Value
                            ? null : value.ToString();
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same upsert as the mode store: one row per key, with set_at refreshed in local time on
        /// every write.
        /// </summary>
        private static void WriteAppMode(string key, string value)
        {
            using (var conn = new SQLiteConnection(SqliteBootstrap.GetConnectionString()))
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText =
                        "INSERT INTO __AppMode(key, value, set_at) " +
                        "VALUES(@k, @v, datetime('now','localtime')) " +
                        "ON CONFLICT(key) DO UPDATE SET " +
                        "value = excluded.value, set_at = excluded.set_at;";
                    cmd.Parameters.AddWithValue("@k", key);
                    cmd.Parameters.AddWithValue("@v", value);
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
