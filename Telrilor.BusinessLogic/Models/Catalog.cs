/*
 * Entity Framework classes for the product catalogue: products with their family, sub-family,
 * nature, unit, VAT rate, brand, images, stock movements and till shortcuts. Each constructor sets
 * its collection navigations to empty HashSets, so related rows can be added to a new entity
 * without a null check. Scalar fk_ properties carry the keys, and the navigation properties of the
 * same name hold the loaded rows. Members flagged as not mapped are ignored by
 * CaisseSqliteDbContext and keep no value in the local database. DashboardService reads
 * PRODUIT.libelle and, through the FAMILLE navigation, the family label.
 */
using System;
using System.Collections.Generic;

namespace Telrilor.Models
{
    /// <summary>
    /// A product. STATUS 0 = active; type_produit 2 = item sold at the till. is_ttc is stored as
    /// 0/1 and follows the global price mode.
    /// </summary>
    public class PRODUIT
    {
        public PRODUIT()
        {
            Articles = new HashSet<Article>();
            SHORTCUTs = new HashSet<SHORTCUT>();
            STOCKs = new HashSet<STOCK>();
            IMAGES = new HashSet<IMAGE>();
        }

        public int id { get; set; }
        public string libelle { get; set; }
        public string bar_code { get; set; }
        public int type_produit { get; set; }
        /// <summary>
        /// Optional; the dashboard labels a product without a family "Sans famille".
        /// </summary>
        public int? fk_famille { get; set; }
        public int? fk_sous_famille { get; set; }
        public int fk_nature { get; set; }
        public int fk_unite { get; set; }
        /// <summary>
        /// Optional here, whereas every STOCK row requires a VAT rate.
        /// </summary>
        public int? fk_tva { get; set; }
        public int? fk_marque { get; set; }
        /// <summary>
        /// All three prices are nullable, so a product can exist without a sale price.
        /// </summary>
        public decimal? prix_vente { get; set; }
        public decimal? prix_achat { get; set; }
        public decimal? prix_min { get; set; }
        /// <summary>
        /// An int, while STOCK.quantite is a decimal; by the summary of STOCK, the stock held comes
        /// from those rows.
        /// </summary>
        public int quantite { get; set; }
        public int is_ttc { get; set; }
        public bool is_in_caisse { get; set; }
        /// <summary>
        /// Nullable, unlike is_in_caisse, so readers must decide how to treat null.
        /// </summary>
        public bool? is_raccourci { get; set; }
        public int? ordering { get; set; }
        public int STATUS { get; set; }
        public int? FK_IMAGE { get; set; }
        public string user_create { get; set; }
        public DateTime date_create { get; set; }

        // Not mapped (ignored in CaisseSqliteDbContext).
        public byte[] DefaultImage { get; set; }
        public string TypeProduitString { get; set; }
        public ICollection<IMAGE> IMAGES { get; set; }

        /// <summary>
        /// Optional navigations match the nullable keys above; NATURE and UNITE match the required
        /// fk_nature and fk_unite.
        /// </summary>
        public FAMILLE FAMILLE { get; set; }
        public SOUSoFAMILLE SOUSoFAMILLE { get; set; }
        public NATURE NATURE { get; set; }
        public UNITE UNITE { get; set; }
        public TVA TVA { get; set; }
        public MARQUE MARQUE { get; set; }
        public ICollection<Article> Articles { get; set; }
        public ICollection<SHORTCUT> SHORTCUTs { get; set; }
        public ICollection<STOCK> STOCKs { get; set; }
    }

    /// <summary>
    /// A product family. status null or 0 = active, 2 = deleted.
    /// </summary>
    public class FAMILLE
    {
        public FAMILLE()
        {
            PRODUITs = new HashSet<PRODUIT>();
            SOUSoFAMILLEs = new HashSet<SOUSoFAMILLE>();
            IMAGES = new HashSet<IMAGE>();
        }

        public int id { get; set; }
        public string libelle { get; set; }
        public int? status { get; set; }

        // Not mapped (ignored in CaisseSqliteDbContext).
        public bool DisplayOnCaisse { get; set; }
        public byte[] DefaultImage { get; set; }
        public ICollection<IMAGE> IMAGES { get; set; }

        public ICollection<PRODUIT> PRODUITs { get; set; }
        public ICollection<SOUSoFAMILLE> SOUSoFAMILLEs { get; set; }
    }

    /// <summary>
    /// A sub-family. status null or 0 = active, 2 = deleted.
    /// </summary>
    public class SOUSoFAMILLE
    {
        public SOUSoFAMILLE()
        {
            PRODUITs = new HashSet<PRODUIT>();
            IMAGES = new HashSet<IMAGE>();
        }

