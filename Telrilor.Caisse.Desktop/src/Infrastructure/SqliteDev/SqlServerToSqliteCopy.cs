/*
 * Copies the rows of every table that exists both in the SQL Server database (dbo schema) and in
 * the local SQLite database into SQLite, then returns a summary. RunFullCopy opens both
 * connections and turns SQLite foreign key checks off. It copies the fixed ordered list first,
 * then any other shared tables in alphabetical order, then turns the checks back on. CopyTable
 * does the work for one table: it reads the column names from the source, empties the target
 * table, and inserts all rows in one transaction, converting some value types. An error in an
 * ordered table ends the whole run, while an error in a remaining table is recorded and skipped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Diagnostics;
using System.Linq;

namespace Telrilor.Caisse.Desktop.Infrastructure.SqliteDev
{
    /// <summary>
    /// Copie complète SQL Server → SQLite.
    /// </summary>
    public static class SqlServerToSqliteCopy
    {
        /// <summary>
        /// Summary returned by RunFullCopy; Success is true even when some remaining tables failed,
        /// since those failures are caught inside the copy loop.
        /// </summary>
        public class CopyResult
        {
            public bool Success { get; set; }
            public string Message { get; set; }
            public TimeSpan Duration { get; set; }
            public int TotalRows { get; set; }
            /// <summary>
            /// Maps each copied table to its row count, or to -1 for a remaining table whose copy
            /// threw; skipped tables get no entry and TotalRows adds only non-negative counts.
            /// </summary>
            public Dictionary<string, int> RowsPerTable { get; } = new Dictionary<string, int>();
        }

        // Tables à copier dans l'ordre des dépendances
        public static readonly string[] OrderedTables = new[]
        {
            "UNITE", "TVA", "NATURE", "IMAGES",
            "TIER", "MAGASIN", "GENERAL_PARAMS", "PARAMETRES", "COUNTER",
            "AspNetRoles", "AspNetUsers", "AspNetUserRoles",
            "FAMILLE", "SOUSoFAMILLE", "POINToVENTE", "CAISSE",
            "PRODUIT", "SHORTCUT", "STOCK", "JOURNAL",
            "VENTE", "Article", "PAIEMENT", "CREANCE",
            // Tables de statistiques
            "STAToJOURoPRODUIT", "STAToJOURoMODE",
            "STAToJOURoCLIENT", "STAToSALEoFLOW"
        };

        /// <summary>
        /// Exécute la copie complète. Fonction synchrone (bloquante) -- à appeler depuis un thread.
        /// <paramref name="progress"/> est appelé à chaque table pour mettre à jour l'UI.
        /// </summary>
        public static CopyResult RunFullCopy(
            string sqlServerConnectionString,
            Action<string> progress = null)
        {
            // Timing starts before the connections open, so Duration includes connecting and table
            // discovery.
            var sw = Stopwatch.StartNew();
            var result = new CopyResult();

            try
            {
                using (var src = new SqlConnection(sqlServerConnectionString))
                using (var dst = new SQLiteConnection(SqliteBootstrap.GetConnectionString()))
                {
                    src.Open();
                    dst.Open();

                    // Désactive les FK SQLite pendant la copie (on les réactive ensuite)
                    using (var cmd = dst.CreateCommand())
                    {
                        cmd.CommandText = "PRAGMA foreign_keys = OFF;";
                        cmd.ExecuteNonQuery();
                    }

                    // Découvre les tables disponibles dans SQLite cible
                    var availableSqliteTables = DiscoverSqliteTables(dst);

                    // Découvre aussi les tables disponibles dans SQL Server
                    var allSqlServerTables = DiscoverSqlServerTables(src);

                    // Liste ordonnée : d'abord les tables prévues, PUIS le reste alphabétique
                    var orderedSet = new HashSet<string>(OrderedTables, StringComparer.OrdinalIgnoreCase);

                    // A table is copied only if its name appears in both discovered lists,
                    // compared case-insensitively; an exception here is not caught per table and
                    // falls through to the outer catch, leaving earlier tables already committed.
                    foreach (var table in OrderedTables)
                    {
                        if (!availableSqliteTables.Contains(table, StringComparer.OrdinalIgnoreCase) ||
                            !allSqlServerTables.Contains(table, StringComparer.OrdinalIgnoreCase))
                        {
                            progress?.Invoke($"  {table} : SKIP (absent côté source ou cible)");
                            continue;
                        }

                        progress?.Invoke($"Copie {table}…");
                        var count = CopyTable(src, dst, table);
                        result.RowsPerTable[table] = count;
                        result.TotalRows += count;
                        progress?.Invoke($"  {table} : {count} lignes");
                    }

                    // Tables restantes (hors liste ordonnée, présentes des deux côtés)
                    var remaining = availableSqliteTables
                        .Where(t => !orderedSet.Contains(t))
                        .Where(t => allSqlServerTables.Contains(t, StringComparer.OrdinalIgnoreCase))
                        .OrderBy(t => t, StringComparer.OrdinalIgnoreCase)
                        .ToList();

                    // Tables found in SQLite but not in OrderedTables (case-insensitive set) and
                    // also present in SQL Server, sorted by name.
                    foreach (var table in remaining)
                    {
                        progress?.Invoke($"Copie {table} (non-caisse)…");
                        try
                        {
                            var count = CopyTable(src, dst, table);
                            result.RowsPerTable[table] = count;
                            result.TotalRows += count;
                            progress?.Invoke($"  {table} : {count} lignes");
                        }
                        catch (Exception exTable)
                        {
                            progress?.Invoke($"  {table} : ÉCHEC ({exTable.Message}) — ignoré");
                            // The insert transaction was not committed, so it rolls back on
                            // dispose, but the DELETE in CopyTable already ran, so the target
                            // table stays empty.
                            result.RowsPerTable[table] = -1;
                        }
                    }

                    // Réactive les FK
                    using (var cmd = dst.CreateCommand())
                    {
                        // Not reached if an earlier step throws; the connection is then disposed
                        // with checks still off.
                        cmd.CommandText = "PRAGMA foreign_keys = ON;";
                        cmd.ExecuteNonQuery();
                    }
                }

                sw.Stop();
                result.Success = true;
                result.Duration = sw.Elapsed;
                // Example: counts 10, 0 and -1 give okCount 2 and failCount 1.
                var okCount = result.RowsPerTable.Values.Count(v => v >= 0);
                var failCount = result.RowsPerTable.Values.Count(v => v < 0);
                result.Message =
                    $"Copie OK — {result.TotalRows} lignes / {okCount} tables OK, {failCount} en erreur, " +
                    $"en {sw.Elapsed.TotalSeconds:0.0}s";
                return result;
            }
            catch (Exception ex)
            {
                sw.Stop();
                result.Success = false;
                result.Duration = sw.Elapsed;
                var detail = ex.Message;
                var ie = ex.InnerException;
                var depth = 1;
                // Appends at most four inner exception messages, numbered from 1; for ex → A → B
                // the text is "ex || [1] A || [2] B".
                while (ie != null && depth < 5)
                {
                    detail += $" || [{depth}] " + ie.Message;
                    ie = ie.InnerException;
                    depth++;
                }
                result.Message = detail;
                return result;
            }
        }

        /// <summary>
        /// Returns user table names, excluding SQLite's internal sqlite_ tables and names starting
        /// with two underscores; the backslash escape is needed because an underscore is a
        /// single-character wildcard in LIKE.
        /// </summary>
        private static List<string> DiscoverSqliteTables(SQLiteConnection dst)
        {
            var tables = new List<string>();
            using (var cmd = dst.CreateCommand())
            {
                cmd.CommandText = @"SELECT name FROM sqlite_master WHERE type='table' AND name NOT LIKE 'sqlite_%' AND name NOT LIKE '\_\_%' ESCAPE '\' ORDER BY name";
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                        tables.Add(reader.GetString(0));
                }
            }
            return tables;
        }

        /// <summary>
        /// Returns only base tables in the dbo schema, so views and other schemas are never copied.
        /// </summary>
        private static List<string> DiscoverSqlServerTables(SqlConnection src)
        {
            var tables = new List<string>();
            using (var cmd = src.CreateCommand())
            {
                cmd.CommandText = @"SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE='BASE TABLE' AND TABLE_SCHEMA='dbo' ORDER BY TABLE_NAME";
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                        tables.Add(reader.GetString(0));
                }
            }
            return tables;
        }

        private static int CopyTable(SqlConnection src, SQLiteConnection dst, string tableName)
        {
            // 1. Lire le schéma (colonnes)
            var columns = new List<string>();
            using (var cmd = src.CreateCommand())
            {
                // TOP 0 with SchemaOnly yields column names without rows; their order matches the
                // later SELECT *, so parameter @p{i} lines up with reader column i.
                cmd.CommandText = $"SELECT TOP 0 * FROM [{tableName}]";
                using (var reader = cmd.ExecuteReader(CommandBehavior.SchemaOnly))
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                        columns.Add(reader.GetName(i));
                }
            }

            // 2. Vide la table cible
            using (var cmd = dst.CreateCommand())
            {
                // Runs outside the insert transaction and commits on its own, before any rows are
                // read.
                cmd.CommandText = $"DELETE FROM [{tableName}]";
                cmd.ExecuteNonQuery();
            }

            // 3. Prépare insert
            var colList = string.Join(",", columns.Select(c => $"[{c}]"));
            // For columns A and B this gives "[A],[B]" for colList and "@p0,@p1" for paramList.
            var paramList = string.Join(",", columns.Select((c, i) => $"@p{i}"));
            var insertSql = $"INSERT INTO [{tableName}] ({colList}) VALUES ({paramList})";

            // 4. Lit et insère dans une transaction
            int rowsCopied = 0;
            using (var cmd = src.CreateCommand())
            {
                cmd.CommandText = $"SELECT * FROM [{tableName}]";
                using (var reader = cmd.ExecuteReader())
                {
                    // One transaction per table, so each table's inserts are committed together
                    // while the SQL Server reader stays open.
                    using (var transaction = dst.BeginTransaction())
                    {
                        using (var insertCmd = dst.CreateCommand())
                        {
                            insertCmd.CommandText = insertSql;
                            insertCmd.Transaction = transaction;
                            // Parameters are created once and only their values are replaced for
                            // each row.
                            for (int i = 0; i < columns.Count; i++)
                                insertCmd.Parameters.Add(new SQLiteParameter($"@p{i}"));

                            while (reader.Read())
                            {
                                for (int i = 0; i < columns.Count; i++)
                                {
                                    var value = reader.GetValue(i);
                                    // NULL passes through; bool becomes 1 or 0; DateTime becomes
                                    // text with millisecond precision; Guid becomes its string
                                    // form; other values are passed unchanged.
                                    if (value == DBNull.Value)
                                        insertCmd.Parameters[i].Value = DBNull.Value;
                                    else if (value is bool b)
                                        insertCmd.Parameters[i].Value = b ? 1 : 0;
                                    else if (value is DateTime dt)
                                        insertCmd.Parameters[i].Value = dt.ToString("yyyy-MM-dd HH:mm:ss.fff");
                                    else if (value is Guid guid)
                                        insertCmd.Parameters[i].Value = guid.ToString();
                                    else
                                        insertCmd.Parameters[i].Value = value;
                                }
                                insertCmd.ExecuteNonQuery();
                                rowsCopied++;
                            }

                            // Reached only after every row is inserted; an exception before this
                            // leaves the transaction uncommitted, so disposing it rolls back all
                            // rows of this table.
                            transaction.Commit();
                        }
                    }
                }
            }

            // Number of rows inserted, which is also the number of rows read from the source.
            return rowsCopied;
        }
    }
}
