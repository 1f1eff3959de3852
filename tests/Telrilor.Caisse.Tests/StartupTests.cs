using System.Data.Entity;
using System.Linq;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop.Infrastructure;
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
        public void Step5bPoc_runs_the_sale_flow_and_leaves_the_file_as_it_was()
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
                var r = Step5bPocTest.Run();
                Assert.True(r.Success, r.Message);
                using (var ctx = AppDbContextFactory.Create())
                    Assert.Equal(before, Counts(ctx));
            }
        }
    }
}
