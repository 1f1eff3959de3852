/*
 * Exercises the till's sale cycle from start to finish on a fresh SQLite file. Each test seeds
 * reference rows with raw SQL, opens a cash session through JournalService and records baskets
 * through VenteService. It then checks stock, debts, the session recap, closing and catalogue
 * sync. The helpers build input in layers: Panier makes the lines, Paye appends a payment and
 * returns the same object so calls nest, and Save commits through its own context and fails the
 * test on any refusal. Stock is the sum of STOCK movements, so with no opening stock, sold
 * products show negative quantities.
 */
using System;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Telrilor.BusinessLogic.Services;
using Telrilor.BusinessLogic.Services.SyncServices;
using Telrilor.Caisse.Desktop;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Caisse.Desktop.Infrastructure.SqliteDev;
using Telrilor.Models;
using Xunit;

namespace Telrilor.Caisse.Tests
{
    public class SalesTests
    {
        // Passager (19), a customer (20), till 1 with its shop, products 1 "Tarte" (VAT 19 %) and 2 "Café" (no VAT).
        private static void Seed()
        {
            using (var ctx = AppDbContextFactory.Create())
                ctx.Database.ExecuteSqlCommand(
                    "INSERT INTO TIER(id, nom) VALUES (19, 'Passager'), (20, 'Client A');" +
                    "INSERT INTO MAGASIN(id) VALUES (1); INSERT INTO POINToVENTE(id, fk_magasin) VALUES (1, 1);" +
                    "INSERT INTO CAISSE(id, FK_POINT_VENTE) VALUES (1, 1); INSERT INTO TVA(id, libelle, valeur) VALUES (1, '19%', 19);" +
                    "INSERT INTO PRODUIT(id, libelle, prix_vente, fk_tva, is_in_caisse) VALUES (1, 'Tarte', 10, 1, 1), (2, 'Café', 4, NULL, 1);");
        }

        /// <summary>
        /// Builds VenteService with its stock, debt and code collaborators all bound to the
        /// caller's context, sharing one CodeService.
        /// </summary>
        private static VenteService Ventes(CaisseSqliteDbContext ctx)
        {
            var user = new DesktopCurrentUser();
            var codes = new CodeService(ctx);
            return new VenteService(ctx, user, new StockService(ctx, user, new ParametreService(ctx), codes), new CreanceService(ctx, user), codes);
        }

        /// <summary>
        /// The VAT percentage is chosen by product id to mirror the seed: product 1 gets 19 and any
        /// other id gets 0, whatever the database holds.
        /// </summary>
        private static VenteSaisie Panier(int journalId, params (int produit, decimal prix, decimal qte)[] lignes)
        {
            var s = new VenteSaisie { JournalId = journalId };
            foreach (var l in lignes) s.Lignes.Add(new VenteSaisieLigne { ProduitId = l.produit, Prix = l.prix, Quantite = l.qte, TvaPct = l.produit == 1 ? 19 : 0 });
            return s;
        }

        /// <summary>
        /// In these tests, cash tendered above the amount shows as a negative reste (24 paid with
        /// 30 gives -6). A credit payment instead sets reste to the whole amount left on account.
        /// </summary>
        private static VenteSaisie Paye(VenteSaisie s, string mode, decimal montant, decimal avance, decimal reste = 0)
        {
            s.Paiements.Add(new PAIEMENT { mode = mode, montant = montant, avance = avance, reste = reste });
            return s;
        }

        /// <summary>
        /// Opens its own context, so the sale is committed and the context disposed before the
        /// caller checks anything. r.Message becomes the assertion text when the service refuses.
        /// </summary>
        private static VENTE Save(VenteSaisie s)
        {
            using (var ctx = AppDbContextFactory.Create())
            {
                var r = Ventes(ctx).Enregistrer(s);
                Assert.True(r.Success, r.Message);
                return r.Value;
            }
        }

