/*
 * Checks the dashboard queries against one seeded data set whose expected totals can be worked out
 * by hand. Seed creates two sessions of till 1, yesterday's closed with a cash shortfall and
 * today's still open, plus sales in validated, cancelled and pending states, including a cancelled
 * line and a cancelled payment inside a validated sale. The facts read snapshots under several
 * period filters and a price-basis switch, the session list with cash-variance severity under
 * changed thresholds, and the paged sale list with its lines and payments.
 */
using System;
using System.Linq;
using Telrilor.BusinessLogic.Dashboard;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Models;
using Xunit;

namespace Telrilor.Caisse.Tests
{
    public class DashboardTests
    {
        /// <summary>
        /// Yesterday at midnight; seeded times are hours added to it.
        /// </summary>
        private static readonly DateTime Hier = DateTime.Today.AddDays(-1);

        /// <summary>
        /// Session A (hier, clôturée, Z 7, fond 100, compté 112, écart -8) : V1 validée cash, V2 validée carte + cash
        /// (plus une ligne et un paiement annulés), V3 annulée, V4 en attente. Session B (aujourd'hui, ouverte) : V5 chèque.
        /// </summary>
        private static (int a, int b, int v2) Seed()
        {
            using (var ctx = AppDbContextFactory.Create())
            {
                // Passager is the client given to any sale that names none.
                var passager = ctx.Set<TIER>().Add(new TIER { nom = "Passager" });
                var dupont = ctx.Set<TIER>().Add(new TIER { nom = "Dupont" });
                var boissons = ctx.Set<FAMILLE>().Add(new FAMILLE { libelle = "Boissons" });
                var vienn = ctx.Set<FAMILLE>().Add(new FAMILLE { libelle = "Viennoiserie" });
                ctx.SaveChanges();
                var cafe = ctx.Set<PRODUIT>().Add(new PRODUIT { libelle = "Café", fk_famille = boissons.id, type_produit = 2 });
                var croissant = ctx.Set<PRODUIT>().Add(new PRODUIT { libelle = "Croissant", fk_famille = vienn.id, type_produit = 2 });
                var a = ctx.Set<JOURNAL>().Add(new JOURNAL { FK_CAISSE = 1, state = 1, OUVERTURE = Hier.AddHours(8), FERMETURE = Hier.AddHours(12), Z_NUMBER = 7,
                    fond_de_caisse = 100m, cash_compte = 112m, ecart_caisse = -8m, user_create = "ali", user_cloture = "sara", commentaire_cloture = "billet manquant" });
                var b = ctx.Set<JOURNAL>().Add(new JOURNAL { FK_CAISSE = 1, state = 0, OUVERTURE = DateTime.Today.AddHours(7), fond_de_caisse = 50m, user_create = "sara" });
                ctx.SaveChanges();

                VENTE Vente(JOURNAL j, DateTime quand, int state, decimal net, TIER client = null)
                {
                    // The code is "T" plus the sale time, e.g. T0915 for 9.25 hours; total and net
                    // to pay both take the given net.
                    var v = new VENTE { fk_journal = j.id, FK_CLIENT = (client ?? passager).id, code = "T" + quand.ToString("HHmm"), total = net, netApayer = net, state = state, date_vente = quand, date_create = quand };
                    return ctx.Set<VENTE>().Add(v);
                }
                // The unit price is derived from amount and quantity, e.g. 12 / 6 = 2 for V2's
                // croissants.
                void Ligne(VENTE v, PRODUIT p, decimal q, decimal m, int state = 0) => v.Articles.Add(new Article { FK_PRODUIT = p.id, quantite = q, prix = m / q, montant = m, state = state, date_create = v.date_vente });
                void Paie(VENTE v, string mode, decimal m, int state = 0) => v.PAIEMENTs.Add(new PAIEMENT { mode = mode, montant = m, state = state, date = v.date_vente, date_create = v.date_vente });

                var v1 = Vente(a, Hier.AddHours(9.25), 0, 10m);
                Ligne(v1, cafe, 2, 6m); Ligne(v1, croissant, 2, 4m); Paie(v1, "Caisse", 10m);
                var v2 = Vente(a, Hier.AddHours(10.5), 0, 15m, dupont);
                // The last line is cancelled (state 2) and must count in no total: V2's valid
                // lines sum to 3 + 12 = 15, its net.
                Ligne(v2, cafe, 1, 3m); Ligne(v2, croissant, 6, 12m); Ligne(v2, cafe, 10, 30m, 2);
                // Likewise the 99 cash payment is cancelled; the valid payments 5 + 10 match the
                // net of 15.
                Paie(v2, "Carte", 5m); Paie(v2, "Caisse", 10m); Paie(v2, "Caisse", 99m, 2);
                // V3 is cancelled and V4 pending; both stay out of revenue but feed the
                // cancellation and pending figures.
                var v3 = Vente(a, Hier.AddHours(10.75), 2, 8m);
                Ligne(v3, cafe, 1, 8m); Paie(v3, "Caisse", 8m);
                var v4 = Vente(a, Hier.AddHours(11), 3, 4m);
                Ligne(v4, croissant, 2, 4m);
                var v5 = Vente(b, DateTime.Today.AddHours(7.5), 0, 6m);
                Ligne(v5, cafe, 2, 6m); Paie(v5, "Cheque", 6m);
                ctx.SaveChanges();
                return (a.id, b.id, v2.id);
            }
        }

