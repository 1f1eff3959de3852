/*
 * Resolves the station's operating mode (Monoposte or Connected) and its sync server URL, and
 * caches both in static fields after the first read. Each value is taken first from an appSettings
 * entry, then from the key/value table __AppMode in the local SQLite database, and otherwise falls
 * back to Monoposte and null. Persist writes to that table and then calls Invalidate, so the next
 * read of Current or SyncServerUrl reloads both values. An appSettings entry still takes
 * precedence over anything persisted.
 */
using System;
using System.Configuration;
using System.Data.SQLite;
using Telrilor.Caisse.Desktop.Infrastructure;

namespace Telrilor.Caisse.Desktop.Common
{
    
    public static class AppMode
    {
        private const string MODE_KEY = "mode";
        private const string SYNC_URL_KEY = "sync_server_url";

        /// <summary>
        /// _gate serialises loading and invalidation. _loaded tells whether _mode and
        /// _syncServerUrl hold resolved values.
        /// </summary>
        private static readonly object _gate = new object();
        private static bool _loaded;
        private static OperatingMode _mode;
        private static string _syncServerUrl;

        
        public static OperatingMode Current
        {
            get { EnsureLoaded(); return _mode; }
        }

        public static bool IsMonoposte
        {
            get { return Current == OperatingMode.Monoposte; }
        }

        public static bool IsConnected
        {
            get { return Current == OperatingMode.Connected; }
        }

        
        /// <summary>
        /// Only checks that some mode value is present, not that it parses. It bypasses the cache,
        /// so each call made without a "Mode" appSetting opens the database.
        /// </summary>
        public static bool IsConfigured
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["Mode"]))
                    return true;
                return !string.IsNullOrWhiteSpace(ReadAppMode(MODE_KEY));
            }
        }

        public static string SyncServerUrl
        {
            get { EnsureLoaded(); return _syncServerUrl; }
        }

        public static void Invalidate()
        {
            lock (_gate)
                _loaded = false;
        }

        
        /// <summary>
        /// The URL is stored only for Connected with a non-blank URL; otherwise any existing
        /// sync_server_url row is left as it was. A write exception propagates before Invalidate,
        /// so the cache keeps its old values.
        /// </summary>
        public static void Persist(OperatingMode mode, string syncServerUrl = null)
        {
            WriteAppMode(MODE_KEY, mode.ToString());
            if (mode == OperatingMode.Connected
                && !string.IsNullOrWhiteSpace(syncServerUrl))
            {
                WriteAppMode(SYNC_URL_KEY, syncServerUrl.Trim());
            }
            Invalidate();
        }

        /// <summary>
        /// Double-checked lock: the first test skips locking once loaded, and the second stops two
        /// threads that both saw false from resolving twice. _loaded is set last, so the values are
        /// in place before it reads true.
        /// </summary>
        private static void EnsureLoaded()
        {
            if (_loaded) return;
            lock (_gate)
            {
                if (_loaded) return;
                _mode = ResolveMode();
                _syncServerUrl = ResolveSyncUrl();
                _loaded = true;
            }
        }

        /// <summary>
        /// Example: appSettings Mode "connecte" wins over a database row "Monoposte", while an
        /// unrecognised value such as "Multi" in both sources falls through to Monoposte.
        /// </summary>
        private static OperatingMode ResolveMode()
        {
            OperatingMode parsed;
            if (TryParseMode(ConfigurationManager.AppSettings["Mode"], out parsed))
                return parsed;
            if (TryParseMode(ReadAppMode(MODE_KEY), out parsed))
                return parsed;
            return OperatingMode.Monoposte;
        }

        private static string ResolveSyncUrl()
        {
            string app = ConfigurationManager.AppSettings["SyncServerUrl"];
            if (!string.IsNullOrWhiteSpace(app))
                return app.Trim();
            string db = ReadAppMode(SYNC_URL_KEY);
            if (!string.IsNullOrWhiteSpace(db))
                return db.Trim();
            return null;
        }

        private static bool TryParseMode(string raw, out OperatingMode mode)
        {
            mode = OperatingMode.Monoposte;
            if (string.IsNullOrWhiteSpace(raw)) return false;
            raw = raw.Trim();
            if (raw.Equals("Monoposte", StringComparison.OrdinalIgnoreCase))
            {
                mode = OperatingMode.Monoposte;
                return true;
            }
            // The Connected name is accepted with or without the accent, ignoring case and
            // surrounding whitespace.
            if (raw.Equals("Connected", StringComparison.OrdinalIgnoreCase)
                || raw.Equals("Connecté", StringComparison.OrdinalIgnoreCase)
                || raw.Equals("Connecte", StringComparison.OrdinalIgnoreCase))
            {
                mode = OperatingMode.Connected;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Any exception, such as a missing __AppMode table, is swallowed and returns null, which
        /// sends the caller on to its next source or default.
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
        /// Upsert: ON CONFLICT(key) needs a unique constraint on key, and it overwrites value and
        /// set_at of an existing row, so each key keeps one row. Unlike reads, errors here are not
        /// caught.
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