        /// <summary>
        /// Casting to decimal? lets Sum yield null when the product has no STOCK rows, which
        /// becomes 0 instead of failing on an empty sequence.
        /// </summary>
        private static decimal Stock(CaisseSqliteDbContext ctx, int produit)
        {
            return ctx.Set<STOCK>().Where(s => s.fk_produit == produit).Select(s => (decimal?)s.quantite).Sum() ?? 0m;
        }

        /// <summary>
        /// Opens a session on till 1 with a float of 100, the FondDeCaisse the recap reports later,
        /// and returns the new JOURNAL id.
        /// </summary>
        private static int OpenSession()
        {
            using (var ctx = AppDbContextFactory.Create())
            {
                var r = new JournalService(ctx).OpenSession(1, 100m, "caissier");
                Assert.True(r.Success, r.Message);
                return r.Value.id;
            }
        }

        [Fact]
        public void A_session_with_cash_credit_and_parked_sales_gives_its_recap_and_closes_with_a_Z_number()
        {
            using (TestDb.Create())
            {
                Seed();
                int jid = OpenSession();
                using (var ctx = AppDbContextFactory.Create())
                    Assert.False(new JournalService(ctx).OpenSession(1, 50m, "autre").Success);

                // Worked example: Tarte 2 × 10 + Café 1 × 4 = 24 to pay. The 3.193 of VAT is 20 −
                // 20/1.19, the part contained in the Tarte lines; Café adds none.
                var cash = Save(Paye(Panier(jid, (1, 10m, 2m), (2, 4m, 1m)), ModePaiement.Caisse, 24m, 30m, -6m));
                Assert.Equal(24m, cash.netApayer);
                Assert.Equal(3.193m, cash.tva);
                // Tarte 3 × 10 = 30, split into 10 cash and 20 on credit. It is built once and
                // saved only after ClientId is set below.
                var credit = Paye(Paye(Panier(jid, (1, 10m, 3m)), ModePaiement.Caisse, 10m, 10m), ModePaiement.Credit, 20m, 20m, 20m);
                using (var ctx = AppDbContextFactory.Create())
                {
                    Assert.False(Ventes(ctx).Enregistrer(credit).Success); // Passager cannot buy on credit
                    Assert.False(Ventes(ctx).Enregistrer(Paye(Panier(jid, (2, 4m, 1m)), ModePaiement.Caisse, 3m, 3m)).Success); // not covered
                }
                credit.ClientId = 20;
                var creditSale = Save(credit);
                // A parked sale is saved with no payment at all; its lines are taken from a Panier
                // of 5 Café.
                var parked = Save(new VenteSaisie { JournalId = jid, EnAttente = true, Lignes = Panier(jid, (2, 4m, 5m)).Lignes });
                Assert.Equal(3, parked.state);

                using (var ctx = AppDbContextFactory.Create())
                {
                    var recap = new JournalService(ctx).GetRecap(jid);
                    // Only the two completed sales count: 24 + 30 = 54. Cash is 24 plus the 10
                    // cash part of the credit sale, 34. The parked sale stays out, and amounts
                    // come back as strings with three decimals.
                    Assert.Equal(("2", "54.000", "34.000", "1", "20.000", "100.000"),
                        (recap["SaleCount"], recap["SaleAmount"], recap["CashAmount"], recap["CreditCount"], recap["CreditAmount"], recap["FondDeCaisse"]));
                    // Tarte: 2 + 3 sold with no opening stock gives -5.
                    Assert.Equal(-5m, Stock(ctx, 1));
                    Assert.Equal(-1m, Stock(ctx, 2)); // the parked sale takes no stock
                    // The credit payment created exactly one CREANCE for customer 20. It is tied
                    // to the sale and, through FK_CREANCE, to the credit PAIEMENT.
                    var creance = ctx.Set<CREANCE>().Single();
                    Assert.Equal((20m, 20, creditSale.id), (creance.reste, creance.FK_CLIENT, creance.FK_VENTE.Value));
                    Assert.Equal(creance.id, ctx.Set<PAIEMENT>().Single(p => p.mode == ModePaiement.Credit).FK_CREANCE);
                    Assert.False(new JournalService(ctx).Cloture(jid, "admin", null, 130m, -4m).Success); // a sale is parked
                }

                // Resuming the parked sale replaces it.
                var resumed = Save(Paye(new VenteSaisie { JournalId = jid, VenteEnAttenteId = parked.id, Lignes = Panier(jid, (2, 4m, 5m)).Lignes }, ModePaiement.Carte, 20m, 20m));
                using (var ctx = AppDbContextFactory.Create())
                {
                    // The parked row is gone rather than updated, and the resumed sale is a
                    // completed one in state 0.
                    Assert.Null(ctx.Set<VENTE>().Find(parked.id));
                    Assert.Equal(0, resumed.state);
                    var js = new JournalService(ctx);
                    // With a 100 float and 34 taken in cash, a count of 130 matches the -4 gap
                    // passed here.
                    var c = js.Cloture(jid, "admin", "manque 4", 130m, -4m);
                    Assert.True(c.Success, c.Message);
                    var j = ctx.Set<JOURNAL>().AsNoTracking().Single(x => x.id == jid);
                    // Closing sets state 1 and the till's first Z number, and stores the counted
                    // cash, the gap and the comment.
                    Assert.Equal((1, 1, 130m, -4m, "manque 4"), (j.state, j.Z_NUMBER.Value, j.cash_compte.Value, j.ecart_caisse.Value, j.commentaire_cloture));
                    var recap = js.GetRecap(jid);
                    // SaleCount rises to 3 with the resumed sale, whose 5 × 4 Café gives
                    // CardAmount 20.
                    Assert.Equal(("1", "1", "admin", "3", "20.000"), (recap["ZNumber"], recap["FkCaisse"], recap["UserCloture"], recap["SaleCount"], recap["CardAmount"]));
                    Assert.False(Ventes(ctx).Enregistrer(Paye(Panier(jid, (2, 4m, 1m)), ModePaiement.Caisse, 4m, 4m)).Success); // session closed
                }
                // A new session opens once the previous one is closed, and its closing takes Z
                // number 2, so numbering continues across sessions.
                int next = OpenSession();
                using (var ctx = AppDbContextFactory.Create())
                {
                    Assert.True(new JournalService(ctx).Cloture(next, "admin", null, 100m, 0m).Success);
                    Assert.Equal(2, ctx.Set<JOURNAL>().Find(next).Z_NUMBER);
                }
            }
        }