        /// <summary>
        /// A new service and context for each snapshot; the second argument is false throughout.
        /// </summary>
        private static DashboardSnapshot Snapshot(DashboardFilter f)
        {
            using (var ctx = AppDbContextFactory.Create()) return new DashboardService(ctx).GetSnapshot(f, false);
        }

        [Fact]
        public void Snapshot_counts_saved_sales_and_breaks_them_down_by_product_family_client_payment_and_hour()
        {
            using (TestDb.Create())
            {
                var (a, b, v2) = Seed();
                // Session filter, dates opened to the widest span as the view model sends them.
                var s = Snapshot(new DashboardFilter { Kind = DashboardPeriodKind.Session, JournalId = a, From = DateTime.MinValue, To = DateTime.MaxValue });
                var k = s.Kpis;
                // Session A: revenue 10 + 15 = 25 from V1 and V2, average 25 / 2 = 12.5; V3 gives
                // one cancellation of 8 and V4 one pending sale of 4.
                Assert.Equal((25m, 2, 12.5m, 1, 8m, 1, 4m, 0), (k.CaEncaisse, k.Tickets, k.PanierMoyen, k.AnnulationsCount, k.AnnulationsMontant, k.EnAttenteCount, k.EnAttenteMontant, k.TablesServies));
                Assert.Equal("TTC", k.CaBasis);
                // Croissant: 2 + 6 = 8 units for 4 + 12 = 16, 64% of 25; Café: 2 + 1 = 3 units for
                // 6 + 3 = 9, 36%, with the cancelled line of 10 and V3 left out; rows ordered by
                // amount.
                Assert.Equal(new[] { ("Croissant", 8m, 16m, 64m, 2), ("Café", 3m, 9m, 36m, 2) },
                    s.ParProduit.Select(r => (r.Label, r.Quantite, r.Montant, r.Part, r.NbTickets)));
                Assert.Equal(new[] { ("Viennoiserie", 16m), ("Boissons", 9m) }, s.ParFamille.Select(r => (r.Label, r.Montant)));
                // Cash: 10 from V1 plus 10 from V2 = 20, 80%; card 5, 20%; the cancelled 99 is
                // ignored.
                Assert.Equal(new[] { ("Caisse", 2, 20m, 80m), ("Carte", 1, 5m, 20m) }, s.Paiements.Select(p => (p.Mode, p.Count, p.Montant, p.Part)));
                // Dupont bought V2 (15); V1 went to Passager (10).
                Assert.Equal(new[] { ("Dupont", 15m), ("Passager", 10m) }, s.ParEntite.Select(r => (r.Label, r.Montant)));
                // Buckets by hour of sale: V1 at 9:15, V2 at 10:30; V3 at 10:45 is cancelled and
                // not counted.
                Assert.Equal(new[] { ("09h", 1, 10m), ("10h", 1, 15m) }, s.Flux.Select(x => (x.Label, x.Tickets, x.Montant)));
                Assert.Equal(new[] { a }, s.ParSession.Select(r => r.JournalId));

                // Today: only session B's sale; over yesterday and today: both sessions, newest first.
                var today = Snapshot(new DashboardFilter { Kind = DashboardPeriodKind.Today, From = DateTime.Today, To = DateTime.Today.AddDays(1).AddTicks(-1) });
                // Today holds only V5: 6 over one ticket.
                Assert.Equal((6m, 1), (today.Kpis.CaEncaisse, today.Kpis.Tickets));
                Assert.Equal(new[] { b }, today.ParSession.Select(r => r.JournalId));
                var both = Snapshot(new DashboardFilter { Kind = DashboardPeriodKind.Custom, From = Hier, To = DateTime.Today.AddDays(1).AddTicks(-1) });
                // Both days: 25 + 6 = 31 over three tickets.
                Assert.Equal((31m, 3), (both.Kpis.CaEncaisse, both.Kpis.Tickets));
                Assert.Equal(new[] { b, a }, both.ParSession.Select(r => r.JournalId));

                var vide = Snapshot(new DashboardFilter { Kind = DashboardPeriodKind.Custom, From = Hier.AddYears(-1), To = Hier.AddYears(-1).AddDays(1) });
                // A span a year back holds no sale, so the snapshot and its lists are empty.
                Assert.True(vide.IsEmpty);
                Assert.Empty(vide.ParProduit);
                Assert.Empty(vide.ParSession);

                // Prix HT: revenue and average basket leave out the VAT that the net includes.
                using (var ctx = AppDbContextFactory.Create())
                {
                    // Turning the TTC setting off makes revenue HT: V2's 1.5 of VAT comes off, 25
                    // − 1.5 = 23.5, and the average becomes 23.5 / 2 = 11.75.
                    new ParametreService(ctx).SetString(ParametreService.KeyPrixTtc, "false");
                    ctx.Set<VENTE>().Find(v2).tva = 1.5m;
                    ctx.SaveChanges();
                }
                var ht = Snapshot(new DashboardFilter { Kind = DashboardPeriodKind.Session, JournalId = a, From = DateTime.MinValue, To = DateTime.MaxValue }).Kpis;
                Assert.Equal(("HT", 23.5m, 11.75m), (ht.CaBasis, ht.CaEncaisse, ht.PanierMoyen));
            }
        }

