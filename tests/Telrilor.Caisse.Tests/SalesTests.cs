using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Caisse.Desktop.Infrastructure.SqliteDev;
using Telrilor.Models;
using Xunit;

namespace Telrilor.Caisse.Tests
{
    public class SalesTests
    {
        // Passager (19), a customer (20), a till (1) with its shop, products 1 (10.000, VAT 19) and 2 (4.000, no VAT).
        private static void Seed()
        {
            using (var ctx = AppDbContextFactory.Create())
                ctx.Database.ExecuteSqlCommand(
                    "INSERT INTO TIER(id, nom) VALUES (19, 'Passager'), (20, 'Client A');" +
                    "INSERT INTO MAGASIN(id) VALUES (1); INSERT INTO POINToVENTE(id, fk_magasin) VALUES (1, 1);" +
                    "INSERT INTO CAISSE(id, FK_POINT_VENTE) VALUES (1, 1); INSERT INTO TVA(id, libelle, valeur) VALUES (1, '19%', 19);" +
                    "INSERT INTO PRODUIT(id, libelle, prix_vente, fk_tva, is_in_caisse) VALUES (1, 'Tarte', 10, 1, 1), (2, 'Café', 4, NULL, 1);");
        }

        private static VenteService Ventes(CaisseSqliteDbContext ctx)
        {
            var user = new DesktopCurrentUser();
            var codes = new CodeService(ctx);
            return new VenteService(ctx, user, new StockService(ctx, user, new ParametreService(ctx), codes), new CreanceService(ctx, user), codes);
        }

        private static VenteSaisie Panier(int journalId, params (int produit, decimal prix, decimal qte)[] lignes)
        {
            var s = new VenteSaisie { JournalId = journalId };
            foreach (var l in lignes) s.Lignes.Add(new VenteSaisieLigne { ProduitId = l.produit, Prix = l.prix, Quantite = l.qte, TvaPct = l.produit == 1 ? 19 : 0 });
            return s;
        }

        private static PAIEMENT Paie(string mode, decimal montant, decimal avance, decimal reste = 0)
        {
            return new PAIEMENT { mode = mode, montant = montant, avance = avance, reste = reste };
        }

        private static decimal Stock(CaisseSqliteDbContext ctx, int produit)
        {
            return ctx.Set<STOCK>().Where(s => s.fk_produit == produit).Select(s => (decimal?)s.quantite).Sum() ?? 0m;
        }

        [Fact]
        public void Enregistrer_saves_a_cash_sale_with_lines_payment_and_stock_and_refuses_an_unpaid_one()
        {
            using (TestDb.Create())
            {
                Seed();
                using (var ctx = AppDbContextFactory.Create())
                {
                    var j = ctx.Set<JOURNAL>().Add(new JOURNAL { FK_CAISSE = 1, state = 0, OUVERTURE = System.DateTime.Now });
                    ctx.SaveChanges();

                    var s = Panier(j.id, (1, 10m, 2m), (2, 4m, 1m));
                    s.Paiements.Add(Paie(ModePaiement.Caisse, 24m, 30m, -6m));
                    var r = Ventes(ctx).Enregistrer(s);
                    Assert.True(r.Success, r.Message);
                    Assert.Equal(24m, r.Value.netApayer);
                    Assert.Equal(3.193m, r.Value.tva);
                    Assert.StartsWith("V01", r.Value.code);

                    var unpaid = Panier(j.id, (2, 4m, 1m));
                    unpaid.Paiements.Add(Paie(ModePaiement.Caisse, 3m, 3m));
                    Assert.False(Ventes(ctx).Enregistrer(unpaid).Success);
                }
                using (var ctx = AppDbContextFactory.Create())
                {
                    var v = ctx.Set<VENTE>().Include(x => x.Articles).Include(x => x.PAIEMENTs).Single();
                    Assert.Equal(new[] { 1, 2 }, v.Articles.OrderBy(a => a.numero).Select(a => a.numero.Value));
                    Assert.Equal(20m, v.Articles.Single(a => a.numero == 1).montant);
                    Assert.Equal(24m, v.PAIEMENTs.Single().montant);
                    Assert.Equal(-2m, Stock(ctx, 1));
                    Assert.Equal(-1m, Stock(ctx, 2));
                }
            }
        }
    }
}
