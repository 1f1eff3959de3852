/*
 * Runs an end-to-end sale through the real business services against the database from
 * AppDbContextFactory. It creates a throwaway CAISSE and PRODUIT, opens a journal session, records
 * a cash sale, rereads it in a fresh context and closes the journal. The ids of created rows are
 * kept in locals so the finally block can pass them to Cleanup, which removes those rows whether
 * the run succeeded, returned early through Fail or threw. Every outcome, exceptions included,
 * comes back as a TestResult.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Telrilor.BusinessLogic.Abstractions;
using Telrilor.BusinessLogic.Services;
using Telrilor.Models;

namespace Telrilor.Caisse.Desktop.Infrastructure.SqliteDev
{
    /// <summary>
    /// POC de bout en bout du flux vente sur SQLite.
    /// </summary>
    public static class SaleFlowPocTest
    {
        public class TestResult
        {
            public bool Success { get; set; }
            public string Message { get; set; }
            public TimeSpan Duration { get; set; }
        }

        /// <summary>
        /// Flux vente de bout en bout par les services réels, sur une caisse et un produit temporaires :
        /// ouverture de session, vente payée en espèces, relecture, clôture. Tout ce qui a été créé est
        /// supprimé à la fin, la base reste telle qu'elle était.
        /// </summary>
        public static TestResult Run()
        {
            var sw = Stopwatch.StartNew();
            var user = new PocUser();
            // Each id stays 0 until its row exists, so Cleanup receives only what was reached
            // before a failure.
            int caisseId = 0, produitId = 0, journalId = 0, venteId = 0;
            try
            {
                using (var ctx = AppDbContextFactory.Create())
                {
                    var pdv = ctx.Set<POINToVENTE>().FirstOrDefault();
                    var unite = ctx.Set<UNITE>().FirstOrDefault();
                    var nature = ctx.Set<NATURE>().FirstOrDefault();
                    // At least one point of sale, unit and nature must already exist; the first
                    // row found of each is used.
                    if (pdv == null || unite == null || nature == null)
                        return Fail("Référentiels absents (point de vente, unité, nature).", sw);
                    var caisse = new CAISSE { FK_POINT_VENTE = pdv.id };
                    var produit = new PRODUIT { libelle = "POC 5b", type_produit = 2, STATUS = 0, prix_vente = 4.5m, fk_unite = unite.id, fk_nature = nature.id, user_create = user.Name, date_create = DateTime.Now };
                    ctx.Set<CAISSE>().Add(caisse);
                    ctx.Set<PRODUIT>().Add(produit);
                    // Saved first so the generated ids exist before the journal session and the
                    // sale refer to them.
                    ctx.SaveChanges();
                    caisseId = caisse.id; produitId = produit.id;

                    var open = new JournalService(ctx).OpenSession(caisseId, 50m, user.Name);
                    if (!open.Success) return Fail("Ouverture : " + open.Message, sw);
                    journalId = open.Value.id;

                    var codes = new CodeService(ctx);
                    // Every service shares this context and one CodeService instance, with PocUser
                    // as the acting user.
                    var ventes = new VenteService(ctx, user, new StockService(ctx, user, new ParametreService(ctx), codes), new CreanceService(ctx, user), codes);
                    var saisie = new VenteSaisie { JournalId = journalId };
                    // Price 4.5 times quantity 2 gives 9, the amount of the cash payment below and
                    // the netApayer checked on reread.
                    saisie.Lignes.Add(new VenteSaisieLigne { ProduitId = produitId, Prix = 4.5m, Quantite = 2m });
                    saisie.Paiements.Add(new PAIEMENT { mode = ModePaiement.Caisse, montant = 9m, avance = 9m });
                    var vente = ventes.Enregistrer(saisie);
                    if (!vente.Success) return Fail("Vente : " + vente.Message, sw);
                    venteId = vente.Value.id;
                }

                // A new context makes the reread come from the database instead of from entities
                // tracked by the first context.
                using (var ctx = AppDbContextFactory.Create())
                {
                    var lue = ctx.Set<VENTE>().Include("Articles").Include("PAIEMENTs").AsNoTracking().FirstOrDefault(v => v.id == venteId);
                    if (lue == null || lue.netApayer != 9m || lue.Articles.Count != 1 || lue.PAIEMENTs.Count != 1)
                        return Fail("Relecture de la vente " + venteId + " incorrecte.", sw);
                    // 59 is the 50 opening float plus the 9 cash sale.
                    var cloture = new JournalService(ctx).Cloture(journalId, user.Name, null, 59m, 0m);
                    if (!cloture.Success) return Fail("Clôture : " + cloture.Message, sw);
                    var j = ctx.Set<JOURNAL>().AsNoTracking().First(x => x.id == journalId);
                    // The journal counts as closed only with state 1 and a Z_NUMBER value.
                    if (j.state != 1 || !j.Z_NUMBER.HasValue) return Fail("Journal " + journalId + " non clôturé.", sw);
                }
                sw.Stop();
                return new TestResult { Success = true, Message = "Session, vente " + venteId + " et clôture OK.", Duration = sw.Elapsed };
            }
            catch (Exception ex)
            {
                // GetBaseException reports the innermost exception's message.
                return Fail(ex.GetBaseException().Message, sw);
            }
            finally
            {
                Cleanup(caisseId, produitId, journalId);
            }
        }

        /// <summary>
        /// Deletes children before parents in one SaveChanges: payments and articles of the
        /// journal's sales, stock rows, the sales, then the journal, product and caisse. Any
        /// exception is swallowed, so a cleanup failure never changes the result Run returns.
        /// </summary>
        private static void Cleanup(int caisseId, int produitId, int journalId)
        {
            try
            {
                using (var ctx = AppDbContextFactory.Create())
                {
                    var ventes = ctx.Set<VENTE>().Where(v => v.fk_journal == journalId).ToList();
                    var ids = ventes.Select(v => v.id).ToList();
                    var codes = ventes.Select(v => v.code).ToList();
                    ctx.Set<PAIEMENT>().RemoveRange(ctx.Set<PAIEMENT>().Where(p => ids.Contains(p.FK_VENTE)));
                    ctx.Set<Article>().RemoveRange(ctx.Set<Article>().Where(a => ids.Contains(a.FK_VENTE)));
                    // Stock rows are matched either by the temporary product or by a reference
                    // equal to one of the sale codes.
                    ctx.Set<STOCK>().RemoveRange(ctx.Set<STOCK>().Where(s => s.fk_produit == produitId || codes.Contains(s.reference)));
                    ctx.Set<VENTE>().RemoveRange(ventes);
                    ctx.Set<JOURNAL>().RemoveRange(ctx.Set<JOURNAL>().Where(x => x.id == journalId));
                    ctx.Set<PRODUIT>().RemoveRange(ctx.Set<PRODUIT>().Where(x => x.id == produitId));
                    ctx.Set<CAISSE>().RemoveRange(ctx.Set<CAISSE>().Where(x => x.id == caisseId));
                    ctx.SaveChanges();
                }
            }
            catch { }
        }

        /// <summary>
        /// Stops the clock so Duration ends at the failure point.
        /// </summary>
        private static TestResult Fail(string message, Stopwatch sw)
        {
            sw.Stop();
            return new TestResult { Success = false, Message = message, Duration = sw.Elapsed };
        }

        // Stub minimal d'ICurrentUser
        private class PocUser : ICurrentUser
        {
            /// <summary>
            /// Written as user_create on the product and passed to the services as the acting user.
            /// </summary>
            public string Name { get { return "poc-test-5b"; } }
            /// <summary>
            /// Denies every role.
            /// </summary>
            public bool IsInRole(string role) { return false; }
        }
    }
}
