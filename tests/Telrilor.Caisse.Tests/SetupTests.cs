/*
 * Covers first-time configuration of a till: saving the shop's details, applying the setup
 * wizard's choices to a fresh data file, and importing or resetting the data file. The tests drive
 * SetupService and SetupApplier, then read the results the way the running program does: through
 * CatalogLoader, TableService, AppMode and the first GENERAL_PARAMS row. After each apply,
 * Invalidate is called on AppMode and AppServiceMode so the next reads reflect the file just
 * written. Seed adds the minimal reference data and users that a started till already has.
 */
using System.IO;
using System.Linq;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Caisse.Desktop.Licensing;
using Telrilor.Caisse.Desktop.ViewModels;
using Telrilor.Models;
using Xunit;

namespace Telrilor.Caisse.Tests
{
    public class SetupTests
    {
        /// <summary>
        /// Returns a full set of shop details whose names are built from nom, so a blank nom is the
        /// only difference in the refused case.
        /// </summary>
        private static SetupModel Commerce(string nom)
        {
            return new SetupModel { NomCommerce = nom, MatriculeFiscal = "1234567/A", DenominationSociale = nom + " SARL", Adresse = "12 rue de Rome, Tunis", Telephone = "71 000 000", NumeroSerieCaisse = "CX-01", Logo = new byte[] { 1, 2, 3 } };
        }

        private static void Seed()
        {
            using (var ctx = AppDbContextFactory.Create())
            {
                CatalogSeed.EnsureMinimalReferentials(ctx, "system");
                UserSeed.EnsureUsersAndRoles(ctx, "system");
            }
        }

        private static GENERAL_PARAMS TicketHeader()
        {
            // ThermalPrinter.RenderTicket / RenderZReport: the first row.
            using (var ctx = AppDbContextFactory.Create()) return ctx.Set<GENERAL_PARAMS>().AsNoTracking().FirstOrDefault();
        }

        [Fact]
        public void SaveCommerceInfo_fills_the_seeded_row_the_ticket_and_the_till_read()
        {
            using (TestDb.Create())
            {
                Seed();
                using (var ctx = AppDbContextFactory.Create())
                {
                    var svc = new SetupService(ctx, new DesktopCurrentUser());
                    // A blank name is refused. The valid save then fills the row the seed already
                    // made instead of adding one, leaving exactly one GENERAL_PARAMS row.
                    Assert.False(svc.SaveCommerceInfo(Commerce(" ")).Success);
                    Assert.True(svc.SaveCommerceInfo(Commerce("Le Fournil")).Success);
                    Assert.Equal(1, ctx.Set<GENERAL_PARAMS>().Count());
                }
                var gp = TicketHeader();
                Assert.Equal(("Le Fournil", "Le Fournil SARL", "1234567/A", "CX-01"), (gp.business_name, gp.denomination_sociale, gp.matricule_fiscal, gp.numero_serie_caisse));
                Assert.Equal(("12 rue de Rome, Tunis", "71 000 000"), (gp.adresse_complete, gp.telephone));
                // adress is kept equal to adresse_complete, so readers of either column see the
                // same address.
                Assert.Equal(gp.adresse_complete, gp.adress);
                // The till's settings load picks up the saved name and the logo bytes unchanged.
                var settings = new AppSettingsViewModel();
                new CatalogLoader().LoadSettings(settings);
                Assert.Equal("Le Fournil", settings.BusinessName);
                Assert.Equal(new byte[] { 1, 2, 3 }, settings.BusinessLogo);
            }
        }

