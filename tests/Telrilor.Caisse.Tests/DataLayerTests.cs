/*
 * Tests the SQLite data layer against a throwaway database that each test opens with
 * TestDb.Create. It checks schema creation and that running it again changes nothing, the failure
 * report for an unusable path, the startup checks, persisted mode and language settings, catalogue
 * loading and the price mode switch. The catalogue and price tests share SeedCatalog, which writes
 * a small catalogue through a context from AppDbContextFactory. SqliteBootstrap.DatabasePath is
 * static shared state, so the test that changes it puts it back in a finally block.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SQLite;
using System.Linq;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Caisse.Desktop.Infrastructure.SqliteDev;
using Telrilor.Caisse.Desktop.Infrastructure.SqlitePoc;
using Telrilor.Caisse.Desktop.ViewModels;
using Telrilor.Models;
using Xunit;

namespace Telrilor.Caisse.Tests
{
    public class DataLayerTests
    {
        /// <summary>
        /// Returns the stored SQL of every schema object in sqlite_master, sorted by name and
        /// joined with ';', as one string for comparing schema snapshots; group_concat yields NULL
        /// when there are no objects, so the result is then null.
        /// </summary>
        private static string SchemaText()
        {
            using (var c = new SQLiteConnection(SqliteBootstrap.GetConnectionString()))
            {
                c.Open();
                using (var cmd = new SQLiteCommand("SELECT group_concat(sql, ';') FROM (SELECT sql FROM sqlite_master ORDER BY name)", c))
                    return (string)cmd.ExecuteScalar();
            }
        }

        [Fact]
        public void EnsureCreated_gives_a_schema_every_DbSet_can_query_and_is_idempotent()
        {
            using (TestDb.Create())
            {
                string before = SchemaText();
                using (var ctx = AppDbContextFactory.Create())
                {
                    // Reads every DbSet<> property of CaisseSqliteDbContext from the factory's
                    // context, so the factory must return that type or one derived from it;
                    // enumerating each set runs a SELECT on its table, which throws if a table or
                    // mapped column is absent.
                    foreach (var prop in typeof(CaisseSqliteDbContext).GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>)))
                    {
                        var set = (IQueryable)prop.GetValue(ctx);
                        foreach (var _ in (IEnumerable)set) { }
                    }
                }
                // Creation runs a second time on the existing file; it must succeed and leave the
                // schema text exactly as in the snapshot taken before.
                Assert.True(SqliteBootstrap.EnsureCreated().Success);
                Assert.Equal(before, SchemaText());
            }
        }

        [Fact]
        public void EnsureCreated_reports_a_failure_instead_of_throwing()
        {
            // The path is static and shared by every test, so it is saved here and restored in
            // finally whatever the asserts do.
            var old = SqliteBootstrap.DatabasePath;
            try
            {
                // A path inside a directory that does not exist cannot be opened, so EnsureCreated
                // must return a failed result carrying a message instead of throwing.
                SqliteBootstrap.DatabasePath = "/proc/no-such-dir/caisse.db";
                var r = SqliteBootstrap.EnsureCreated();
                Assert.False(r.Success);
                Assert.False(string.IsNullOrEmpty(r.Message));
            }
            finally { SqliteBootstrap.DatabasePath = old; }
        }

        [Fact]
        public void Startup_pocs_succeed_on_a_fresh_file()
        {
            using (TestDb.Create())
            {
                // Both startup checks run on the new file, and each message is passed to
                // Assert.True so that a failure shows its reason.
                var poc = SqlitePocTest.Run();
                Assert.True(poc.Success, poc.Message);
                var smoke = CaisseSqliteSmokeTest.Run();
                Assert.True(smoke.Success, smoke.Message);
            }
        }

        [Fact]
        public void Modes_and_language_persist_through_AppMode_table()
        {
            using (TestDb.Create())
            {
                // A fresh file has no stored mode, so it reads as not configured and IsMonoposte
                // holds until Persist writes a row.
                Assert.False(AppMode.IsConfigured);
                Assert.True(AppMode.IsMonoposte);
                AppMode.Persist(OperatingMode.Connected, "http://127.0.0.1:5080/");
                Assert.True(AppMode.IsConfigured);
                Assert.True(AppMode.IsConnected);
                Assert.Equal("http://127.0.0.1:5080/", AppMode.SyncServerUrl);

                // Service mode and activity are stored separately and read back through their own
                // properties.
                AppServiceMode.Persist(ServiceMode.Table);
                AppServiceMode.PersistActivity("boulangerie");
                Assert.True(AppServiceMode.IsTable);
                Assert.Equal("boulangerie", AppServiceMode.Activity);

                // With no saved language the read gives "fr"; after Persist the new code is read
                // back.
                Assert.Equal("fr", LocalizationManager.Read());
                LocalizationManager.Persist("en");
                Assert.Equal("en", LocalizationManager.Read());
            }
        }

        /// <summary>
        /// Seeds the minimum catalogue the loader and price tests need, saving in stages because
        /// later rows use generated ids: the shop comes before the point of sale, the family before
        /// its subfamily, and the TVA, unit and nature rows before the products that refer to them.
        /// </summary>
        private static void SeedCatalog(DbContext ctx)
        {
            ctx.Set<TVA>().Add(new TVA { libelle = "19%", valeur = 19m, par_defaut = true });
            ctx.Set<UNITE>().Add(new UNITE { libelle = "Pièce" });
            ctx.Set<NATURE>().Add(new NATURE { libelle = "Marchandise" });
            ctx.Set<MAGASIN>().Add(new MAGASIN());
            ctx.SaveChanges();
            ctx.Set<POINToVENTE>().Add(new POINToVENTE { fk_magasin = ctx.Set<MAGASIN>().First().id });
            var fam = new FAMILLE { libelle = "Boissons" };
            // Family with status 2; the catalogue test expects it, and the product under it, to be
            // left out.
            var deleted = new FAMILLE { libelle = "Ancienne", status = 2 };
            ctx.Set<FAMILLE>().Add(fam);
            ctx.Set<FAMILLE>().Add(deleted);
            ctx.SaveChanges();
            var sf = new SOUSoFAMILLE { libelle = "Sodas", fk_famille = fam.id };
            ctx.Set<SOUSoFAMILLE>().Add(sf);
            ctx.SaveChanges();
            // Each of these tables holds one row here, so First() returns the seeded row and its
            // generated id.
            int tva = ctx.Set<TVA>().First().id, un = ctx.Set<UNITE>().First().id, na = ctx.Set<NATURE>().First().id;
            // Local builder: every product gets the price 2.5 and the same TVA, unit and nature,
            // and only the name, family, subfamily and shortcut flag vary.
            PRODUIT P(string lib, int? famId, int? sfId, bool raccourci) => new PRODUIT
            {
                libelle = lib, type_produit = 2, STATUS = 0, prix_vente = 2.5m, is_in_caisse = true, is_raccourci = raccourci,
                fk_famille = famId, fk_sous_famille = sfId, fk_tva = tva, fk_unite = un, fk_nature = na, date_create = System.DateTime.Now
            };
            // Cola sits under both family and subfamily and is the only shortcut, Eau sits
            // directly in the family, and Vieux belongs to the status 2 family.
            ctx.Set<PRODUIT>().Add(P("Cola", fam.id, sf.id, true));
            ctx.Set<PRODUIT>().Add(P("Eau", fam.id, null, false));
            ctx.Set<PRODUIT>().Add(P("Vieux", deleted.id, null, false));
            ctx.SaveChanges();
        }

        [Fact]
        public void CatalogLoader_reads_settings_and_builds_the_catalogue()
        {
            using (TestDb.Create())
            {
                // The settings are written in a context that is disposed before CatalogLoader
                // runs, so the loader has to read them back from the file.
                using (var ctx = AppDbContextFactory.Create())
                {
                    SeedCatalog(ctx);
                    var p = new ParametreService(ctx);
                    p.SetString("ZOOM_IN_CAISSE", "120");
                    p.SetString("PRINT_ON_PAY", "1");
                    p.SetString(ParametreService.KeyAuthorizeNegatif, "false");
                    int colaId = ctx.Set<PRODUIT>().Single(x => x.libelle == "Cola").id;
                    // Two button colour keys are written, one ending in Cola's numeric id and one
                    // ending in letters; exactly one colour comes back, so the key with the
                    // non-numeric suffix is dropped.
                    p.SetString("CAISSE_BTN_PREFIX" + colaId, "#FF0000");
                    p.SetString("CAISSE_BTN_PREFIXabc", "#00FF00");
                }
                var loader = new CatalogLoader();
                var settings = new AppSettingsViewModel();
                var colors = loader.LoadSettings(settings);
                Assert.Equal(120, settings.ZoomInCaisse);
                Assert.Equal("1", settings.PrintOnPay);
                Assert.False(settings.AuthorizeNegatif);
                Assert.Single(colors);

                // Negative stock refused: only products with stock are listed.
                Assert.Empty(loader.LoadCatalog(colors, settings.AuthorizeNegatif).AllProducts);

                // With negative stock allowed, every active product is listed: one family, because
                // the status 2 family is dropped; Cola in its only subfamily; Eau among the direct
                // products; and Cola as the sole shortcut, with its saved colour and the 19% rate.
                var cat = loader.LoadCatalog(colors, true);
                var fam = Assert.Single(cat.Familles);
                Assert.Equal("Boissons", fam.Libelle);
                Assert.Equal("Cola", Assert.Single(Assert.Single(fam.SousFamilles).Produits).Libelle);
                Assert.Equal("Eau", Assert.Single(fam.ProduitsDirects).Libelle);
                var cola = Assert.Single(cat.Shortcuts);
                Assert.Equal("#FF0000", cola.BackgroundColor);
                Assert.Equal(19m, cola.TvaPct);
            }
        }

        [Fact]
        public void SetPrixTtcMode_converts_prices_both_ways()
        {
            using (TestDb.Create())
            using (var ctx = AppDbContextFactory.Create())
            {
                SeedCatalog(ctx);
                var p = new ParametreService(ctx);
                // A fresh file starts in TTC price mode.
                Assert.True(p.IsPrixTtc());
                // Switching to HT divides stored prices by 1 + rate: 2.5 / 1.19 = 2.10084...,
                // which the assertion expects stored as 2.101.
                Assert.True(p.SetPrixTtcMode(false).Success);
                Assert.False(p.IsPrixTtc());
                Assert.Equal(2.101m, ctx.Set<PRODUIT>().AsNoTracking().First(x => x.libelle == "Cola").prix_vente);
                // Switching back multiplies again: 2.101 × 1.19 = 2.50019, which is expected as
                // 2.5. AsNoTracking makes each check read the file rather than the tracked entity.
                Assert.True(p.SetPrixTtcMode(true).Success);
                Assert.Equal(2.5m, ctx.Set<PRODUIT>().AsNoTracking().First(x => x.libelle == "Cola").prix_vente);
            }
        }
    }
}
