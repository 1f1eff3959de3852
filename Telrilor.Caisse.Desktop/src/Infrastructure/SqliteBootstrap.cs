/*
 * Creates the local SQLite database file when it is missing and brings its schema in line with a
 * fixed list of CREATE TABLE IF NOT EXISTS statements. DatabasePath is shared static state, and
 * GetConnectionString reads it again on every call. EnsureCreated makes the folder and the file,
 * then runs every statement of Schema inside one transaction on one connection, so a run either
 * adds all the missing tables or keeps none. Exceptions do not leave EnsureCreated: they come back
 * as a SqliteBootstrapResult with Success false, so callers must check Success before using the
 * file.
 */
using System;
using System.Data.SQLite;
using System.IO;

namespace Telrilor.Caisse.Desktop.Infrastructure
{
    /// <summary>
    /// Outcome of EnsureCreated, built afresh on each call and never shared between calls.
    /// </summary>
    public class SqliteBootstrapResult
    {
        /// <summary>
        /// False for a blank path and for any exception caught during creation; true only after the
        /// schema transaction committed.
        /// </summary>
        public bool Success { get; set; }
        /// <summary>
        /// Text ready to show: the path after "créée" or "prête" on success, or a French prefix
        /// plus the exception message on failure.
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// Holds the path value read at the start of EnsureCreated, so it is filled even when
        /// Success is false.
        /// </summary>
        public string DatabasePath { get; set; }
    }

    /// <summary>
    /// Creates the local SQLite file and its schema. Every table is created with
    /// CREATE TABLE IF NOT EXISTS, so running it on an existing file changes nothing.
    /// </summary>
    public static class SqliteBootstrap
    {
        /// <summary>
        /// Path of the database file: %ProgramData%\Telrilor\Caisse\caisse.db by default. Tests
        /// point it at a temporary file.
        /// </summary>
        public static string DatabasePath { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Telrilor", "Caisse", "caisse.db");

        /// <summary>
        /// Built from the current DatabasePath each time, so pointing the property at another file
        /// redirects every later connection without further setup.
        /// </summary>
        public static string GetConnectionString()
        {
            // No FailIfMissing option is set, so opening a path whose file does not exist gives an
            // empty database instead of an error; EnsureCreated creates the file itself beforehand
            // anyway.
            return "Data Source=" + DatabasePath + ";Version=3;";
        }

        /// <summary>
        /// Creates the folder, the file and the schema when absent. Never throws: a failure comes
        /// back with Success = false and the error in Message.
        /// </summary>
        public static SqliteBootstrapResult EnsureCreated()
        {
            // Read once so that the blank check, the folder, the file test and the returned
            // DatabasePath all use the same value.
            string path = DatabasePath;
            try
            {
                // A null, empty or whitespace path returns this specific message rather than
                // letting Path.GetFullPath throw a generic argument error.
                if (string.IsNullOrWhiteSpace(path))
                    return new SqliteBootstrapResult { Success = false, Message = "Chemin de la base SQLite non défini.", DatabasePath = path };

                // GetFullPath comes first so that a relative path such as "caisse.db" yields the
                // current directory as its folder; GetDirectoryName alone would return an empty
                // string for it.
                string folder = Path.GetDirectoryName(Path.GetFullPath(path));
                // CreateDirectory creates every missing level and does nothing when the folder
                // already exists; the empty check skips a path at a drive root, whose directory
                // name comes back null.
                if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);

                // Taken before the file is created so that the success message can tell a new base
                // from an existing one.
                bool created = !File.Exists(path);
                // Creates an empty database file only when none exists; an existing file, with its
                // data, is never overwritten here.
                if (created) SQLiteConnection.CreateFile(path);

                // A single connection serves the whole schema run and is disposed even when a
                // statement throws.
                using (var conn = new SQLiteConnection(GetConnectionString()))
                {
                    conn.Open();
                    // One transaction for every statement: if one fails, the exception skips
                    // Commit, disposing tx rolls back, and no table from this run stays in the
                    // file.
                    using (var tx = conn.BeginTransaction())
                    {
                        // Statements run in array order. With no REFERENCES clauses, no table
                        // depends on another being created first, so new statements can go
                        // anywhere in the list.
                        foreach (string sql in Schema)
                        {
                            // A fresh command per statement, disposed right after it runs.
                            using (var cmd = conn.CreateCommand())
                            {
                                // Each command is enlisted explicitly so that it runs inside the
                                // open transaction.
                                cmd.Transaction = tx;
                                cmd.CommandText = sql;
                                // IF NOT EXISTS skips a table that is already there even when its
                                // columns differ from the statement, so columns are never added to
                                // or altered in an existing table here.
                                cmd.ExecuteNonQuery();
                            }
                        }
                        // Reached only after every statement succeeded; on an up-to-date file the
                        // commit changes nothing.
                        tx.Commit();
                    }
                }

                // For example, the first run on a new machine reports "Base SQLite créée : " plus
                // the path, and every later run reports "Base SQLite prête : " plus the path.
                return new SqliteBootstrapResult
                {
                    Success = true,
                    Message = (created ? "Base SQLite créée : " : "Base SQLite prête : ") + path,
                    DatabasePath = path
                };
            }
            catch (Exception ex)
            {
                // Any failure lands here, such as a folder without write rights, a locked file or
                // a file that is not a SQLite database. The message keeps a fixed French prefix
                // before the exception text.
                return new SqliteBootstrapResult
                {
                    Success = false,
                    Message = "Initialisation SQLite impossible : " + ex.Message,
                    DatabasePath = path
                };
            }
        }

