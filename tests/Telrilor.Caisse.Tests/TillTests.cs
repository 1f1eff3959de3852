/*
 * Runs the till's sale path against a database, checking three things in turn. First, the pure
 * line and total arithmetic in VenteCalcul. Then carts made of LigneVenteViewModel lines and
 * PaiementViewModel payments, which CaisseStore.Saisie packs and CaisseStore.Enregistrer writes.
 * Last, catalogue changes made through CaisseStore, which CatalogLoader must read back. Seed
 * creates the rows each database test needs and returns their ids, Ligne builds cart lines, and
 * Till reloads the catalogue as the till does. Database tests run inside a TestDb.Create() scope,
 * read results through fresh contexts, and their Single() calls rely on that scope starting with
 * no sales or debts.
 */
using System.Data.Entity;
using System.Linq;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Caisse.Desktop.ViewModels;
using Telrilor.Models;
using Xunit;

namespace Telrilor.Caisse.Tests
{
    public class TillTests
    {
        // The program's referentials, a customer, an open session and two products (Tarte 19 % VAT, Café 0 %).
        private static (int journal, int client, int tarte, int cafe) Seed()
        {
            using (var ctx = AppDbContextFactory.Create())
            {
                CatalogSeed.EnsureMinimalReferentials(ctx, "test");
                // Saved before the lookups below, because the first TVA, NATURE and UNITE rows are
                // read back by database queries, which do not see unsaved additions.
                ctx.SaveChanges();
                var tva = ctx.Set<TVA>().First();
                var fam = ctx.Set<FAMILLE>().Add(new FAMILLE { libelle = "Boutique" });
                var client = ctx.Set<TIER>().Add(new TIER { nom = "Client A", STATUS = 0 });
                var j = ctx.Set<JOURNAL>().Add(new JOURNAL { FK_CAISSE = CaisseStore.CaisseId(), state = 0, OUVERTURE = System.DateTime.Now });
                // This save assigns the identity ids: the products below need fam.id, and the
                // returned tuple needs j.id and client.id.
                ctx.SaveChanges();
                // Local helper: every product goes in the same family with type 2, shown at the
                // till, and takes the first nature and unit; a null fkTva leaves the product
                // without a VAT rate.
                PRODUIT P(string l, decimal prix, int? fkTva) => ctx.Set<PRODUIT>().Add(new PRODUIT
                {
                    libelle = l, prix_vente = prix, fk_tva = fkTva, fk_famille = fam.id, type_produit = 2, is_in_caisse = true,
                    fk_nature = ctx.Set<NATURE>().First().id, fk_unite = ctx.Set<UNITE>().First().id
                });
                var tarte = P("Tarte", 10m, tva.id);
                var cafe = P("Café", 4m, null);
                ctx.SaveChanges();
                return (j.id, client.id, tarte.id, cafe.id);
            }
        }

        private static LigneVenteViewModel Ligne(int produit, string libelle, decimal prix, decimal qte, decimal remise, decimal tva)
        {
            return new LigneVenteViewModel { FkProduit = produit, Libelle = libelle, Prix = prix, Quantite = qte, RemisePct = remise, TvaPct = tva };
        }

        /// <summary>
        /// LoadSettings fills the new settings object before AuthorizeNegatif is read from it,
        /// because C# evaluates arguments left to right, so the flag passed on is the loaded value,
        /// not the default.
        /// </summary>
        private static CatalogLoader.CatalogResult Till()
        {
            var loader = new CatalogLoader();
            var settings = new AppSettingsViewModel();
            return loader.LoadCatalog(loader.LoadSettings(settings), settings.AuthorizeNegatif);
        }

