using System;
using System.Data.SQLite;
using System.Globalization;
using System.Threading;
using Telrilor.Caisse.Desktop.Infrastructure;

namespace Telrilor.Caisse.Desktop.Common
{
    /// <summary>
    /// Multilingue des FENÊTRES.
    ///
    /// Principe C# + XAML pur : chaque .xaml contient des clés {x:Static loc:Strings.Xxx} ou {loc:Tr Xxx},
    /// le C# ne traduit pas. La langue s'applique au DÉMARRAGE, avant l'instanciation de la
    /// MainWindow : Thread.CurrentUICulture est FIGÉ au moment où WPF résout les {x:Static}.
    /// Changer la langue EXIGE donc un redémarrage.
    ///
    /// Persistance : __AppMode(key='ui_lang', value='fr'|'en'|'es'|'pt'|'ar'|…) ; 'ar' est RTL.
    /// </summary>
    public static class LocalizationManager
    {
        public const string DefaultLang = "fr";
        private const string LangKey = "ui_lang";

        /// <summary>
        /// Codes supportés par les ressources.
        /// </summary>
        public static readonly string[] SupportedCodes = { "fr", "en", "es", "pt", "ar" };

        public static bool IsRtl
        {
            get
            {
                // Follows the thread's UI culture, so it only matches the saved language after
                // ApplyStartupCulture.
                try { return CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft; }
                catch { return false; }
            }
        }

        public static string NativeName(string code)
        {
            switch ((code ?? string.Empty).Trim().ToLowerInvariant())
            {
                case "en": return "English";
                case "es": return "Español";
                case "pt": return "Português";
                case "ar": return "العربية";
                // Unknown, empty or null codes get the French name, matching DefaultLang.
                default: return "Français";
            }
        }

        /// <summary>
        /// Any database error, a missing row or a blank value gives DefaultLang, so startup never
        /// fails over the language.
        /// </summary>
        public static string Read()
        {
            try
            {
                using (var conn = new SQLiteConnection(SqliteBootstrap.GetConnectionString()))
                {
                    conn.Open();
                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "SELECT value FROM __AppMode WHERE key = @k LIMIT 1;";
                        cmd.Parameters.AddWithValue("@k", LangKey);
                        var obj = cmd.ExecuteScalar();
                        var value = obj == null || obj == DBNull.Value ? null : obj.ToString();
                        // The stored code is returned as is, not checked against SupportedCodes;
                        // Apply deals with codes it doesn't know.
                        return string.IsNullOrWhiteSpace(value) ? DefaultLang : value.Trim();
                    }
                }
            }
            catch { return DefaultLang; }
        }

        /// <summary>
        /// Upsert on the key keeps a single row per setting; unlike Read, errors are passed to the
        /// caller.
        /// </summary>
        public static void Persist(string code)
        {
            if (string.IsNullOrWhiteSpace(code)) code = DefaultLang;
            using (var conn = new SQLiteConnection(SqliteBootstrap.GetConnectionString()))
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "INSERT INTO __AppMode(key, value, set_at) VALUES(@k, @v, datetime('now','localtime')) ON CONFLICT(key) DO UPDATE SET value = excluded.value, set_at = excluded.set_at;";
                    cmd.Parameters.AddWithValue("@k", LangKey);
                    cmd.Parameters.AddWithValue("@v", code.Trim());
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Code vide → DefaultLang ; code non reconnu → langue inchangée.
        /// </summary>
        public static void Apply(string code)
        {
            if (string.IsNullOrWhiteSpace(code)) code = DefaultLang;
            // Only the current thread's UI culture changes, so this must run on the UI thread
            // before any XAML window is built.
            try { Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(code.Trim()); }
            catch { /* code non reconnu → on garde la langue précédente */ }
            Localization.LocProvider.Instance.Refresh();
        }

        /// <summary>
        /// À appeler depuis App.OnStartup, AVANT toute instanciation de fenêtre XAML.
        /// </summary>
        public static void ApplyStartupCulture()
        {
            Apply(Read());
        }
    }
}
