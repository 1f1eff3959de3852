using System;
using System.Linq;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Models;
using Xunit;

namespace Telrilor.Caisse.Tests
{
    public class TablesTests
    {
        private static TableService Service(System.Data.Entity.DbContext ctx) { return new TableService(ctx, new DesktopCurrentUser()); }

        [Fact]
        public void EnsureCounterTable_twice_leaves_one_counter_table()
        {
            using (TestDb.Create())
            using (var ctx = AppDbContextFactory.Create())
            {
                Service(ctx).EnsureCounterTable();
                Service(ctx).EnsureCounterTable();
                var t = Service(ctx).GetTables().Single();
                Assert.True(t.IsCounter);
                Assert.False(Service(ctx).DeleteTable(t.Id).Success);
            }
        }

        [Fact]
        public void Tables_are_generated_renamed_placed_and_deleted()
        {
            using (TestDb.Create())
            using (var ctx = AppDbContextFactory.Create())
            {
                var svc = Service(ctx);
                Assert.False(svc.GenerateTables(0).Success);
                Assert.True(svc.GenerateTables(3).Success);
                var tables = svc.GetTables();
                Assert.Equal(new[] { "Table 1", "Table 2", "Table 3" }, tables.Select(t => t.Libelle));
                Assert.All(tables, t => Assert.Equal(-1, t.Col));

                Assert.False(svc.SaveTable(tables[1].Id, "  ").Success);
                Assert.True(svc.SaveTable(tables[1].Id, "Terrasse").Success);
                tables[0].Col = 2; tables[0].Row = 1;
                svc.SaveLayout(tables.Take(1));
                Assert.True(svc.DeleteTable(tables[2].Id).Success);
                Assert.True(svc.GenerateTables(1).Success);

                tables = svc.GetTables();
                Assert.Equal(new[] { "Table 1", "Terrasse", "Table 3" }, tables.Select(t => t.Libelle));
                Assert.Equal((2, 1), (tables[0].Col, tables[0].Row));
                Assert.Equal((-1, -1), (tables[1].Col, tables[1].Row));
                Assert.False(svc.GenerateTables(TableService.MaxTables).Success);
            }
        }

        [Fact]
        public void A_parked_order_occupies_its_table_until_paid()
        {
            using (TestDb.Create())
            using (var ctx = AppDbContextFactory.Create())
            {
                var svc = Service(ctx);
                svc.GenerateTables(2);
                int tableId = svc.GetTables()[1].Id;
                var v = new VENTE { fk_journal = 1, FK_CLIENT = 19, state = 3, fk_table = tableId, total = 12.5m, netApayer = 12.5m, date_create = DateTime.Now, date_vente = DateTime.Now };
                v.Articles.Add(new Article { FK_PRODUIT = 1, prix = 5m, quantite = 2m, montant = 10m, date_create = DateTime.Now });
                v.Articles.Add(new Article { FK_PRODUIT = 2, prix = 2.5m, quantite = 1m, montant = 2.5m, date_create = DateTime.Now });
                v.Articles.Add(new Article { FK_PRODUIT = 3, prix = 4m, quantite = 1m, montant = 4m, state = 2, date_create = DateTime.Now });
                ctx.Set<VENTE>().Add(v);
                ctx.SaveChanges();

                var t = svc.GetTables().Single(x => x.Id == tableId);
                Assert.True(t.IsOccupied);
                Assert.Equal(v.id, t.VenteId);
                Assert.Equal(12.5m, t.Amount);
                Assert.Equal(2, t.ArticleCount);
                Assert.False(svc.GetTables()[0].IsOccupied);
                Assert.False(svc.DeleteTable(tableId).Success);

                v.state = 0;
                ctx.SaveChanges();
                t = svc.GetTables().Single(x => x.Id == tableId);
                Assert.False(t.IsOccupied);
                Assert.Equal(0m, t.Amount);
                Assert.True(svc.DeleteTable(tableId).Success);
            }
        }
    }
}
