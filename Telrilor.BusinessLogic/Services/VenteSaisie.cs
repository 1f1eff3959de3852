using System.Collections.Generic;
using Telrilor.Models;

namespace Telrilor.BusinessLogic.Services
{
    /// <summary>Libellés des modes de paiement (PAIEMENT.mode). "Caisse" = espèces.</summary>
    public static class ModePaiement
    {
        public const string Caisse = "Caisse";
        public const string Carte = "Carte";
        public const string Cheque = "Cheque";
        public const string Coupon = "Coupon";
        public const string Credit = "Credit";
    }

    /// <summary>Un panier de la caisse à enregistrer par VenteService.Enregistrer.</summary>
    public class VenteSaisie
    {
        public int JournalId { get; set; }
        /// <summary>Client (TIER) ; 19 = Passager.</summary>
        public int ClientId { get; set; } = CatalogSeed.PassagerId;
        public string Commentaire { get; set; }
        /// <summary>Remise globale, en montant.</summary>
        public decimal RemiseGlobale { get; set; }
        public bool PrixTtc { get; set; } = true;
        /// <summary>Vente mise en attente (state 3) : aucun paiement exigé.</summary>
        public bool EnAttente { get; set; }
        /// <summary>Vente en attente reprise : elle est remplacée par celle-ci.</summary>
        public int? VenteEnAttenteId { get; set; }
        /// <summary>Table (RESTO_TABLE) de la commande en service à table ; null au comptoir.</summary>
        public int? TableId { get; set; }
        public List<VenteSaisieLigne> Lignes { get; set; } = new List<VenteSaisieLigne>();
        /// <summary>mode, montant, avance, reste (partie à crédit), banque, titulaire, numéros…</summary>
        public List<PAIEMENT> Paiements { get; set; } = new List<PAIEMENT>();
    }

    public class VenteSaisieLigne
    {
        public int ProduitId { get; set; }
        public decimal Prix { get; set; }
        public decimal Quantite { get; set; }
        public decimal RemisePct { get; set; }
        public decimal TvaPct { get; set; }
    }
}