        [Fact]
        public void Sessions_carry_Z_label_state_and_variance_severity_by_thresholds()
        {
            using (TestDb.Create())
            {
                var (a, b, _) = Seed();
                using (var ctx = AppDbContextFactory.Create())
                {
                    var svc = new DashboardService(ctx);
                    // Newest session first.
                    var rows = svc.GetRecentSessions(60);
                    Assert.Equal(new[] { b, a }, rows.Select(r => r.JournalId));
                    // Open session B has no Z number and no counted cash yet, so no variance and
                    // no non-conformity flag.
                    Assert.Equal(("Z non attribué", "Ouverte", 6m, 1, (decimal?)null, false), (rows[0].ZLabel, rows[0].EtatLabel, rows[0].Ca, rows[0].Tickets, rows[0].EcartCaisse, rows[0].CaisseNonConforme));
                    // Closed session A with Z number 7 shows as Z01-000007, and its −8 variance
                    // flags it as non-conforming under the default thresholds.
                    Assert.Equal(("Z01-000007", "Clôturée", 25m, 2, (decimal?)112m, (decimal?)-8m, true), (rows[1].ZLabel, rows[1].EtatLabel, rows[1].Ca, rows[1].Tickets, rows[1].CashCompte, rows[1].EcartCaisse, rows[1].CaisseNonConforme));
                    // With 1 as argument, only session B comes back.
                    Assert.Equal(new[] { b }, svc.GetJournalHistory(1).Select(r => r.JournalId));

                    var f = new DashboardFilter { Kind = DashboardPeriodKind.Custom, From = Hier, To = DateTime.Today.AddDays(1).AddTicks(-1) };
                    var v = Assert.Single(svc.GetCashVariances(f));
                    // The expected theoretical cash of 120 equals the 100 float plus the 20 cash
                    // taken by V1 and V2; 112 counted gives −8, rated Surveiller under the default
                    // thresholds.
                    Assert.Equal(("Z01-000007", "sara", 120m, 112m, -8m, CashSeverity.Surveiller, "billet manquant"),
                        (v.ZLabel, v.Operateur, v.Theorique, v.Compte, v.Ecart, v.Severity, v.Commentaire));
                    // An alert threshold just under 8 turns the same variance into an anomaly.
                    svc.SeuilAlerte = 7.999m;
                    Assert.Equal(CashSeverity.Anomalie, svc.GetCashVariances(f)[0].Severity);
                    svc.SeuilSurveiller = 8m;
                    // A watch threshold of 8 makes it tolerated even with the alert threshold
                    // still at 7.999, and the session is no longer flagged.
                    Assert.Equal(CashSeverity.Tolere, svc.GetCashVariances(f)[0].Severity);
                    Assert.False(svc.GetRecentSessions(60)[1].CaisseNonConforme);
                    // Session B is open with no counted cash, so it yields no variance.
                    Assert.Empty(svc.GetCashVariances(new DashboardFilter { Kind = DashboardPeriodKind.Session, JournalId = b, From = DateTime.MinValue, To = DateTime.MaxValue }));
                }
            }
        }