        [Fact]
        public void Wizard_configuration_on_a_fresh_file_leaves_modes_activity_nomenclature_tables_and_a_working_admin()
        {
            using (TestDb.Create())
            {
                var m = Commerce("Chez Sami");
                m.ActivityKey = "restaurant";
                m.Prefill = true;
                m.NombreTables = 6;
                m.AdminNom = "Sami Ben Ali";
                m.AdminIdentifiant = "sami";
                m.AdminPin = "4321";
                // Connected mode with a sync URL and table service. Prefill adds the restaurant
                // activity's nomenclature, and NombreTables sets the number of dining tables.
                var r = SetupApplier.Apply(m, OperatingMode.Connected, "http://127.0.0.1:5080/", ServiceMode.Table);
                Assert.True(r.Success, r.Message);

                AppMode.Invalidate();
                AppServiceMode.Invalidate();
                Assert.True(AppMode.IsConfigured && AppMode.IsConnected);
                Assert.Equal("http://127.0.0.1:5080/", AppMode.SyncServerUrl);
                Assert.True(AppServiceMode.IsTable);
                Assert.Equal("Restaurant", ActivityCatalog.Find(AppServiceMode.Activity).DisplayName);

                // The till's catalogue shows the prefilled families, sub-families and products.
                var loader = new CatalogLoader();
                var settings = new AppSettingsViewModel();
                var till = loader.LoadCatalog(loader.LoadSettings(settings), settings.AuthorizeNegatif);
                var activity = ActivityCatalog.Find("restaurant");
                // Family names match the activity's list in alphabetical order, and the sub-family
                // and product counts match its totals.
                Assert.Equal(activity.Familles.Select(f => f.Libelle).OrderBy(l => l), till.Familles.Select(f => f.Libelle));
                Assert.Equal(activity.SousFamilleCount, till.Familles.Sum(f => f.SousFamilles.Count));
                Assert.Equal(activity.ProduitCount, till.AllProducts.Count);
                Assert.Equal(15m, till.AllProducts.Single(p => p.Libelle == "Escalope grillée").Prix);

                using (var ctx = AppDbContextFactory.Create())
                {
                    var tables = new TableService(ctx, new DesktopCurrentUser()).GetTables();
                    // One counter table plus the six requested.
                    Assert.Equal(1, tables.Count(t => t.IsCounter));
                    Assert.Equal(6, tables.Count(t => !t.IsCounter));

                    // LoginWindow.Apply_Click: PIN, active account, admin role; no default "admin" account beside it.
                    var user = ctx.Set<AspNetUser>().Single();
                    // The wizard's admin is the only account and has no forced PIN change. The PIN
                    // is stored transformed: the stored value differs from "4321" while PinMatches
                    // still accepts it.
                    Assert.Equal(("sami", "Sami Ben Ali", false), (user.UserName, user.NomComplet, user.have_to_change_pin));
                    Assert.True(user.Status == 0 && UserService.PinMatches(user.PIN, "4321") && user.PIN != "4321");
                    var roleDefs = ctx.Set<AspNetRole>();
                    // The role check joins user-role rows to role definitions by id, so it holds
                    // only when the role named Administrateur is assigned to this user.
                    Assert.True(ctx.Set<AspNetUserRole>().Any(ur => ur.UserId == user.Id && roleDefs.Any(x => x.Id == ur.RoleId && x.Name == "Administrateur")));
                    Assert.Equal("Chez Sami", ctx.Set<GENERAL_PARAMS>().Single().business_name);
                }

                // Reconfiguring the kept file (no new account, 8 tables) adds neither products nor duplicate tables.
                m.AdminPin = null;
                // With AdminPin null no account is created, and raising to 8 tables adds two
                // rather than duplicating the first six.
                m.NombreTables = 8;
                Assert.True(SetupApplier.Apply(m, OperatingMode.Monoposte, null, ServiceMode.Table).Success);
                AppMode.Invalidate();
                Assert.True(AppMode.IsMonoposte);
                using (var ctx = AppDbContextFactory.Create())
                {
                    Assert.Equal(activity.ProduitCount, ctx.Set<PRODUIT>().Count());
                    Assert.Equal(activity.Familles.Count, ctx.Set<FAMILLE>().Count());
                    Assert.Equal(8, new TableService(ctx, new DesktopCurrentUser()).GetTables().Count(t => !t.IsCounter));
                    Assert.Equal(1, ctx.Set<AspNetUser>().Count());
                }
            }
        }

        [Fact]
        public void Reset_and_import_replace_the_data_file_and_keep_this_stations_licence_rows()
        {
            // source is the file to import. It is seeded, given shop details, then left in place
            // while a second file becomes current.
            using (var source = TestDb.Create())
            {
                Seed();
                using (var ctx = AppDbContextFactory.Create())
                    new SetupService(ctx, new DesktopCurrentUser()).SaveCommerceInfo(Commerce("Café importé"));

                // Creating a second TestDb repoints SqliteBootstrap, so everything below acts on
                // the new file while source keeps its data.
                using (var db = TestDb.Create())
                {
                    Seed();
                    AppMode.Persist(OperatingMode.Monoposte);
                    LicenseService.Current.MarkOnboarded();

                    string notDb = Path.Combine(Path.GetTempPath(), "caisse-not-a-db-" + System.Guid.NewGuid().ToString("N") + ".db");
                    File.WriteAllText(notDb, "pas une base");
                    // A file that is not a SQLite database is refused.
                    Assert.False(SetupApplier.ReplaceDataFile(notDb).Success);
                    File.Delete(notDb);
                    Assert.True(AppMode.IsConfigured); // refused import: the current file is untouched

                    Assert.True(SetupApplier.ReplaceDataFile(source.Path).Success);
                    Assert.Equal("Café importé", TicketHeader().business_name);
                    // After the import AppMode reports unconfigured, as the source never had a
                    // mode persisted, while the licence stays onboarded.
                    Assert.False(AppMode.IsConfigured);
                    Assert.True(LicenseService.Current.IsOnboarded);

                    // A null path resets to an empty file with no shop details and no accounts.
                    Assert.True(SetupApplier.ReplaceDataFile(null).Success);
                    Assert.Null(TicketHeader());
                    using (var ctx = AppDbContextFactory.Create()) Assert.False(ctx.Set<AspNetUser>().Any());
                    Assert.True(LicenseService.Current.IsOnboarded); // the trial does not restart
                }
            }
        }
    }
}
