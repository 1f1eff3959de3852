/*
 * Tests TableService's table plan on a fresh file: the counter table, generating, renaming,
 * placing and deleting tables. It also checks how a parked order keeps a table occupied until
 * payment, and the dashboard's table figures for the session.
 */
using System.Linq;
using Telrilor.BusinessLogic.Dashboard;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Models;
using Xunit;

namespace Telrilor.Caisse.Tests
{
    public class TablesTests
    {
        /// <summary>
        /// Each call builds a new service over the shared context, so results come from the
        /// database rather than from one instance.
        /// </summary>
        private static TableService Service(System.Data.Entity.DbContext ctx) { return new TableService(ctx, new DesktopCurrentUser()); }

        [Fact]
        public void EnsureCounterTable_twice_leaves_one_counter_table()
        {
            using (TestDb.Create())
            using (var ctx = AppDbContextFactory.Create())
            {
                // Calling twice leaves a single table, and that counter table cannot be deleted.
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
                // Zero tables is refused. Generated tables get sequential names and start at Col
                // -1 until a layout is saved.
                Assert.False(svc.GenerateTables(0).Success);
                Assert.True(svc.GenerateTables(3).Success);
                var tables = svc.GetTables();
                Assert.Equal(new[] { "Table 1", "Table 2", "Table 3" }, tables.Select(t => t.Libelle));
                Assert.All(tables, t => Assert.Equal(-1, t.Col));

                Assert.False(svc.SaveTable(tables[1].Id, "  ").Success);
                Assert.True(svc.SaveTable(tables[1].Id, "Terrasse").Success);
                // Only the first table's position is saved, since SaveLayout receives just that
                // one.
                tables[0].Col = 2; tables[0].Row = 1;
                svc.SaveLayout(tables.Take(1));
                Assert.True(svc.DeleteTable(tables[2].Id).Success);
                // Generating one table after deleting Table 3 yields a new Table 3, as the next
                // read shows.
                Assert.True(svc.GenerateTables(1).Success);

                tables = svc.GetTables();
                Assert.Equal(new[] { "Table 1", "Terrasse", "Table 3" }, tables.Select(t => t.Libelle));
                Assert.Equal((2, 1), (tables[0].Col, tables[0].Row));
                Assert.Equal((-1, -1), (tables[1].Col, tables[1].Row));
                // Asking for MaxTables more while three exist is refused.
                Assert.False(svc.GenerateTables(TableService.MaxTables).Success);
            }
        }

        [Fact]
        public void An_order_parked_on_a_table_occupies_it_until_paid()
        {
            using (TestDb.Create())
            using (var ctx = AppDbContextFactory.Create())
            {
                // Minimal rows: customer 19, till 1 and two products with no VAT.
                ctx.Database.ExecuteSqlCommand("INSERT INTO TIER(id, nom) VALUES (19, 'Passager'); INSERT INTO CAISSE(id, FK_POINT_VENTE) VALUES (1, 1);" +
                    "INSERT INTO PRODUIT(id, libelle, prix_vente) VALUES (1, 'Plat', 10), (2, 'Café', 2.5);");
                var user = new DesktopCurrentUser();
                var codes = new CodeService(ctx);
                var ventes = new VenteService(ctx, user, new StockService(ctx, user, new ParametreService(ctx), codes), new CreanceService(ctx, user), codes);
                int journal = new JournalService(ctx).OpenSession(1, 0m, "caissier").Value.id;
                var svc = Service(ctx);
                svc.GenerateTables(2);
                int tableId = svc.GetTables()[1].Id;
                // Parked on the second table: Plat 1 × 10 + Café 2 × 2.5 = 15.
                var commande = new VenteSaisie { JournalId = journal, TableId = tableId, EnAttente = true };
                commande.Lignes.Add(new VenteSaisieLigne { ProduitId = 1, Prix = 10m, Quantite = 1m });
                commande.Lignes.Add(new VenteSaisieLigne { ProduitId = 2, Prix = 2.5m, Quantite = 2m });
                var parked = ventes.Enregistrer(commande);
                Assert.True(parked.Success, parked.Message);

                var t = svc.GetTables().Single(x => x.Id == tableId);
                // The table shows the parked sale's id and its total of 15. ArticleCount is 2, the
                // number of lines rather than the 3 units.
                Assert.Equal((true, parked.Value.id, 15m, 2), (t.IsOccupied, t.VenteId, t.Amount, t.ArticleCount));
                Assert.False(svc.GetTables()[0].IsOccupied);
                // An occupied table cannot be deleted.
                Assert.False(svc.DeleteTable(tableId).Success);
                var jour = new DashboardFilter { Kind = DashboardPeriodKind.Session, JournalId = journal };
                Assert.Equal(1, new DashboardService(ctx).GetSnapshot(jour, true).Kpis.TablesOuvertes);

                // Payment reuses the same basket, now unparked and pointing at the parked sale,
                // with 15 in cash.
                commande.EnAttente = false;
                commande.VenteEnAttenteId = t.VenteId;
                commande.Paiements.Add(new PAIEMENT { mode = ModePaiement.Caisse, montant = 15m, avance = 15m });
                var paid = ventes.Enregistrer(commande);
                Assert.True(paid.Success, paid.Message);
                Assert.Equal(tableId, paid.Value.fk_table);
                t = svc.GetTables().Single(x => x.Id == tableId);
                Assert.Equal((false, 0m, 0), (t.IsOccupied, t.Amount, t.ArticleCount));
                var snap = new DashboardService(ctx).GetSnapshot(jour, true);
                // After payment the table is free again. The dashboard counts one table served
                // with an average of 15 and none open, and lists that table by its label.
                Assert.Equal((1, 15m, 0), (snap.Kpis.TablesServies, snap.Kpis.PanierMoyenTable, snap.Kpis.TablesOuvertes));
                Assert.Equal(t.Libelle, Assert.Single(snap.ParEntite).Label);
                // Once free, the table can be deleted.
                Assert.True(svc.DeleteTable(tableId).Success);
            }
        }
    }
}