        [Fact]
        public void Session_sales_page_in_order_with_their_lines_payments_and_details()
        {
            using (TestDb.Create())
            {
                var (a, _, v2) = Seed();
                using (var ctx = AppDbContextFactory.Create())
                {
                    var svc = new DashboardService(ctx);
                    // Page size 3 over four sales: page 0 holds three and reports more; page 1
                    // holds the last one.
                    var p0 = svc.GetSessionSales(a, 0, 3);
                    Assert.Equal((3, 4, true), (p0.Items.Count, p0.Total, p0.HasMore));
                    var p1 = svc.GetSessionSales(a, 1, 3);
                    Assert.Equal((1, 4, false), (p1.Items.Count, p1.Total, p1.HasMore));
                    // Sales come in time order V1 to V4, each labelled by its state.
                    Assert.Equal(new[] { "Validée", "Validée", "Annulée", "En attente" }, p0.Items.Concat(p1.Items).Select(r => r.EtatLabel));

                    var all = svc.GetAllSessionSales(a);
                    Assert.Equal(4, all.Count);
                    var r2 = all.Single(r => r.Id == v2);
                    // V2 counts two lines and lists the modes of its valid payments in order; the
                    // cancelled line and payment are left out.
                    Assert.Equal(("Dupont", 2, 15m, 0m, "Carte, Caisse"), (r2.ClientOuTable, r2.NbLignes, r2.NetApayer, r2.Remise, r2.Paiements));

                    // Details list only the valid lines, each with the unit price derived at
                    // seeding.
                    Assert.Equal(new[] { ("Café", 1m, 3m, 3m), ("Croissant", 6m, 2m, 12m) },
                        svc.GetVenteDetails(v2).Select(d => (d.Libelle, d.Quantite, d.Prix, d.Montant)));
                }
            }
        }
    }
}
