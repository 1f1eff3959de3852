using System;
using System.Collections.Generic;

namespace Telrilor.Models
{
    /// <summary>
    /// Kind of a TIER row, stored as an integer in TIER.type_tier.
    /// </summary>
    public enum TiersType
    {
        Client,
        Fournisseur
    }

    /// <summary>
    /// A customer or a supplier. STATUS 0 = active. Row id 19 is "Passager", the anonymous
    /// customer of till sales.
    /// </summary>
    public class TIER
    {
        public TIER()
        {
            VENTEs = new HashSet<VENTE>();
            STOCKs = new HashSet<STOCK>();
            CREANCEs = new HashSet<CREANCE>();
        }

        public int id { get; set; }
        public string nom { get; set; }
        public string tel { get; set; }
        public string matricule_fiscale { get; set; }
        public string email { get; set; }
        public string adresse { get; set; }
        public TiersType? type_tier { get; set; }
        public int STATUS { get; set; }
        public bool is_moral { get; set; }
        public string user_create { get; set; }
        public DateTime? date_create { get; set; }

        // Not mapped (ignored in CaisseSqliteDbContext).
        public bool DoubleRole { get; set; }

        public ICollection<VENTE> VENTEs { get; set; }
        public ICollection<STOCK> STOCKs { get; set; }
        public ICollection<CREANCE> CREANCEs { get; set; }
    }

    public class MAGASIN
    {
        public MAGASIN()
        {
            STOCKs = new HashSet<STOCK>();
        }

        public int id { get; set; }

        public ICollection<STOCK> STOCKs { get; set; }
    }

    public class POINToVENTE
    {
        public POINToVENTE()
        {
            CAISSEs = new HashSet<CAISSE>();
        }

        public int id { get; set; }
        public int? fk_magasin { get; set; }

        public ICollection<CAISSE> CAISSEs { get; set; }
    }

    public class CAISSE
    {
        public CAISSE()
        {
            JOURNALs = new HashSet<JOURNAL>();
            SHORTCUTs = new HashSet<SHORTCUT>();
            STAToJOURoMODEs = new HashSet<STAToJOURoMODE>();
            STAToJOURoPRODUITs = new HashSet<STAToJOURoPRODUIT>();
            Familles = new HashSet<FAMILLE>();
        }

        public int id { get; set; }
        public int FK_POINT_VENTE { get; set; }

        // Not mapped (ignored in CaisseSqliteDbContext).
        public ICollection<FAMILLE> Familles { get; set; }

        public POINToVENTE POINToVENTE { get; set; }
        public ICollection<JOURNAL> JOURNALs { get; set; }
        public ICollection<SHORTCUT> SHORTCUTs { get; set; }
        public ICollection<STAToJOURoMODE> STAToJOURoMODEs { get; set; }
        public ICollection<STAToJOURoPRODUIT> STAToJOURoPRODUITs { get; set; }
    }

    /// <summary>
    /// Commerce information, one row (business name, legal header of the tickets, logo).
    /// </summary>
    public class GENERAL_PARAMS
    {
        public int id { get; set; }
        public string business_name { get; set; }
        public byte[] logo { get; set; }
        public string denomination_sociale { get; set; }
        public string matricule_fiscal { get; set; }
        public string adresse_complete { get; set; }
        public string adress { get; set; }
        public string telephone { get; set; }
        public string phone { get; set; }
        public string numero_serie_caisse { get; set; }
    }

    /// <summary>
    /// Table PARAMETRES: one key/value setting per row (cle is unique).
    /// </summary>
    public class PARAMETRE
    {
        public int id { get; set; }
        public string cle { get; set; }
        public string valeur { get; set; }
    }

    public class COUNTER
    {
        public int id { get; set; }
    }
}