        [Fact]
        public void Line_and_total_arithmetic_with_discounts_in_TTC_and_HT()
        {
            // 10 × 2 = 20, less 10 % = 18. In the second case 12.5 × 0.125 = 1.5625 is expected as
            // 1.563, that is three decimals with the midpoint rounded up.
            Assert.Equal(18m, VenteCalcul.MontantLigne(10m, 2m, 10m));
            Assert.Equal(1.563m, VenteCalcul.MontantLigne(12.5m, 0.125m, 0m));

            // Each pair is (line amount, VAT %). The 2.4 discount is 10 % of the 24 gross, so the
            // 19 % line falls to 16.2. TTC mode takes VAT out of it (16.2 × 19 / 119 ≈ 2.587) and
            // nets 24 − 2.4 = 21.6. HT mode adds VAT on top (16.2 × 0.19 = 3.078), giving 21.6 +
            // 3.078 = 24.678.
            var lignes = new[] { (18m, 19m), (6m, 0m) };
            var ttc = VenteCalcul.Totaux(lignes, 2.4m, true);
            Assert.Equal((24m, 2.4m, 2.587m, 21.6m), (ttc.Brut, ttc.Remise, ttc.Tva, ttc.Net));
            var ht = VenteCalcul.Totaux(lignes, 2.4m, false);
            Assert.Equal((3.078m, 24.678m), (ht.Tva, ht.Net));
            // A discount larger than the gross is capped at the gross, 24.
            Assert.Equal(24m, VenteCalcul.Totaux(lignes, 30m, true).Remise);
        }

        [Fact]
        public void Cart_paid_on_credit_and_in_cash_is_saved_with_articles_payments_stock_and_debt()
        {
            using (TestDb.Create())
            {
                var s = Seed();
                int forfait = CaisseStore.ProduitForfait("Livraison", "test");
                // Tarte is 10 × 2 less 10 % = 18, the delivery flat fee is 5, so 23 is due.
                var lignes = new[] { Ligne(s.tarte, "Tarte", 10m, 2m, 10m, 19m), Ligne(forfait, "Livraison", 5m, 1m, 0m, 0m) };
                // 23 to pay: 13 on credit, then 20 handed in cash for the last 10 (10 change).
                var credit = CaisseStore.Paiement(ModePaiement.Credit, 23m, 13m);
                var cash = CaisseStore.Paiement(ModePaiement.Caisse, 10m, 20m);

                // The eighth argument false saves a paid sale, read back in state 0; true, as in
                // the next test, parks it. The last argument null means no parked sale is
                // replaced.
                var r = CaisseStore.Enregistrer(CaisseStore.Saisie(s.journal, s.client, "note", 0m, true, lignes, new[] { credit, cash }, false, null));
                Assert.True(r.Success, r.Message);
                using (var ctx = AppDbContextFactory.Create())
                {
                    var v = ctx.Set<VENTE>().Include(x => x.Articles).Include(x => x.PAIEMENTs).Single();
                    Assert.Equal((23m, 0, s.client, "note"), (v.netApayer, v.state, v.FK_CLIENT, v.currentComment));
                    Assert.Equal(new[] { 18m, 5m }, v.Articles.OrderBy(a => a.numero).Select(a => a.montant));
                    var c = v.PAIEMENTs.Single(p => p.mode == ModePaiement.Caisse);
                    // The cash payment keeps the amount handed over in avance and the change as a
                    // negative reste: 10 − 20 = −10.
                    Assert.Equal((10m, 20m, -10m), (c.montant, c.avance, c.reste));
                    // Only the credit part becomes a debt, with its full 13 still owing.
                    Assert.Equal(13m, ctx.Set<CREANCE>().Single().reste);
                    // Selling two tartes leaves stock movements for that product summing to −2.
                    Assert.Equal(-2m, ctx.Set<STOCK>().Where(x => x.fk_produit == s.tarte).Sum(x => x.quantite));
                }
            }
        }

