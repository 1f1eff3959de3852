/*
 * Checks that EF6 can insert and reread the sale-flow tables on SQLite through CaissePocDbContext.
 * Rows whose user_create is 'poc-test' are first deleted with plain ADO.NET. A product, journal,
 * sale, article and payment are then inserted in parent-to-child order, each parent saved before a
 * child uses its id. The sale is reread and its article count, payment count and amount are
 * compared with what was written. Rows written by a run stay in the database until the next run's
 * pre-cleanup removes them.
 */
using System;
using System.Data.Entity;
using System.Data.SQLite;
using System.Diagnostics;
using System.Linq;
using Telrilor.Caisse.Desktop.Infrastructure.SqliteDev;

namespace Telrilor.Caisse.Desktop.Infrastructure.SqlitePoc
{
    /// <summary>
    /// POC du flux vente sur SQLite via EF6 :
    /// 1. Cleanup des lignes marquées 'poc-test' en ADO.NET direct
    /// 2. INSERT d'un PRODUIT, d'un JOURNAL, d'une VENTE, d'un Article et d'un PAIEMENT
    /// 3. Re-lecture et vérification
    /// </summary>
    public static class SqlitePocTest
    {
        /// <summary>
        /// Has the same three properties as the other TestResult classes but is a distinct type.
        /// </summary>
        public class TestResult
        {
            public bool Success { get; set; }
            public string Message { get; set; }
            public TimeSpan Duration { get; set; }
        }