        // Conventions: "id INTEGER PRIMARY KEY AUTOINCREMENT" so that EF reads generated ids back;
        // AspNet* ids are TEXT; booleans are BIT holding 0/1; money is NUMERIC; dates DATETIME.
        // No REFERENCES clause: foreign keys are not enforced on the local file. Columns whose
        // entity property is a non-nullable value type are NOT NULL with a default, the others
        // are nullable. Each column here is a property of the Telrilor.Models entity of the same
        // table (EF selects them all), plus the POC columns of SqlitePocModels.
        private static readonly string[] Schema =
        {
            @"CREATE TABLE IF NOT EXISTS __AppMode (
                key TEXT NOT NULL PRIMARY KEY,
                value TEXT,
                set_at TEXT)",

            // ---- Referentials ----
            @"CREATE TABLE IF NOT EXISTS UNITE (
                id INTEGER PRIMARY KEY AUTOINCREMENT,
                libelle TEXT,
                divisible BIT NOT NULL DEFAULT 0)",

            @"CREATE TABLE IF NOT EXISTS NATURE (
                id INTEGER PRIMARY KEY AUTOINCREMENT,
                libelle TEXT)",

            @"CREATE TABLE IF NOT EXISTS MARQUE (
                id INTEGER PRIMARY KEY AUTOINCREMENT,
                libelle TEXT)",

            @"CREATE TABLE IF NOT EXISTS TVA (
                id INTEGER PRIMARY KEY AUTOINCREMENT,
                libelle TEXT,
                valeur NUMERIC,
                par_defaut BIT)",

            @"CREATE TABLE IF NOT EXISTS IMAGES (
                id INTEGER PRIMARY KEY AUTOINCREMENT,
                image BLOB)",

            @"CREATE TABLE IF NOT EXISTS MAGASIN (
                id INTEGER PRIMARY KEY AUTOINCREMENT)",

            @"CREATE TABLE IF NOT EXISTS POINToVENTE (
                id INTEGER PRIMARY KEY AUTOINCREMENT,
                fk_magasin INTEGER)",

            @"CREATE TABLE IF NOT EXISTS CAISSE (
                id INTEGER PRIMARY KEY AUTOINCREMENT,
                FK_POINT_VENTE INTEGER NOT NULL DEFAULT 0)",

            // type_tier: 0 Client, 1 Fournisseur (enum TiersType).
            @"CREATE TABLE IF NOT EXISTS TIER (
                id INTEGER PRIMARY KEY AUTOINCREMENT,
                nom TEXT,
                tel TEXT,
                matricule_fiscale TEXT,
                email TEXT,
                adresse TEXT,
                type_tier INTEGER,
                STATUS INTEGER NOT NULL DEFAULT 0,
                is_moral BIT NOT NULL DEFAULT 0,
                user_create TEXT,
                date_create DATETIME)",

            @"CREATE TABLE IF NOT EXISTS GENERAL_PARAMS (
                id INTEGER PRIMARY KEY AUTOINCREMENT,
                business_name TEXT,
                logo BLOB,
                denomination_sociale TEXT,
                matricule_fiscal TEXT,
                adresse_complete TEXT,
                adress TEXT,
                telephone TEXT,
                phone TEXT,
                numero_serie_caisse TEXT)",

            @"CREATE TABLE IF NOT EXISTS PARAMETRES (
                id INTEGER PRIMARY KEY AUTOINCREMENT,
                cle TEXT NOT NULL UNIQUE,
                valeur TEXT)",

            @"CREATE TABLE IF NOT EXISTS COUNTER (
                id INTEGER PRIMARY KEY AUTOINCREMENT)",

            // ---- Users ----
            @"CREATE TABLE IF NOT EXISTS AspNetRoles (
                Id TEXT NOT NULL PRIMARY KEY,
                Name TEXT)",

            @"CREATE TABLE IF NOT EXISTS AspNetUsers (
                Id TEXT NOT NULL PRIMARY KEY,
                UserName TEXT,
                NomComplet TEXT,
                Email TEXT,
                Fonction TEXT,
                PIN TEXT,
                Status INTEGER NOT NULL DEFAULT 0,
                have_to_change_pin BIT NOT NULL DEFAULT 0)",

            @"CREATE TABLE IF NOT EXISTS AspNetUserRoles (
                UserId TEXT NOT NULL,
                RoleId TEXT NOT NULL,
                PRIMARY KEY (UserId, RoleId))",

            // ---- Catalogue ----
            // status: null or 0 active, 2 deleted.
            @"CREATE TABLE IF NOT EXISTS FAMILLE (
                id INTEGER PRIMARY KEY AUTOINCREMENT,
                libelle TEXT,
                status INTEGER)",

            @"CREATE TABLE IF NOT EXISTS SOUSoFAMILLE (
                id INTEGER PRIMARY KEY AUTOINCREMENT,
                libelle TEXT,
                status INTEGER,
                fk_famille INTEGER)",

            // is_ttc, is_in_caisse and is_raccourci hold 0/1 (the POC reads them as int).
            @"CREATE TABLE IF NOT EXISTS PRODUIT (
                id INTEGER PRIMARY KEY AUTOINCREMENT,
                libelle TEXT,
                bar_code TEXT,
                type_produit INTEGER NOT NULL DEFAULT 2,
                fk_famille INTEGER,
                fk_sous_famille INTEGER,
                fk_nature INTEGER NOT NULL DEFAULT 0,
                fk_unite INTEGER NOT NULL DEFAULT 0,
                fk_tva INTEGER,
                fk_marque INTEGER,
                prix_vente NUMERIC,
                prix_achat NUMERIC,
                prix_min NUMERIC,
                quantite INTEGER NOT NULL DEFAULT 0,
                is_ttc INTEGER NOT NULL DEFAULT 1,
                is_in_caisse BIT NOT NULL DEFAULT 0,
                is_raccourci BIT,
                ordering INTEGER,
                STATUS INTEGER NOT NULL DEFAULT 0,
                FK_IMAGE INTEGER,
                user_create TEXT,
                date_create DATETIME NOT NULL DEFAULT (datetime('now','localtime')))",

            @"CREATE TABLE IF NOT EXISTS SHORTCUT (
                id INTEGER PRIMARY KEY AUTOINCREMENT,
                fk_caisse INTEGER NOT NULL DEFAULT 0,
                fk_produit INTEGER NOT NULL DEFAULT 0)",

            // Stock movements: the stock of a product is SUM(quantite) of its rows.
            @"CREATE TABLE IF NOT EXISTS STOCK (
                id INTEGER PRIMARY KEY AUTOINCREMENT,
                fk_produit INTEGER NOT NULL DEFAULT 0,
                fk_magasin INTEGER NOT NULL DEFAULT 0,
                fk_tva INTEGER NOT NULL DEFAULT 0,
                fk_fournisseur INTEGER NOT NULL DEFAULT 0,
                fk_marque INTEGER,
                inventaire BIT,
                state INTEGER NOT NULL DEFAULT 0,
                quantite NUMERIC NOT NULL DEFAULT 0,
                reference TEXT,
                date_create DATETIME,
                user_create TEXT)",

            // ---- Sessions and sales ----
            @"CREATE TABLE IF NOT EXISTS JOURNAL (
                id INTEGER PRIMARY KEY AUTOINCREMENT,
                FK_CAISSE INTEGER,
                state INTEGER NOT NULL DEFAULT 0,
                OUVERTURE DATETIME NOT NULL DEFAULT (datetime('now','localtime')),
                FERMETURE DATETIME,
                Z_NUMBER INTEGER,
                fond_de_caisse NUMERIC,
                user_create TEXT,
                date_create DATETIME,
                opUid TEXT,
                cash_compte NUMERIC,
                ecart_caisse NUMERIC,
                commentaire_cloture TEXT,
                user_cloture TEXT)",

            @"CREATE TABLE IF NOT EXISTS VENTE (
                id INTEGER PRIMARY KEY AUTOINCREMENT,
                fk_journal INTEGER NOT NULL DEFAULT 0,
                FK_CLIENT INTEGER NOT NULL DEFAULT 19,
                code TEXT,
                total NUMERIC NOT NULL DEFAULT 0,
                remise NUMERIC,
                tva NUMERIC,
                netApayer NUMERIC NOT NULL DEFAULT 0,
                currentComment TEXT,
                state INTEGER NOT NULL DEFAULT 0,
                user_create TEXT,
                date_create DATETIME NOT NULL DEFAULT (datetime('now','localtime')),
                date_vente DATETIME NOT NULL DEFAULT (datetime('now','localtime')),
                opUid TEXT,
                fk_table INTEGER)",

            @"CREATE TABLE IF NOT EXISTS Article (
                id INTEGER PRIMARY KEY AUTOINCREMENT,
                FK_VENTE INTEGER NOT NULL DEFAULT 0,
                FK_PRODUIT INTEGER NOT NULL DEFAULT 0,
                numero INTEGER,
                prix NUMERIC NOT NULL DEFAULT 0,
                quantite NUMERIC NOT NULL DEFAULT 0,
                remise NUMERIC,
                tva NUMERIC,
                montant NUMERIC NOT NULL DEFAULT 0,
                affected_stocks TEXT,
                state INTEGER NOT NULL DEFAULT 0,
                user_create TEXT,
                date_create DATETIME NOT NULL DEFAULT (datetime('now','localtime')),
                opUid TEXT)",

            @"CREATE TABLE IF NOT EXISTS CREANCE (
                id INTEGER PRIMARY KEY AUTOINCREMENT,
                FK_CLIENT INTEGER NOT NULL DEFAULT 0,
                FK_VENTE INTEGER,
                montant NUMERIC NOT NULL DEFAULT 0,
                reste NUMERIC NOT NULL DEFAULT 0,
                state INTEGER NOT NULL DEFAULT 0,
                date_create DATETIME,
                user_create TEXT)",

            @"CREATE TABLE IF NOT EXISTS PAIEMENT (
                id INTEGER PRIMARY KEY AUTOINCREMENT,
                FK_VENTE INTEGER NOT NULL DEFAULT 0,
                FK_CREANCE INTEGER,
                mode TEXT,
                montant NUMERIC NOT NULL DEFAULT 0,
                avance NUMERIC NOT NULL DEFAULT 0,
                reste NUMERIC NOT NULL DEFAULT 0,
                banque TEXT,
                titulaire TEXT,
                num_transaction TEXT,
                compagnie TEXT,
                numCheque TEXT,
                numCarte TEXT,
                numCoupon TEXT,
                nom TEXT,
                date DATETIME NOT NULL DEFAULT (datetime('now','localtime')),
                state INTEGER NOT NULL DEFAULT 0,
                user_create TEXT,
                date_create DATETIME NOT NULL DEFAULT (datetime('now','localtime')),
                opUid TEXT)",

            // ---- Statistics tables (mapped, not filled by the till) ----
            @"CREATE TABLE IF NOT EXISTS STAToJOURoPRODUIT (
                id INTEGER PRIMARY KEY AUTOINCREMENT,
                fk_caisse INTEGER NOT NULL DEFAULT 0,
                fk_journal INTEGER NOT NULL DEFAULT 0)",

            @"CREATE TABLE IF NOT EXISTS STAToJOURoMODE (
                id INTEGER PRIMARY KEY AUTOINCREMENT,
                fk_caisse INTEGER NOT NULL DEFAULT 0,
                fk_journal INTEGER NOT NULL DEFAULT 0)",

            @"CREATE TABLE IF NOT EXISTS STAToJOURoCLIENT (
                id INTEGER PRIMARY KEY AUTOINCREMENT)",

            @"CREATE TABLE IF NOT EXISTS STAToSALEoFLOW (
                id INTEGER PRIMARY KEY AUTOINCREMENT)",

            // Restaurant tables (TableService). col/row: place on the plan, -1 = not placed.
            // A table's order is its parked sale (VENTE.state 3, VENTE.fk_table).
            @"CREATE TABLE IF NOT EXISTS RESTO_TABLE (
                id INTEGER PRIMARY KEY AUTOINCREMENT,
                libelle TEXT,
                col INTEGER NOT NULL DEFAULT -1,
                row INTEGER NOT NULL DEFAULT -1,
                is_counter BIT NOT NULL DEFAULT 0)",

            // Audit log (AuditService, parameterised SQL; not in the EF model).
            @"CREATE TABLE IF NOT EXISTS AUDIT_LOG (
                id INTEGER PRIMARY KEY AUTOINCREMENT,
                date_action DATETIME,
                action TEXT,
                entity TEXT,
                entity_id INTEGER,
                user_name TEXT,
                user_id TEXT,
                details TEXT)"
        };
    }
}
