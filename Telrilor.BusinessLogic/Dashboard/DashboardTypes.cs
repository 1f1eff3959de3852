/*
 * Plain data carriers between DashboardService and its callers: a filter goes in, and a snapshot,
 * row lists and pages come out. They hold no logic, and every list property is null until the
 * service fills it.
 */
using System;
using System.Collections.Generic;

namespace Telrilor.BusinessLogic.Dashboard
{
    /// <summary>
    /// DashboardService does not read Kind; only From, To and JournalId decide which sales are
    /// selected.
    /// </summary>
    public enum DashboardPeriodKind { Today, Custom, Month, Session }

    /// <summary>
    /// Ordered by increasing absolute cash gap, as assigned by DashboardService.Severite against
    /// its two thresholds.
    /// </summary>
    public enum CashSeverity { Tolere, Surveiller, Anomalie }

    /// <summary>Période [From, To] (bornes incluses) ; JournalId renseigné = une session, dates ignorées.</summary>
    public class DashboardFilter
    {
        public DashboardPeriodKind Kind { get; set; }
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        /// <summary>
        /// When set, it overrides From and To for both sales and sessions.
        /// </summary>
        public int? JournalId { get; set; }
    }

    public class DashboardKpis
    {
        /// <summary>
        /// Net of VAT when CaBasis is "HT", and equal to the net to pay when it is "TTC".
        /// </summary>
        public decimal CaEncaisse { get; set; }
        public string CaBasis { get; set; }
        public int Tickets { get; set; }
        /// <summary>
        /// CaEncaisse divided by Tickets, rounded, and 0 when there is no ticket.
        /// </summary>
        public decimal PanierMoyen { get; set; }
        public int AnnulationsCount { get; set; }
        /// <summary>
        /// The sum of netApayer of cancelled sales, independent of CaBasis.
        /// </summary>
        public decimal AnnulationsMontant { get; set; }
        public int EnAttenteCount { get; set; }
        public decimal EnAttenteMontant { get; set; }
        /// <summary>
        /// Filled only in table mode, together with PanierMoyenTable and TablesOuvertes; otherwise
        /// they stay 0.
        /// </summary>
        public int TablesServies { get; set; }
        public decimal PanierMoyenTable { get; set; }
        public int TablesOuvertes { get; set; }
    }

    public class DashboardSnapshot
    {
        public DashboardKpis Kpis { get; set; }
        public List<RepartitionRow> ParProduit { get; set; }
        public List<RepartitionRow> ParFamille { get; set; }
        public List<RepartitionRow> ParEntite { get; set; }
        public List<PaymentModeRow> Paiements { get; set; }
        public List<FluxSlotRow> Flux { get; set; }
        public List<SessionRow> ParSession { get; set; }
        /// <summary>
        /// True only when the filter matched no sale at all, in any state.
        /// </summary>
        public bool IsEmpty { get; set; }
    }

    /// <summary>Part : pourcentage (0 à 100) du montant total.</summary>
    public class RepartitionRow
    {
        public string Label { get; set; }
        /// <summary>
        /// For the per-client or per-table distribution, each sale counts 1, so this equals the
        /// ticket count.
        /// </summary>
        public decimal Quantite { get; set; }
        public decimal Montant { get; set; }
        public decimal Part { get; set; }
        public int NbTickets { get; set; }
    }

    public class PaymentModeRow
    {
        public string Mode { get; set; }
        public int Count { get; set; }
        public decimal Montant { get; set; }
        /// <summary>
        /// Share of this mode in the total paid, from 0 to 100 with two decimals.
        /// </summary>
        public decimal Part { get; set; }
    }

    /// <summary>Une heure de la journée ("09h").</summary>
    public class FluxSlotRow
    {
        public string Label { get; set; }
        public int Tickets { get; set; }
        public decimal Montant { get; set; }
    }

    /// <summary>Un journal (session de caisse) ; CashCompte et EcartCaisse restent vides tant qu'il est ouvert.</summary>
    public class SessionRow
    {
        public string ZLabel { get; set; }
        public DateTime Ouverture { get; set; }
        public DateTime? Fermeture { get; set; }
        public string Operateur { get; set; }
        /// <summary>
        /// The raw netApayer total of the session's validated sales, without HT conversion.
        /// </summary>
        public decimal Ca { get; set; }
        public int Tickets { get; set; }
        public decimal? CashCompte { get; set; }
        public decimal? EcartCaisse { get; set; }
        public string EtatLabel { get; set; }
        /// <summary>
        /// Set only for closed sessions whose stored gap is beyond the tolerated threshold.
        /// </summary>
        public bool CaisseNonConforme { get; set; }
        public int JournalId { get; set; }
        public int? ZNumber { get; set; }
    }

    public class VenteRow
    {
        public string Code { get; set; }
        public DateTime DateVente { get; set; }
        public string ClientOuTable { get; set; }
        /// <summary>
        /// Counts only lines not in state 2.
        /// </summary>
        public int NbLignes { get; set; }
        public decimal Total { get; set; }
        public decimal Remise { get; set; }
        public decimal NetApayer { get; set; }
        public string EtatLabel { get; set; }
        /// <summary>
        /// The sale's distinct payment modes, joined with ", ", or empty when there is none.
        /// </summary>
        public string Paiements { get; set; }
        public int Id { get; set; }
    }

    public class VenteDetailRow
    {
        public string Libelle { get; set; }
        public decimal Quantite { get; set; }
        public decimal Prix { get; set; }
        public decimal Montant { get; set; }
    }

    public class CashVarianceRow
    {
        public string ZLabel { get; set; }
        public DateTime? Fermeture { get; set; }
        public string Operateur { get; set; }
        public decimal Theorique { get; set; }
        public decimal Compte { get; set; }
        /// <summary>
        /// Counted minus theoretical unless a gap was stored; a negative value means less cash than
        /// expected.
        /// </summary>
        public decimal Ecart { get; set; }
        public CashSeverity Severity { get; set; }
        public string Commentaire { get; set; }
    }

    public class PagedResult<T>
    {
        public List<T> Items { get; set; }
        public int Total { get; set; }
        /// <summary>
        /// True when rows remain after this page, judged from (page + 1) * pageSize against Total.
        /// </summary>
        public bool HasMore { get; set; }
    }
}
