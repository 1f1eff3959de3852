/*
 * Entity Framework classes for the sales side of the till. A VENTE holds its lines (Article) and
 * its payments (PAIEMENT). It belongs to one till session (JOURNAL) through fk_journal and to one
 * customer (TIER) through FK_CLIENT, and a PAIEMENT may point at a customer debt (CREANCE). Each
 * int foreign key sits beside the navigation property it fills. JournalService reads these rows to
 * total a session, and the constructors seed the collections so a new object starts with empty
 * collections, not null ones.
 */
using System;
using System.Collections.Generic;

namespace Telrilor.Models
{
    /// <summary>
    /// A sale (ticket). state: 0 validated, 2 cancelled, 3 parked ("en attente").
    /// </summary>
    public class VENTE
    {
        public VENTE()
        {
            // Empty sets let callers add lines and payments to a new sale straight away; without
            // them Articles.Add would throw a NullReferenceException until the context loaded the
            // relation.
            Articles = new HashSet<Article>();
            PAIEMENTs = new HashSet<PAIEMENT>();
        }

        public int id { get; set; }
        public int fk_journal { get; set; }
        public int FK_CLIENT { get; set; }
        /// <summary>
        /// CodeService.NextVenteCode selects codes by their day prefix and parses the trailing
        /// digits as the day's rank, so a code whose suffix is not plain digits is ignored when
        /// numbering.
        /// </summary>
        public string code { get; set; }
        public decimal total { get; set; }
        public decimal? remise { get; set; }
        public decimal? tva { get; set; }
        public decimal netApayer { get; set; }
        public string currentComment { get; set; }
        /// <summary>
        /// JournalService.Cloture refuses to close a session while any of its sales has state 3,
        /// and GetRecap totals netApayer separately for state 0 and state 2 sales.
        /// </summary>
        public int state { get; set; }
        public string user_create { get; set; }
        public DateTime date_create { get; set; }
        public DateTime date_vente { get; set; }
        public string opUid { get; set; }
        /// <summary>Restaurant table (RESTO_TABLE) the sale was taken at; null at the counter.</summary>
        public int? fk_table { get; set; }

        public JOURNAL JOURNAL { get; set; }
        public TIER TIER { get; set; }
        public ICollection<Article> Articles { get; set; }
        public ICollection<PAIEMENT> PAIEMENTs { get; set; }
    }

    /// <summary>
    /// A sale line. state 2 = cancelled line.
    /// </summary>
    public class Article
    {
        public int id { get; set; }
        public int FK_VENTE { get; set; }
        public int FK_PRODUIT { get; set; }
        public int? numero { get; set; }
        public decimal prix { get; set; }
        public decimal quantite { get; set; }
        public decimal? remise { get; set; }
        public decimal? tva { get; set; }
        public decimal montant { get; set; }
        public string affected_stocks { get; set; }
        public int state { get; set; }
        public string user_create { get; set; }
        public DateTime date_create { get; set; }
        public string opUid { get; set; }

        public VENTE VENTE { get; set; }
        public PRODUIT PRODUIT { get; set; }
    }

    /// <summary>
    /// A payment of a sale. mode "Caisse" = cash; state 2 = cancelled payment.
    /// </summary>
    public class PAIEMENT
    {
        public int id { get; set; }
        public int FK_VENTE { get; set; }
        /// <summary>
        /// Nullable: only payments tied to a customer debt carry a CREANCE id, and the CREANCE
        /// navigation below is filled from it.
        /// </summary>
        public int? FK_CREANCE { get; set; }
        public string mode { get; set; }
        public decimal montant { get; set; }
        public decimal avance { get; set; }
        public decimal reste { get; set; }
        public string banque { get; set; }
        public string titulaire { get; set; }
        public string num_transaction { get; set; }
        public string compagnie { get; set; }
        public string numCheque { get; set; }
        public string numCarte { get; set; }
        public string numCoupon { get; set; }
        public string nom { get; set; }
        public DateTime date { get; set; }
        public int state { get; set; }
        public string user_create { get; set; }
        public DateTime date_create { get; set; }
        public string opUid { get; set; }

        public VENTE VENTE { get; set; }
        public CREANCE CREANCE { get; set; }
    }

    /// <summary>
    /// A till session. state: 0 open, 1 closed. The closing columns (cash_compte, ecart_caisse,
    /// commentaire_cloture, user_cloture) are written when the session is closed.
    /// </summary>
    public class JOURNAL
    {
        public JOURNAL()
        {
            VENTEs = new HashSet<VENTE>();
            STAToJOURoMODEs = new HashSet<STAToJOURoMODE>();
            STAToJOURoPRODUITs = new HashSet<STAToJOURoPRODUIT>();
        }

        public int id { get; set; }
        public int? FK_CAISSE { get; set; }
        public int state { get; set; }
        public DateTime OUVERTURE { get; set; }
        public DateTime? FERMETURE { get; set; }
        /// <summary>
        /// Null while the session is open. Cloture sets it to the highest Z_NUMBER already used on
        /// the same CAISSE plus one, so a till's first closing gets 1 and a closing after Z 41 gets
        /// 42.
        /// </summary>
        public int? Z_NUMBER { get; set; }
        /// <summary>
        /// Set by JournalService.OpenSession, which refuses a negative amount but accepts zero;
        /// GetRecap reports null as 0.000.
        /// </summary>
        public decimal? fond_de_caisse { get; set; }
        public string user_create { get; set; }
        public DateTime? date_create { get; set; }
        public string opUid { get; set; }
        public decimal? cash_compte { get; set; }
        public decimal? ecart_caisse { get; set; }
        public string commentaire_cloture { get; set; }
        public string user_cloture { get; set; }

        public CAISSE CAISSE { get; set; }
        public ICollection<VENTE> VENTEs { get; set; }
        public ICollection<STAToJOURoMODE> STAToJOURoMODEs { get; set; }
        public ICollection<STAToJOURoPRODUIT> STAToJOURoPRODUITs { get; set; }
    }

    /// <summary>
    /// A customer debt, usually born from a sale paid on credit; reste is what is still owed.
    /// </summary>
    public class CREANCE
    {
        public CREANCE()
        {
            PAIEMENTs = new HashSet<PAIEMENT>();
        }

        public int id { get; set; }
        public int FK_CLIENT { get; set; }
        public int? FK_VENTE { get; set; }
        public decimal montant { get; set; }
        /// <summary>
        /// CreanceService.Creer starts reste equal to montant. Reduire lowers both by the same
        /// amount, floors each at zero, and sets state 2 once montant reaches zero. For example,
        /// montant 50 and reste 30 reduced by 40 give montant 10 and reste 0, with the state
        /// unchanged.
        /// </summary>
        public decimal reste { get; set; }
        public int state { get; set; }
        public DateTime? date_create { get; set; }
        public string user_create { get; set; }

        public TIER TIER { get; set; }
        public ICollection<PAIEMENT> PAIEMENTs { get; set; }
    }
}
