using System;
using System.Data.Entity;
using System.Linq;
using Telrilor.BusinessLogic.Abstractions;
using Telrilor.BusinessLogic.Results;
using Telrilor.Models;

namespace Telrilor.BusinessLogic.Services
{
    /// <summary>Mouvements de stock : une ligne STOCK par mouvement, le stock d'un produit est la somme des quantités.</summary>
    public class StockService
    {
        private readonly DbContext _db;
        private readonly ICurrentUser _user;
        private readonly CodeService _codes;

        public StockService(DbContext db, ICurrentUser user, ParametreService parametres, CodeService codes)
        {
            _db = db; _user = user; _codes = codes;
        }

        /// <summary>
        /// Ajoute (sans enregistrer) un mouvement de quantite (négative = sortie) pour le produit.
        /// AUTHORIZE_NEGATIF s'applique à la caisse, qui masque les produits sans stock (CatalogLoader).
        /// </summary>
        public OperationResult Mouvement(int produitId, decimal quantite, int fkTier, string reference)
        {
            var produit = _db.Set<PRODUIT>().Find(produitId);
            if (produit == null) return OperationResult.Fail("Produit introuvable : " + produitId);
            int fkMagasin = _db.Set<POINToVENTE>().Select(p => p.fk_magasin).FirstOrDefault() ?? 0;
            _db.Set<STOCK>().Add(new STOCK
            {
                fk_produit = produitId,
                fk_magasin = fkMagasin,
                fk_tva = produit.fk_tva ?? 0,
                fk_fournisseur = fkTier,
                fk_marque = produit.fk_marque,
                state = 0,
                quantite = quantite,
                reference = reference,
                date_create = DateTime.Now,
                user_create = _user.Name
            });
            return OperationResult.Ok("ok");
        }
    }
}
