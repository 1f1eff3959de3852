/*
 * Exercises the catalogue service against a fresh test database per fact, then checks the outcome
 * both by reading the tables directly and by loading the catalogue the way the till does. Seed
 * adds the unit, nature, VAT, store and point of sale that products need. Every service call goes
 * through Svc, which opens a new context each time, so each check reads what was actually saved.
 * The facts cover product creation, update and deactivation, family and subfamily upkeep,
 * generated barcodes with the single default VAT, and refused inputs.
 */
using System.Data.Entity;
using System.Linq;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Caisse.Desktop.ViewModels;
using Telrilor.Models;
using Xunit;

namespace Telrilor.Caisse.Tests
{
    public class CatalogueTests
    {
        /// <summary>
        /// Ids of the seeded reference rows that product forms point at.
        /// </summary>
        private sealed class Refs { public int Unite, Nature, Tva; }

        private static Refs Seed()
        {
            using (var ctx = AppDbContextFactory.Create())
            {
                var u = ctx.Set<UNITE>().Add(new UNITE { libelle = "Pièce" });
                var n = ctx.Set<NATURE>().Add(new NATURE { libelle = "Marchandise" });
                var t = ctx.Set<TVA>().Add(new TVA { libelle = "TVA 19", valeur = 19m, par_defaut = true });
                var m = ctx.Set<MAGASIN>().Add(new MAGASIN());
                // Saved first so the store has its id before the point of sale refers to it.
                ctx.SaveChanges();
                ctx.Set<POINToVENTE>().Add(new POINToVENTE { fk_magasin = m.id });
                ctx.SaveChanges();
                return new Refs { Unite = u.id, Nature = n.id, Tva = t.id };
            }
        }

        /// <summary>
        /// One context per call; nothing is shared between calls.
        /// </summary>
        private static T Svc<T>(System.Func<CatalogService, T> f)
        {
            using (var ctx = AppDbContextFactory.Create())
                return f(new CatalogService(ctx, new DesktopCurrentUser(), false));
        }

        /// <summary>What the till lists: settings, then the catalogue with their stock rule.</summary>
        private static CatalogLoader.CatalogResult Till()
        {
            var loader = new CatalogLoader();
            var settings = new AppSettingsViewModel();
            var colors = loader.LoadSettings(settings);
            // The stock rule passed is the AuthorizeNegatif value LoadSettings has just filled in,
            // so the two calls must run in this order.
            return loader.LoadCatalog(colors, settings.AuthorizeNegatif);
        }

        private static PRODUIT Form(Refs r, int? fam, int? sf, decimal prix, string barCode = null)
        {
            // The label's surrounding spaces let the first fact check that creation stores it
            // trimmed as "Café".
            return new PRODUIT { libelle = " Café ", bar_code = barCode, fk_famille = fam, fk_sous_famille = sf, fk_nature = r.Nature, fk_unite = r.Unite, fk_tva = r.Tva, prix_vente = prix, is_ttc = 1, is_in_caisse = true };
        }

        private static T One<T>() where T : class
        {
            // Single fails the test if the table holds zero or several rows, so it is used only
            // right after exactly one row was added.
            using (var ctx = AppDbContextFactory.Create()) return ctx.Set<T>().AsNoTracking().Single();
        }

        [Fact]
        public void Created_product_reaches_the_till_keeps_its_flags_on_update_and_leaves_when_deactivated()
        {
            using (TestDb.Create())
            {
                // The session user is what the created product's user_create is expected to hold.
                UserSession.SetCurrent("u1", "marie", "Marie", true);
                var r = Seed();
                Assert.True(Svc(s => s.SaveFamille(null, "Boissons", 2)).Success);
                int fam = One<FAMILLE>().id;
                Assert.True(Svc(s => s.SaveSousFamille(null, "Chaudes", fam)).Success);
                int sf = One<SOUSoFAMILLE>().id;

                var created = Svc(s => s.CreateProduit(Form(r, fam, sf, 2.5m)));
                Assert.True(created.Success, created.Message);
                using (var ctx = AppDbContextFactory.Create())
                {
                    var p = ctx.Set<PRODUIT>().Find(created.Value);
                    // Creation is expected to set type_produit 2 and STATUS 0 and to trim the
                    // label.
                    Assert.Equal((2, 0, "marie", "Café"), (p.type_produit, p.STATUS, p.user_create, p.libelle));
                    p.is_raccourci = true; // as the till's shortcut toggle does
                    p.ordering = 7;
                    // These two fields are changed directly in the database, outside the service,
                    // so the update below can be checked for keeping them.
                    ctx.SaveChanges();
                }
                // Arbitrary bytes; only their round trip to the till is checked.
                var png = new byte[] { 137, 80, 78, 71 };
                Assert.True(Svc(s => s.SetProduitImage(created.Value, png, png, "cafe.png", "image/png")).Success);
                int? imageId = One<PRODUIT>().FK_IMAGE;
                // One family, one subfamily, one product: the new product is visible to the till
                // under its family.
                var famVm = Assert.Single(Till().Familles);
                Assert.Equal(fam, famVm.Id);
                Assert.Equal(created.Value, Assert.Single(Assert.Single(famVm.SousFamilles).Produits).Id);

                // The edit form carries neither is_raccourci nor ordering, yet the till must still
                // list the product as a shortcut with ordering 7, price 3 and the same image, so
                // the update keeps those fields.
                var edit = Form(r, fam, sf, 3m);
                edit.id = created.Value;
                edit.FK_IMAGE = imageId; // the form carries the image it loaded
                Assert.True(Svc(s => s.UpdateProduit(edit)).Success);
                var till = Till();
                var vm = Assert.Single(till.Shortcuts);
                Assert.Equal((3m, 7), (vm.Prix, vm.Ordering));
                Assert.Equal(png, vm.ImageBytes);
                using (var ctx = AppDbContextFactory.Create())
                {
                    var p = ctx.Set<PRODUIT>().Find(created.Value);
                    // The update leaves the creation fields as they were.
                    Assert.Equal((2, 0, "marie"), (p.type_produit, p.STATUS, p.user_create));
                }

                Assert.True(Svc(s => s.SetActive(created.Value, false)).Success);
                // A deactivated product is gone from every product the till loads.
                Assert.Empty(Till().AllProducts);
                UserSession.Clear();
            }
        }

