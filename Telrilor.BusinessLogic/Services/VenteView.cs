/*
 * Carries a validated sale to the cancellation screen and back. LoadVenteView fills it with the
 * active lines and payments, the user checks items or lowers quantities, and AnnulerVente reads
 * the ids, chk and quantite to decide what to undo.
 */
using System;
using System.Collections.Generic;

namespace Telrilor.BusinessLogic.Services
{
    /// <summary>Vente validée vue pour l'annulation : lignes et paiements actifs, à cocher (chk) ou réduire (quantite).</summary>
    public class VenteView
    {
        public int id { get; set; }
        public string code { get; set; }
        public string nom { get; set; }
        public DateTime Date { get; set; }
        public decimal netApayer { get; set; }
        public List<VenteViewArticle> Articles { get; set; } = new List<VenteViewArticle>();
        public List<VenteViewPaiement> Payements { get; set; } = new List<VenteViewPaiement>();
    }

    public class VenteViewArticle
    {
        public int id { get; set; }
        public string libelle { get; set; }
        /// <summary>
        /// A positive value smaller than the stored quantity reduces the line, and zero or a larger
        /// value leaves it as it is.
        /// </summary>
        public decimal quantite { get; set; }
        public decimal prix { get; set; }
        public decimal montant { get; set; }
        public bool chk { get; set; }
    }

    public class VenteViewPaiement
    {
        public int id { get; set; }
        public string mode { get; set; }
        public decimal avance { get; set; }
        public bool chk { get; set; }
    }
}
