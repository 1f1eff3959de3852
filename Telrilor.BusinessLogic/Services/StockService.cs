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
        private readonly ParametreService _params;
        private readonly CodeService _codes;

        public StockService(DbContext db, ICurrentUser user, ParametreService parametres, CodeService codes)
        {
            _db = db; _user = user; _params = parametres; _codes = codes;
        }

        /// <summary>
        /// Ajoute (sans enregistrer) un mouvement de quantite (négative = sortie) pour le produit.
        /// Une sortie est refusée si le stock deviendrait négatif alors que AUTHORIZE_NEGATIF est à false.
        /// </summary>
        public OperationResult Mouvement(int produitId, decimal quantite, int fkTier, string reference)
        {
            var produit = _db.Set<PRODUIT>().Find(produitId);
            if (produit == null) return OperationResult.Fail("Produit introuvable : " + produitId);
            int fkMagasin = _db.Set<POINToVENTE>().Select(p => p.fk_magasin).FirstOrDefault() ?? 0;
            if (quantite < 0 && !_params.AuthorizeNegatifAsync())
            {
                decimal stock = _db.Set<STOCK>().Where(s => s.fk_produit == produitId && s.fk_magasin == fkMagasin && s.state == 0)
                    .Select(s => (decimal?)s.quantite).Sum() ?? 0m;
                stock += _db.Set<STOCK>().Local.Where(s => s.id == 0 && s.fk_produit == produitId && s.fk_magasin == fkMagasin).Sum(s => s.quantite);
                if (stock + quantite < 0) return OperationResult.Fail("Stock insuffisant pour « " + produit.libelle + " ».");
            }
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