        [Fact]
        public void Parked_sale_resumed_keeps_its_lines_and_is_replaced_by_the_paid_sale()
        {
            using (TestDb.Create())
            {
                var s = Seed();
                var lignes = new[] { Ligne(s.tarte, "Tarte", 10m, 1.125m, 5m, 19m), Ligne(s.cafe, "Café", 4m, 2m, 0m, 0m) };
                // Parked with no payments and true as the eighth argument; the 1 is the sale-level
                // discount, read back below as v.remise.
                var parked = CaisseStore.Enregistrer(CaisseStore.Saisie(s.journal, s.client, "table 4", 1m, true, lignes, new PaiementViewModel[0], true, null));
                Assert.True(parked.Success, parked.Message);

                // ChargerVente returns state 3 with the customer and product navigations loaded;
                // line discount and VAT come back nullable, hence the ?? 0m.
                var v = CaisseStore.ChargerVente(parked.Value.id);
                Assert.Equal((3, "Client A", "table 4", 1m), (v.state, v.TIER.nom, v.currentComment, v.remise));
                Assert.Equal(new[] { ("Tarte", 10m, 1.125m, 5m, 19m), ("Café", 4m, 2m, 0m, 0m) },
                    v.Articles.Select(a => (a.PRODUIT.libelle, a.prix, a.quantite, a.remise ?? 0m, a.tva ?? 0m)));

                // The lines are rebuilt from the stored articles, so the paid sale uses exactly
                // what was parked.
                var resumed = v.Articles.Select(a => Ligne(a.FK_PRODUIT, a.PRODUIT.libelle, a.prix, a.quantite, a.remise ?? 0m, a.tva ?? 0m)).ToList();
                var pay = CaisseStore.Paiement(ModePaiement.Carte, v.netApayer, v.netApayer);
                // Passing v.id as the last argument makes the paid sale replace the parked one:
                // afterwards a single VENTE remains, in state 0, with the parked total and both
                // lines.
                var r = CaisseStore.Enregistrer(CaisseStore.Saisie(s.journal, v.FK_CLIENT, v.currentComment, v.remise ?? 0m, true, resumed, new[] { pay }, false, v.id));
                Assert.True(r.Success, r.Message);
                using (var ctx = AppDbContextFactory.Create())
                {
                    var only = ctx.Set<VENTE>().Include(x => x.Articles).Single();
                    Assert.Equal((0, parked.Value.netApayer, 2), (only.state, only.netApayer, only.Articles.Count));
                }
            }
        }

        [Fact]
        public void Shortcut_colour_order_and_price_set_at_the_till_are_read_back_by_CatalogLoader()
        {
            using (TestDb.Create())
            {
                var s = Seed();
                // Each setter writes to the database; the catalogue only shows the changes after
                // Till() reloads it.
                CaisseStore.SetRaccourci(s.tarte, true);
                CaisseStore.SetCouleur(s.tarte, "#E74C3C");
                CaisseStore.PlacerEnPremier(s.tarte);
                CaisseStore.SetPrix(s.cafe, 4.5m);
                // ProduitForfait called twice with the same label returns the same id, and that
                // product stays out of the till catalogue.
                int forfait = CaisseStore.ProduitForfait("Livraison", "test");
                Assert.Equal(forfait, CaisseStore.ProduitForfait("Livraison", "test"));

                var cat = Till();
                Assert.Equal(new[] { s.tarte }, cat.Shortcuts.Select(p => p.Id));
                Assert.Equal("#E74C3C", cat.AllProducts.Single(p => p.Id == s.tarte).BackgroundColor);
                // After PlacerEnPremier, Tarte is listed first among the family's direct products.
                Assert.Equal(new[] { "Tarte", "Café" }, cat.Familles.Single().ProduitsDirects.Select(p => p.Libelle));
                Assert.Equal(4.5m, cat.AllProducts.Single(p => p.Id == s.cafe).Prix);
                Assert.DoesNotContain(cat.AllProducts, p => p.Id == forfait);

                // Clearing the flag and reloading leaves no shortcuts at all.
                CaisseStore.SetRaccourci(s.tarte, false);
                Assert.Empty(Till().Shortcuts);
            }
        }
    }
}
