using System;
using System.Collections.Generic;
using System.Linq;

namespace Telrilor.BusinessLogic.Services
{
    /// <summary>
    /// Arithmétique d'une vente, la même pour l'écran de caisse et pour la vente enregistrée.
    /// Montants arrondis au millième. Remises et TVA en pourcentage.
    /// </summary>
    public static class VenteCalcul
    {
        public static decimal Arrondi(decimal v) { return Math.Round(v, 3, MidpointRounding.AwayFromZero); }

        /// <summary>Montant d'une ligne : prix × quantité, moins la remise de la ligne.</summary>
        public static decimal MontantLigne(decimal prix, decimal quantite, decimal remisePct)
        {
            return Arrondi(prix * quantite * (1m - remisePct / 100m));
        }

        /// <summary>
        /// Totaux d'un panier : lignes (montant, taux de TVA) et remise globale en montant.
        /// Prix TTC : la TVA est comprise dans le net. Prix HT : elle s'y ajoute.
        /// </summary>
        public static VenteTotaux Totaux(IEnumerable<(decimal Montant, decimal TvaPct)> lignes, decimal remiseGlobale, bool prixTtc)
        {
            var l = lignes.ToList();
            decimal brut = Arrondi(l.Sum(x => x.Montant));
            decimal remise = Arrondi(Math.Min(Math.Max(remiseGlobale, 0m), brut));
            decimal ratio = brut == 0m ? 0m : (brut - remise) / brut;
            decimal tva = Arrondi(l.Sum(x => prixTtc
                ? x.Montant * ratio * x.TvaPct / (100m + x.TvaPct)
                : x.Montant * ratio * x.TvaPct / 100m));
            decimal net = prixTtc ? brut - remise : brut - remise + tva;
            return new VenteTotaux { Brut = brut, Remise = remise, Tva = tva, Net = Arrondi(net) };
        }
    }

    public class VenteTotaux
    {
        public decimal Brut { get; set; }
        public decimal Remise { get; set; }
        public decimal Tva { get; set; }
        public decimal Net { get; set; }
    }
}
