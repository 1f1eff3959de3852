/*
 * Maps five existing tables of the sale flow to plain classes for CaissePocDbContext, which
 * removes table pluralization, so each [Table] name is used as written. No class has navigation
 * properties: links such as VENTE.fk_journal or Article.FK_VENTE are bare ints that the caller
 * fills with ids read back after saving the parent.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Telrilor.Caisse.Desktop.Infrastructure.SqlitePoc
{
    // Entités POCO minimalistes pour valider le flux vente sur SQLite.
    // [Table] sur chaque entité force le mapping vers les noms de tables du schéma.
    // [Column] inutile — les noms CLR sont identiques au schéma.

    [Table("PRODUIT")]
    public class PocProduit
    {
        /// <summary>
        /// SqlitePocTest reads this back after SaveChanges and uses it as a foreign key, so the
        /// database must supply it on insert.
        /// </summary>
        public int id { get; set; }
        public string libelle { get; set; }
        public string bar_code { get; set; }
        public int type_produit { get; set; }
        public int fk_unite { get; set; }
        public int fk_nature { get; set; }
        public int quantite { get; set; }
        /// <summary>
        /// These flags are ints, not bools; SqlitePocTest writes 0 or 1.
        /// </summary>
        public int is_ttc { get; set; }
        /// <summary>
        /// Nullable members map to columns that may hold NULL; a non-nullable member such as
        /// date_create fails to materialize if its column holds NULL.
        /// </summary>
        public decimal? prix_vente { get; set; }
        public int is_in_caisse { get; set; }
        public int is_raccourci { get; set; }
        public int? ordering { get; set; }
        public int STATUS { get; set; }
        public string user_create { get; set; }
        public DateTime date_create { get; set; }
    }

    [Table("JOURNAL")]
    public class PocJournal
    {
        public int id { get; set; }
        /// <summary>
        /// Nullable, and no caisse entity is mapped in this model to check it against.
        /// </summary>
        public int? FK_CAISSE { get; set; }
        public int state { get; set; }
        public DateTime OUVERTURE { get; set; }
        public DateTime? FERMETURE { get; set; }
        public decimal? fond_de_caisse { get; set; }
        public string user_create { get; set; }
        public DateTime? date_create { get; set; }
        public string opUid { get; set; }
    }

    [Table("VENTE")]
    public class PocVente
    {
        public int id { get; set; }
        /// <summary>
        /// Holds a PocJournal id; nothing in this model enforces the link.
        /// </summary>
        public int fk_journal { get; set; }
        public int FK_CLIENT { get; set; }
        public string code { get; set; }
        public decimal total { get; set; }
        public decimal? remise { get; set; }
        public decimal? tva { get; set; }
        public decimal netApayer { get; set; }
        public string currentComment { get; set; }
        public int state { get; set; }
        public string user_create { get; set; }
        public DateTime date_create { get; set; }
        public DateTime date_vente { get; set; }
        public string opUid { get; set; }
    }

    [Table("Article")]
    public class PocArticle
    {
        public int id { get; set; }
        /// <summary>
        /// Holds a PocVente id, just as FK_PRODUIT holds a PocProduit id.
        /// </summary>
        public int FK_VENTE { get; set; }
        public int FK_PRODUIT { get; set; }
        public int? numero { get; set; }
        public decimal prix { get; set; }
        public decimal quantite { get; set; }
        public decimal? remise { get; set; }
        public decimal? tva { get; set; }
        public decimal montant { get; set; }
        /// <summary>
        /// String column; SqlitePocTest writes an empty string.
        /// </summary>
        public string affected_stocks { get; set; }
        public int state { get; set; }
        public string user_create { get; set; }
        public DateTime date_create { get; set; }
        public string opUid { get; set; }
    }

    [Table("PAIEMENT")]
    public class PocPaiement
    {
        public int id { get; set; }
        public int FK_VENTE { get; set; }
        /// <summary>
        /// Stored as text, for example "Caisse" in SqlitePocTest.
        /// </summary>
        public string mode { get; set; }
        public decimal montant { get; set; }
        public decimal avance { get; set; }
        /// <summary>
        /// In SqlitePocTest this is montant minus avance and can be negative.
        /// </summary>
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
    }
}
