/*
 * Checks start-up against a fresh data file. It covers what a new install reports before setup,
 * shows that start-up seeding can run repeatedly without duplicating rows, and confirms that the
 * sale-flow check leaves no rows behind. Counts joins the row totals of seven tables into one
 * string, so a before-and-after pair compares in a single assertion.
 */
using System.Data.Entity;
using System.Linq;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Caisse.Desktop.Licensing;
using Telrilor.Caisse.Desktop.Infrastructure.SqliteDev;
using Telrilor.Models;
using Xunit;

namespace Telrilor.Caisse.Tests
{
    public class StartupTests
    {
        private static string Counts(DbContext ctx) => string.Join(",",
            ctx.Set<VENTE>().Count(), ctx.Set<Article>().Count(), ctx.Set<PAIEMENT>().Count(), ctx.Set<STOCK>().Count(),
            ctx.Set<JOURNAL>().Count(), ctx.Set<PRODUIT>().Count(), ctx.Set<CAISSE>().Count());

        [Fact]
        public void Fresh_start_opens_the_wizard_then_Monoposte_seeds_and_counter_table_prepare_the_sign_in()
        {
            using (TestDb.Create())
            {
                // Licence gate: a fresh install is operational, so no licence window; not configured, so the wizard.
                Assert.True(LicenseService.Current.GetInfo().IsOperational);
                Assert.False(AppMode.IsConfigured);

                AppMode.Persist(OperatingMode.Monoposte);
                AppServiceMode.Persist(ServiceMode.Table);
                Assert.True(AppMode.IsMonoposte);
                // The start-up seeding runs twice, each time with a new context, and still leaves
                // one counter table, one row 19 and one active account.
                for (int i = 0; i < 2; i++)
                    using (var ctx = AppDbContextFactory.Create())
                    {
                        CatalogSeed.EnsureMinimalReferentials(ctx, "system");
                        UserSeed.EnsureUsersAndRoles(ctx, "system");
                        if (AppServiceMode.IsTable) new TableService(ctx, new DesktopCurrentUser()).EnsureCounterTable();
                    }
                using (var ctx = AppDbContextFactory.Create())
                {
                    Assert.Single(new TableService(ctx, new DesktopCurrentUser()).GetTables(), t => t.IsCounter);
                    Assert.Single(ctx.Set<TIER>().Where(t => t.id == 19));
                    var admin = Assert.Single(ctx.Set<AspNetUser>().Where(u => u.Status == 0));
                    // The seeded account must change its PIN at first sign-in.
                    Assert.True(admin.have_to_change_pin);
                }
            }
        }

        [Fact]
        public void SaleFlowPoc_runs_and_leaves_the_file_as_it_was()
        {
            using (TestDb.Create())
            {
                string before;
                using (var ctx = AppDbContextFactory.Create())
                {
                    CatalogSeed.EnsureMinimalReferentials(ctx, "system");
                    UserSeed.EnsureUsersAndRoles(ctx, "system");
                    before = Counts(ctx);
                }
                // The check must report success on the seeded file, and equal counts afterwards
                // show that it removed the rows it added.
                var r = SaleFlowPocTest.Run();
                Assert.True(r.Success, r.Message);
                using (var ctx = AppDbContextFactory.Create())
                    Assert.Equal(before, Counts(ctx));
            }
        }
    }
}
