using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using Telrilor.BusinessLogic.Results;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop.Common;

namespace Telrilor.Caisse.Desktop.Infrastructure
{
    /// <summary>Ce que l'assistant de configuration écrit, sans WPF : fichier de données, base, modes.</summary>
    public static class SetupApplier
    {
        /// <summary>
        /// Remplace le fichier de données par une copie de <paramref name="sourcePath"/> (import) ou par un
        /// fichier vide (null : réinitialisation), puis crée le schéma manquant. Un fichier importé qui
        /// n'est pas une base SQLite est refusé avant d'effacer quoi que ce soit. Les lignes de licence du
        /// poste (__AppMode 'licence…') passent dans le nouveau fichier : l'évaluation ne repart pas de zéro.
        /// </summary>
        public static SqliteBootstrapResult ReplaceDataFile(string sourcePath)
        {
            string path = SqliteBootstrap.DatabasePath;
            var licence = new List<object[]>();
            try
            {
                if (sourcePath != null)
                    Run("Data Source=" + sourcePath + ";Version=3;FailIfMissing=True;", cmd =>
                    {
                        cmd.CommandText = "SELECT count(*) FROM sqlite_master";
                        cmd.ExecuteScalar();
                    });
                if (File.Exists(path))
                    Run(SqliteBootstrap.GetConnectionString(), cmd =>
                    {
                        cmd.CommandText = "SELECT key, value, set_at FROM __AppMode WHERE key LIKE 'licence%'";
                        using (var r = cmd.ExecuteReader())
                            while (r.Read()) licence.Add(new[] { r[0], r[1], r[2] });
                    });
                SQLiteConnection.ClearAllPools();
                if (sourcePath != null) File.Copy(sourcePath, path, true);
                else File.Delete(path);
            }
            catch (Exception ex)
            {
                return new SqliteBootstrapResult { Success = false, Message = ex.Message, DatabasePath = path };
            }
            AppMode.Invalidate();
            AppServiceMode.Invalidate();
            var result = SqliteBootstrap.EnsureCreated();
            if (!result.Success) return result;
            try
            {
                Run(SqliteBootstrap.GetConnectionString(), cmd =>
                {
                    cmd.CommandText = "INSERT INTO __AppMode(key, value, set_at) VALUES(@k, @v, @s) " +
                        "ON CONFLICT(key) DO UPDATE SET value = excluded.value, set_at = excluded.set_at;";
                    foreach (var row in licence)
                    {
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@k", row[0]);
                        cmd.Parameters.AddWithValue("@v", row[1]);
                        cmd.Parameters.AddWithValue("@s", row[2]);
                        cmd.ExecuteNonQuery();
                    }
                });
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
            }
            return result;
        }

        private static void Run(string connectionString, Action<SQLiteCommand> action)
        {
            using (var conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                using (var cmd = conn.CreateCommand()) action(cmd);
            }
        }

        /// <summary>La base d'abord (SetupService), puis les modes : AppMode.Persist en dernier marque la caisse configurée.</summary>
        public static OperationResult Apply(SetupModel m, OperatingMode mode, string syncServerUrl, ServiceMode service)
        {
            OperationResult result;
            using (var ctx = AppDbContextFactory.Create())
                result = new SetupService(ctx, new DesktopCurrentUser()).ApplyConfiguration(m);
            if (!result.Success) return result;
            AppServiceMode.Persist(service);
            AppServiceMode.PersistActivity(m.ActivityKey);
            AppMode.Persist(mode, syncServerUrl);
            return result;
        }
    }
}
