using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Telrilor.BusinessLogic.Results;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop.ViewModels;
using Telrilor.Models;

namespace Telrilor.Caisse.Desktop.Infrastructure
{
    /// <summary>What the till reads and writes outside the catalogue load: its session, its settings per product, its sales.</summary>
    public static class CaisseStore
    {
        public const int Passager = CatalogSeed.PassagerId;
        public const string BtnPrefix = "CAISSE_BTN_PREFIX";

        /// <summary>This till: the first CAISSE row (0 when there is none).</summary>
        public static int CaisseId()
        {
            using (var db = AppDbContextFactory.Create())
                return db.Set<CAISSE>().OrderBy(c => c.id).Select(c => c.id).FirstOrDefault();
        }

        /// <summary>The open session (JOURNAL state 0) of the till, if any.</summary>
        public static int? JournalOuvert(int caisseId)
        {
            using (var db = AppDbContextFactory.Create())
                return db.Set<JOURNAL>().Where(j => j.FK_CAISSE == caisseId && j.state == 0)
                    .OrderByDescending(j => j.id).Select(j => (int?)j.id).FirstOrDefault();
        }

        public static string NomClient(int clientId)
        {
            using (var db = AppDbContextFactory.Create())
                return db.Set<TIER>().Where(t => t.id == clientId).Select(t => t.nom).FirstOrDefault();
        }

        /// <summary>Shortcut flag read by CatalogLoader (PRODUIT.is_raccourci).</summary>
        public static void SetRaccourci(int produitId, bool raccourci)
        {
            Modifier(produitId, p => p.is_raccourci = raccourci);
        }

        public static void SetPrix(int produitId, decimal prix)
        {
            Modifier(produitId, p => p.prix_vente = prix);
        }

        /// <summary>Puts the product first in its lists (CatalogLoader orders by ordering, highest first).</summary>
        public static void PlacerEnPremier(int produitId)
        {
            using (var db = AppDbContextFactory.Create())
            {
                int max = db.Set<PRODUIT>().Max(p => p.ordering) ?? 0;
                var prod = db.Set<PRODUIT>().Find(produitId);
                if (prod == null) return;
                prod.ordering = max + 1;
                db.SaveChanges();
            }
        }

        /// <summary>PRINT_ON_PAY : vide, "0" ou "false" = pas de ticket au paiement.</summary>
        public static bool ImpressionAuto(string printOnPay)
        {
            var v = (printOnPay ?? "").Trim();
            return v.Length > 0 && v != "0" && !v.Equals("false", System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Impression automatique du ticket (bouton de la barre) : écrit PRINT_ON_PAY et renvoie la valeur écrite.</summary>
        public static string SetImpressionAuto(bool oui)
        {
            string v = oui ? "1" : "0";
            using (var db = AppDbContextFactory.Create())
                new ParametreService(db).SetString("PRINT_ON_PAY", v);
            return v;
        }

        /// <summary>Tile colour, read back by CatalogLoader.LoadSettings.</summary>
        public static void SetCouleur(int produitId, string hex)
        {
            using (var db = AppDbContextFactory.Create())
                new ParametreService(db).SetString(BtnPrefix + produitId, hex);
        }

        /// <summary>
        /// A forfait line needs a product: the one of that label kept out of the till (is_in_caisse
        /// false), created on first use.
        /// </summary>
        public static int ProduitForfait(string libelle, string user)
        {
            using (var db = AppDbContextFactory.Create())
            {
                var id = db.Set<PRODUIT>().Where(p => p.libelle == libelle && !p.is_in_caisse && p.STATUS == 0)
                    .Select(p => (int?)p.id).FirstOrDefault();
                if (id != null) return id.Value;
                var prod = new PRODUIT
                {
                    libelle = libelle,
                    type_produit = 2,
                    fk_nature = db.Set<NATURE>().Select(n => n.id).FirstOrDefault(),
                    fk_unite = db.Set<UNITE>().Select(u => u.id).FirstOrDefault(),
                    is_in_caisse = false,
                    STATUS = 0,
                    user_create = user,
                    date_create = DateTime.Now
                };
                db.Set<PRODUIT>().Add(prod);
                db.SaveChanges();
                return prod.id;
            }
        }

        /// <summary>A sale with its live lines (state ≠ 2, in order) and their products, for resuming a parked sale.</summary>
        public static VENTE ChargerVente(int venteId)
        {
            using (var db = AppDbContextFactory.Create())
            {
                var v = db.Set<VENTE>().AsNoTracking().Include(x => x.Articles.Select(a => a.PRODUIT)).Include(x => x.TIER)
                    .FirstOrDefault(x => x.id == venteId);
                if (v != null) v.Articles = v.Articles.Where(a => a.state != 2).OrderBy(a => a.numero).ToList();
                return v;
            }
        }

        /// <summary>
        /// One payment of amount <paramref name="saisi"/> against <paramref name="du"/> still to pay:
        /// montant is the part of the sale it settles, avance what was handed over (cash may exceed
        /// it: reste &lt; 0 is the change), and for credit reste is the part owed.
        /// </summary>
        public static PaiementViewModel Paiement(string mode, decimal du, decimal saisi)
        {
            decimal montant = Math.Min(saisi, du);
            decimal avance = mode == ModePaiement.Credit ? 0m : saisi;
            return new PaiementViewModel { Mode = mode, Montant = montant, Avance = avance, Reste = montant - avance };
        }

        /// <summary>The cart as VenteService.Enregistrer takes it.</summary>
        public static VenteSaisie Saisie(int journalId, int clientId, string commentaire, decimal remiseGlobale, bool prixTtc,
            IEnumerable<LigneVenteViewModel> lignes, IEnumerable<PaiementViewModel> paiements, bool enAttente, int? venteEnAttenteId)
        {
            return new VenteSaisie
            {
                JournalId = journalId,
                ClientId = clientId,
                Commentaire = commentaire,
                RemiseGlobale = remiseGlobale,
                PrixTtc = prixTtc,
                EnAttente = enAttente,
                VenteEnAttenteId = venteEnAttenteId,
                Lignes = lignes.Select(l => new VenteSaisieLigne
                {
                    ProduitId = l.FkProduit, Prix = l.Prix, Quantite = l.Quantite, RemisePct = l.RemisePct, TvaPct = l.TvaPct
                }).ToList(),
                Paiements = paiements.Select(p => new PAIEMENT
                {
                    mode = p.Mode, montant = p.Montant, avance = p.Avance, reste = p.Reste,
                    banque = p.Banque, titulaire = p.Titulaire, numCheque = p.NumCheque,
                    compagnie = p.Compagnie, numCarte = p.NumCarte, num_transaction = p.NumTransaction, numCoupon = p.NumCoupon
                }).ToList()
            };
        }

        public static OperationResult<VENTE> Enregistrer(VenteSaisie saisie)
        {
            using (var db = AppDbContextFactory.Create())
            {
                var user = new DesktopCurrentUser();
                var code = new CodeService(db);
                var stock = new StockService(db, user, new ParametreService(db), code);
                return new VenteService(db, user, stock, new CreanceService(db, user), code).Enregistrer(saisie);
            }
        }

        private static void Modifier(int produitId, Action<PRODUIT> change)
        {
            using (var db = AppDbContextFactory.Create())
            {
                var prod = db.Set<PRODUIT>().Find(produitId);
                if (prod == null) return;
                change(prod);
                db.SaveChanges();
            }
        }
    }
}