        [Fact]
        public void AnnulerVente_cancels_a_whole_sale_or_returns_part_of_one_and_Delete_removes_a_parked_sale()
        {
            using (TestDb.Create())
            {
                Seed();
                int jid = OpenSession();
                // Sale a: Tarte 2 × 10 = 20 for customer 20, paid 5 in cash and 15 on credit.
                var a = Save(Paye(Paye(new VenteSaisie { JournalId = jid, ClientId = 20, Lignes = Panier(jid, (1, 10m, 2m)).Lignes }, ModePaiement.Caisse, 5m, 5m), ModePaiement.Credit, 15m, 15m, 15m));
                // Sale b: Tarte 3 × 10 + Café 2 × 4 = 38, paid with 40, so reste is -2.
                var b = Save(Paye(Panier(jid, (1, 10m, 3m), (2, 4m, 2m)), ModePaiement.Caisse, 38m, 40m, -2m));
                var parked = Save(new VenteSaisie { JournalId = jid, EnAttente = true, Lignes = Panier(jid, (2, 4m, 1m)).Lignes });

                // Loads a sale untracked with its lines, products, payments, customer and till.
                // VenteService then turns it into the VenteView that cancellation edits, with a
                // fresh context on each call.
                Func<int, VenteView> view = id =>
                {
                    using (var ctx = AppDbContextFactory.Create())
                        return Ventes(ctx).LoadVenteView(ctx.Set<VENTE>().AsNoTracking().Include(v => v.Articles.Select(x => x.PRODUIT))
                            .Include(v => v.PAIEMENTs).Include(v => v.TIER).Include(v => v.JOURNAL.CAISSE).Single(v => v.id == id));
                };

                // Whole cancellation, as AnnulationWindow flags it: every line and the non-cash payments.
                var va = view(a.id);
                Assert.Equal(("Client A", "Tarte", 2), (va.nom, va.Articles.Single().libelle, va.Payements.Count));
                va.Articles.ForEach(x => x.chk = true);
                va.Payements.ForEach(p => p.chk = p.mode != ModePaiement.Caisse);
                // The second argument is the cash given back, as a negative amount: here the 5
                // paid in cash.
                using (var ctx = AppDbContextFactory.Create())
                    Assert.True(Ventes(ctx).AnnulerVente(va, -5m).Success);

                // Partial: "Tarte" 3 -> 1 and "Café" returned; the cash given back is 20 + 8.
                var vb = view(b.id);
                // Lowering quantite returns part of a line, while chk returns a line whole.
                vb.Articles.Single(x => x.libelle == "Tarte").quantite = 1m;
                vb.Articles.Single(x => x.libelle == "Café").chk = true;
                using (var ctx = AppDbContextFactory.Create())
                {
                    Assert.True(Ventes(ctx).AnnulerVente(vb, -28m).Success);
                    Assert.False(Ventes(ctx).Delete(b.id).Success); // only a parked sale
                    Assert.True(Ventes(ctx).Delete(parked.id).Success);
                    // The test writes this audit entry itself. The count of exactly one at the end
                    // shows that Delete writes no standby_canceled entry of its own.
                    new AuditService(ctx).Log("standby_canceled", "VENTE", parked.id, "admin", "u1", "{\"code\":\"" + parked.code + "\"}");
                }

                using (var ctx = AppDbContextFactory.Create())
                {
                    var sa = ctx.Set<VENTE>().Include(v => v.Articles).Include(v => v.PAIEMENTs).Single(v => v.id == a.id);
                    // Whole cancellation puts the sale and every line in state 2 and settles the
                    // debt, leaving reste 0 and state 2.
                    Assert.Equal(2, sa.state);
                    Assert.All(sa.Articles, x => Assert.Equal(2, x.state));
                    var creance = ctx.Set<CREANCE>().Single();
                    Assert.Equal((0m, 2), (creance.reste, creance.state));

                    var sb = ctx.Set<VENTE>().Include(v => v.Articles).Single(v => v.id == b.id);
                    var tarte = sb.Articles.Single(x => x.FK_PRODUIT == 1);
                    // Sale b stays valid in state 0, with its total cut to the remaining Tarte: 1
                    // × 10.
                    Assert.Equal((0, 10m, 1m, 10m), (sb.state, sb.netApayer, tarte.quantite, tarte.montant));
                    Assert.Equal(2, sb.Articles.Single(x => x.FK_PRODUIT == 2).state);
                    // Café: 2 sold in b and both returned gives 0, and the parked Café never took
                    // stock.
                    Assert.Equal(-1m, Stock(ctx, 1)); // 5 sold, 2 + 2 back
                    Assert.Equal(0m, Stock(ctx, 2));

                    // Only b counts as a sale now: 38 minus the 28 returned leaves 10, all cash.
                    // Sale a's 20 moves to the cancelled figures and its credit drops out.
                    var recap = new JournalService(ctx).GetRecap(jid);
                    Assert.Equal(("1", "10.000", "10.000", "1", "20.000", "0.000"),
                        (recap["SaleCount"], recap["SaleAmount"], recap["CashAmount"], recap["CanceledSaleCount"], recap["CanceledSaleAmount"], recap["CreditAmount"]));
                    Assert.Null(ctx.Set<VENTE>().Find(parked.id));
                    Assert.Equal(1, ctx.Database.SqlQuery<int>("SELECT COUNT(*) FROM AUDIT_LOG WHERE action = 'standby_canceled' AND entity_id = " + parked.id).Single());
                }
            }
        }