        [Fact]
        public void Family_and_subfamily_are_saved_renamed_and_deleted_out_of_the_till()
        {
            using (TestDb.Create())
            {
                var r = Seed();
                Svc(s => s.SaveFamille(null, "Boissons", 2));
                int fam = One<FAMILLE>().id;
                // Saving with an existing id renames instead of adding.
                Assert.True(Svc(s => s.SaveFamille(fam, "Boissons froides", 2)).Success);
                Svc(s => s.SaveSousFamille(null, "Sodas", fam));
                int sf = One<SOUSoFAMILLE>().id;
                Assert.True(Svc(s => s.SaveSousFamille(sf, "Jus", fam)).Success);
                Svc(s => s.CreateProduit(Form(r, fam, sf, 1m)));
                // The till sees the new family and subfamily names.
                Assert.Equal("Jus", Assert.Single(Assert.Single(Till().Familles, f => f.Libelle == "Boissons froides").SousFamilles).Libelle);

                // Deleting a family marks it and its subfamily with status 2 instead of removing
                // the rows, and the till then lists no family.
                Assert.True(Svc(s => s.DeleteFamille(fam)).Success);
                using (var ctx = AppDbContextFactory.Create())
                {
                    Assert.Equal(2, ctx.Set<FAMILLE>().Find(fam).status);
                    Assert.Equal(2, ctx.Set<SOUSoFAMILLE>().Find(sf).status);
                }
                Assert.Empty(Till().Familles);
            }
        }

        [Fact]
        public void Generated_barcodes_are_distinct_EAN13_and_the_default_VAT_stays_unique()
        {
            using (TestDb.Create())
            {
                Seed();
                // Twenty codes generated through one service instance must all differ.
                var codes = Svc(s => Enumerable.Range(0, 20).Select(_ => s.GenerateBarCode(2)).ToList());
                Assert.Equal(20, codes.Distinct().Count());
                foreach (var c in codes)
                {
                    Assert.Matches("^22[0-9]{11}$", c);
                    // EAN-13 check: digits weighted 1, 3, 1, … from the left must sum to a
                    // multiple of 10; for 2200000000002 that is 2×1 + 2×3 + 2×1 = 10.
                    int sum = Enumerable.Range(0, 13).Sum(i => (c[i] - '0') * (i % 2 == 0 ? 1 : 3));
                    Assert.Equal(0, sum % 10);
                }

                // Saving a second VAT as default must leave exactly one default, the new one;
                // Single throws if the seeded one stayed default.
                Assert.True(Svc(s => s.SaveTva(new TVA { libelle = "TVA 7", valeur = 7m, par_defaut = true })).Success);
                using (var ctx = AppDbContextFactory.Create())
                    Assert.Equal("TVA 7", ctx.Set<TVA>().Single(t => t.par_defaut == true).libelle);
            }
        }

        [Fact]
        public void Refusals_come_back_as_failed_results_and_write_nothing()
        {
            using (TestDb.Create())
            {
                var r = Seed();
                Svc(s => s.SaveFamille(null, "Boissons", 2));
                int fam = One<FAMILLE>().id;
                // A product is created under the family first, so the unit and VAT are in use.
                var first = Svc(s => s.CreateProduit(Form(r, fam, null, 1m, "2200000000001")));
                Assert.True(first.Success);
                // With the family deleted, a subfamily under it must be refused.
                Svc(s => s.DeleteFamille(fam));

                // Each call fails for its own reason: blank family label, empty unit label,
                // subfamily under a deleted family, unit and VAT still used by the product, and an
                // id no product has.
                var refused = new[]
                {
                    Svc(s => s.SaveFamille(null, "  ", 2)),
                    Svc(s => s.SaveUnite(new UNITE { libelle = "" })),
                    Svc(s => s.SaveSousFamille(null, "Sodas", fam)),
                    Svc(s => s.DeleteUnite(r.Unite)),
                    Svc(s => s.DeleteTva(r.Tva)),
                    Svc(s => s.SetActive(999, true)),
                };
                // A refusal is a failed result carrying a message, not an exception.
                Assert.All(refused, x => { Assert.False(x.Success); Assert.False(string.IsNullOrEmpty(x.Message)); });
                using (var ctx = AppDbContextFactory.Create())
                {
                    // Nothing was written or removed: still one product, one unit, one VAT and no
                    // subfamily.
                    Assert.Equal(1, ctx.Set<PRODUIT>().Count());
                    Assert.Equal(1, ctx.Set<UNITE>().Count());
                    Assert.Equal(1, ctx.Set<TVA>().Count());
                    Assert.Empty(ctx.Set<SOUSoFAMILLE>());
                }
            }
        }
    }
}