        /// <summary>
        /// Never throws: every outcome is returned as a TestResult, with Duration measured up to
        /// success or up to the caught exception.
        /// </summary>
        public static TestResult Run()
        {
            var sw = Stopwatch.StartNew();
            try
            {
                // Filled as rows are inserted and used only in the success message.
                int producedVenteId;
                int produitPocId;
                int journalPocId;

                // 0. Pré-cleanup en ADO.NET direct
                string connStr = SqliteBootstrap.GetConnectionString();
                // A separate connection, closed before the test connection opens, so the deletes
                // are finished before EF starts.
                using (var cleanConn = new SQLiteConnection(connStr))
                {
                    cleanConn.Open();
                    using (var cmd = cleanConn.CreateCommand())
                    {
                        // Children are deleted before parents: payments and articles, then sales,
                        // journals and products. Only rows carrying the 'poc-test' marker are
                        // touched, so other data stays.
                        cmd.CommandText = @"
                            DELETE FROM PAIEMENT WHERE user_create = 'poc-test';
                            DELETE FROM Article  WHERE user_create = 'poc-test';
                            DELETE FROM VENTE    WHERE user_create = 'poc-test';
                            DELETE FROM JOURNAL  WHERE user_create = 'poc-test';
                            DELETE FROM PRODUIT  WHERE user_create = 'poc-test';";
                        // All five statements run in this single call.
                        cmd.ExecuteNonQuery();
                    }
                    cleanConn.Close();
                }

                // Nouvelle connection fraîche pour le test lui-même
                using (var conn = new SQLiteConnection(connStr))
                {
                    conn.Open();
                    // The context is built with contextOwnsConnection set, so disposing it also
                    // disposes conn.
                    using (var ctx = new CaissePocDbContext(conn))
                    {
                        // 1. PRODUIT marqueur
                        var produit = new PocProduit
                        {
                            libelle = "POC Produit",
                            bar_code = "POC-001",
                            type_produit = 1,
                            fk_unite = 1,
                            fk_nature = 1,
                            quantite = 0,
                            is_ttc = 0,
                            prix_vente = 9.999m,
                            is_in_caisse = 1,
                            is_raccourci = 0,
                            ordering = 1,
                            STATUS = 0,
                            user_create = "poc-test",
                            date_create = DateTime.Now
                        };
                        ctx.Produits.Add(produit);
                        // Saved at once so produit.id is filled before the article refers to it.
                        ctx.SaveChanges();
                        produitPocId = produit.id;

                        // 2. JOURNAL marqueur
                        var journal = new PocJournal
                        {
                            FK_CAISSE = 9999,
                            state = 0,
                            OUVERTURE = DateTime.Now,
                            fond_de_caisse = 50m,
                            user_create = "poc-test",
                            date_create = DateTime.Now,
                            opUid = Guid.NewGuid().ToString()
                        };
                        ctx.Journaux.Add(journal);
                        ctx.SaveChanges();
                        // Same for the journal id, which the sale needs.
                        journalPocId = journal.id;

                        // 3. VENTE
                        var vente = new PocVente
                        {
                            fk_journal = journalPocId,
                            FK_CLIENT = 19,
                            code = "POC-TK000000001",
                            total = 9.999m,
                            remise = 0m,
                            tva = 1.596m,
                            netApayer = 9.999m,
                            currentComment = "Vente POC",
                            state = 0,
                            user_create = "poc-test",
                            date_create = DateTime.Now,
                            date_vente = DateTime.Now,
                            opUid = Guid.NewGuid().ToString()
                        };
                        ctx.Ventes.Add(vente);
                        ctx.SaveChanges();
                        // Both the article and the payment need the sale id.
                        producedVenteId = vente.id;

                        // 4. Article
                        var article = new PocArticle
                        {
                            FK_VENTE = producedVenteId,
                            FK_PRODUIT = produitPocId,
                            numero = 1,
                            prix = 9.999m,
                            quantite = 1m,
                            remise = 0m,
                            tva = 19m,
                            montant = 9.999m,
                            affected_stocks = "",
                            state = 0,
                            user_create = "poc-test",
                            date_create = DateTime.Now,
                            opUid = Guid.NewGuid().ToString()
                        };
                        // Only added here; the article and the payment are inserted together by
                        // the next SaveChanges.
                        ctx.Articles.Add(article);

                        // 5. PAIEMENT
                        var paiement = new PocPaiement
                        {
                            FK_VENTE = producedVenteId,
                            mode = "Caisse",
                            montant = 9.999m,
                            avance = 10m,
                            reste = -0.001m,
                            date = DateTime.Now,
                            state = 0,
                            user_create = "poc-test",
                            date_create = DateTime.Now,
                            opUid = Guid.NewGuid().ToString()
                        };
                        // reste is montant minus avance: 9.999 − 10 = −0.001.
                        ctx.Paiements.Add(paiement);

                        // Inserts the article and the payment together.
                        ctx.SaveChanges();

                        // 6. Vérification re-lecture
                        var reread = ctx.Ventes.AsNoTracking().FirstOrDefault(x => x.id == producedVenteId);
                        // The VENTE and the counts are read from the database, not from the change
                        // tracker.
                        int persistedArticles = ctx.Articles.Count(x => x.FK_VENTE == producedVenteId);
                        int persistedPaiements = ctx.Paiements.Count(x => x.FK_VENTE == producedVenteId);

                        // Each failed check throws, so its text becomes the failure message
                        // through the catch below.
                        if (reread == null) throw new InvalidOperationException("VENTE non re-lue après INSERT.");
                        if (persistedArticles != 1) throw new InvalidOperationException($"Article count attendu 1, lu {persistedArticles}.");
                        if (persistedPaiements != 1) throw new InvalidOperationException($"PAIEMENT count attendu 1, lu {persistedPaiements}.");
                        // Comparing with the exact 9.999 checks that the three-decimal amount
                        // survives the round trip through SQLite unchanged.
                        if (reread.netApayer != 9.999m) throw new InvalidOperationException($"netApayer corrupt : attendu 9.999, lu {reread.netApayer}.");
                    }
                }

                // Stopped only after every check has passed, so Duration includes the rereads.
                sw.Stop();
                return new TestResult
                {
                    Success = true,
                    Duration = sw.Elapsed,
                    Message = $"OK — VENTE id={producedVenteId}, JOURNAL id={journalPocId}, PRODUIT id={produitPocId}"
                };
            }
            catch (Exception ex)
            {
                sw.Stop();
                var msg = ex.Message;
                var inner = ex.InnerException;
                int depth = 1;
                // At most four inner messages are added, since depth runs from 1 to 4; any deeper
                // exceptions are dropped.
                while (inner != null && depth < 5)
                {
                    msg += $" || [{depth}] " + inner.Message;
                    inner = inner.InnerException;
                    depth++;
                }
                return new TestResult { Success = false, Duration = sw.Elapsed, Message = msg };
            }
        }
    }
}