        [Fact]
        public void Pull_writes_the_stand_in_catalogue_locally_and_Push_delivers_a_closed_journal()
        {
            using (TestDb.Create())
            {
                Seed();
                // The server is given this folder; it reads catalog.json from it and the pushed
                // journal is later read back from it.
                string dir = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(dir);
                // One family with one sub-family, a new product carrying a bar code, and a product
                // with the same name as seeded product 1 but a new price.
                File.WriteAllText(Path.Combine(dir, "catalog.json"),
                    "{\"familles\":[{\"libelle\":\"Viennoiseries\",\"sous_familles\":[\"Croissants\"]}]," +
                    "\"produits\":[{\"libelle\":\"Croissant\",\"bar_code\":\"200001\",\"prix_vente\":1.2,\"tva\":7,\"famille\":\"Viennoiseries\",\"sous_famille\":\"Croissants\"}," +
                    "{\"libelle\":\"Tarte\",\"prix_vente\":12,\"tva\":19}]}");
                // Binding to port 0 lets the OS pick a free port, which is read and then released
                // for the server to take.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                var server = StandInServer.Server.Start("http://127.0.0.1:" + port + "/", dir);
                try
                {
                    SyncServer.Use("http://127.0.0.1:" + port, AppDbContextFactory.Create);
                    for (int i = 0; i < 2; i++) // a second pull changes nothing
                    {
                        var r = Pull.PullCatalog(CancellationToken.None);
                        Assert.True(r.Success, r.Message);
                    }
                    using (var ctx = AppDbContextFactory.Create())
                    {
                        var fam = ctx.Set<FAMILLE>().Single();
                        var sf = ctx.Set<SOUSoFAMILLE>().Single();
                        var croissant = ctx.Set<PRODUIT>().Single(p => p.bar_code == "200001");
                        // The Croissant is linked to the created family and sub-family, gets a TVA
                        // row at 7 % and is marked for the till.
                        Assert.Equal((fam.id, sf.id, 1.2m, 7m, true), (croissant.fk_famille.Value, croissant.fk_sous_famille.Value, croissant.prix_vente.Value, ctx.Set<TVA>().Find(croissant.fk_tva).valeur.Value, croissant.is_in_caisse));
                        // Three products in all: the pull added only the Croissant, raised Tarte's
                        // price from 10 to 12 and kept its TVA row 1 at 19 %.
                        Assert.Equal((3, 12m, 1), (ctx.Set<PRODUIT>().Count(), ctx.Set<PRODUIT>().Find(1).prix_vente.Value, ctx.Set<PRODUIT>().Find(1).fk_tva.Value));
                    }

                    int jid = OpenSession();
                    Save(Paye(Panier(jid, (2, 4m, 1m)), ModePaiement.Caisse, 4m, 4m));
                    using (var ctx = AppDbContextFactory.Create())
                        Assert.True(new JournalService(ctx).Cloture(jid, "admin", null, 104m, 0m).Success);
                    // The closed session is pushed, and the server stores it as a JSON file
                    // holding the journal, its recap and its sales.
                    var push = Push.PushJournal(jid, CancellationToken.None);
                    Assert.True(push.Success, push.Message);
                    var sent = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(dir, "journal-1-" + jid + ".json")));
                    Assert.Equal(1, (int)sent["journal"]["Z_NUMBER"]);
                    Assert.Equal("4.000", (string)sent["recap"]["CashAmount"]);
                    Assert.Single(sent["ventes"]);

                    SyncServer.Use(null, AppDbContextFactory.Create); // Monoposte: nothing to sync
                    Assert.True(Pull.PullCatalog(CancellationToken.None).Success);
                }
                finally
                {
                    // Runs even when an assertion fails: stops the server, clears the sync target
                    // so later tests see none, and removes the folder.
                    server.Close();
                    SyncServer.Use(null, null);
                    Directory.Delete(dir, true);
                }
            }
        }
    }
}