        public int id { get; set; }
        public string libelle { get; set; }
        public int? status { get; set; }
        /// <summary>
        /// Nullable, so a sub-family can exist without a parent family; FAMILLE is its navigation.
        /// </summary>
        public int? fk_famille { get; set; }

        // Not mapped (ignored in CaisseSqliteDbContext).
        public bool DisplayOnCaisse { get; set; }
        public ICollection<IMAGE> IMAGES { get; set; }

        public FAMILLE FAMILLE { get; set; }
        public ICollection<PRODUIT> PRODUITs { get; set; }
    }

    public class UNITE
    {
        public UNITE()
        {
            PRODUITs = new HashSet<PRODUIT>();
        }

        public int id { get; set; }
        public string libelle { get; set; }
        public bool divisible { get; set; }

        public ICollection<PRODUIT> PRODUITs { get; set; }
    }

    public class NATURE
    {
        public NATURE()
        {
            PRODUITs = new HashSet<PRODUIT>();
        }

        public int id { get; set; }
        public string libelle { get; set; }

        public ICollection<PRODUIT> PRODUITs { get; set; }
    }

    public class MARQUE
    {
        public MARQUE()
        {
            PRODUITs = new HashSet<PRODUIT>();
            STOCKs = new HashSet<STOCK>();
        }

        public int id { get; set; }
        public string libelle { get; set; }

        public ICollection<PRODUIT> PRODUITs { get; set; }
        public ICollection<STOCK> STOCKs { get; set; }
    }

    /// <summary>
    /// A VAT rate; valeur is a percentage (e.g. 19), par_defaut marks the rate preselected for new
    /// products.
    /// </summary>
    public class TVA
    {
        public TVA()
        {
            PRODUITs = new HashSet<PRODUIT>();
            STOCKs = new HashSet<STOCK>();
        }

        public int id { get; set; }
        public string libelle { get; set; }
        /// <summary>
        /// Nullable, so a rate row can have no value.
        /// </summary>
        public decimal? valeur { get; set; }
        public bool? par_defaut { get; set; }

        public ICollection<PRODUIT> PRODUITs { get; set; }
        public ICollection<STOCK> STOCKs { get; set; }
    }

    /// <summary>
    /// Table IMAGES; image1 is mapped to the column "image".
    /// </summary>
    public class IMAGE
    {
        public IMAGE()
        {
            PRODUITs = new HashSet<PRODUIT>();
            FAMILLEs = new HashSet<FAMILLE>();
            SOUSoFAMILLEs = new HashSet<SOUSoFAMILLE>();
        }

        public int id { get; set; }
        /// <summary>
        /// The raw image bytes.
        /// </summary>
        public byte[] image1 { get; set; }

        // Not mapped (ignored in CaisseSqliteDbContext).
        public ICollection<PRODUIT> PRODUITs { get; set; }
        public ICollection<FAMILLE> FAMILLEs { get; set; }
        public ICollection<SOUSoFAMILLE> SOUSoFAMILLEs { get; set; }
    }

    /// <summary>
    /// A stock movement: the stock of a product in a shop is SUM(quantite) of its rows with state 0
    /// that are not inventory rows. reference names the origin of the movement (e.g. a sale code).
    /// </summary>
    public class STOCK
    {
        public int id { get; set; }
        /// <summary>
        /// Product, shop, VAT rate and supplier are all required keys on a movement; the supplier
        /// is reached through the TIER navigation.
        /// </summary>
        public int fk_produit { get; set; }
        public int fk_magasin { get; set; }
        public int fk_tva { get; set; }
        public int fk_fournisseur { get; set; }
        public int? fk_marque { get; set; }
        public bool? inventaire { get; set; }
        /// <summary>
        /// By the summary above, only rows with state 0 count toward the stock.
        /// </summary>
        public int state { get; set; }
        public decimal quantite { get; set; }
        public string reference { get; set; }
        public DateTime? date_create { get; set; }
        public string user_create { get; set; }

        public MARQUE MARQUE { get; set; }
        public PRODUIT PRODUIT { get; set; }
        public MAGASIN MAGASIN { get; set; }
        public TVA TVA { get; set; }
        public TIER TIER { get; set; }
    }

    public class SHORTCUT
    {
        public int id { get; set; }
        /// <summary>
        /// Links one product to one till; a product can have several shortcut rows, one per till.
        /// </summary>
        public int fk_caisse { get; set; }
        public int fk_produit { get; set; }

        public CAISSE CAISSE { get; set; }
        public PRODUIT PRODUIT { get; set; }
    }
}
