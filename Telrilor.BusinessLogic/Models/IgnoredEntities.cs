#pragma warning disable CS8981 // lower-case names (cite, country, ville, sysdiagram) are the table names

namespace Telrilor.Models
{
    // Tables of the central database that the till does not use. CaisseSqliteDbContext names them
    // only in Ignore<T>(), so they exist as empty classes and have no table in the local file.

    public class AspNetUserLogin { }
    /// <summary>
    /// These classes have no members, so they carry no data. Adding a property does not create a
    /// column, since the context ignores the whole type.
    /// </summary>
    public class AspNetUserClaim { }
    public class ACHAT { }
    public class Adresse { }
    public class BANQUE { }
    public class BC { }
    public class BL { }
    public class BOM { }
    public class cite { }
    public class COMPTEoBANQUE { }
    public class country { }
    public class DETAILoACHAT { }
    public class DETAILoBC { }
    public class DETAILoBL { }
    public class DETAILoBLoSTOCK { }
    public class DETAILoBOM { }
    public class DETAILoFACTURE { }
    public class DETAILoINVENTAIRE { }
    public class DETAILoMOUVEMENT { }
    public class DETAILoOP { }
    public class DETAILoREQUISITION { }
    public class DETAILoRETOUR { }
    public class DETAILoRETOURoFOURNISSEUR { }
    public class DETAILoRQoSTOCK { }
    public class DETAILoTRANSFERT { }
    public class DETAILoVENTE { }
    public class DOMAINE { }
    public class EXERCICE { }
    public class FACTURE { }
    public class INVENTAIRE { }
    public class LIEUoSTOCKAGE { }
    public class LIGNEoPRODUCTION { }
    public class LogTable { }
    public class MODULE { }
    public class MOUVEMENT { }
    public class OP { }
    public class PREVENT_CANCEL_BL { }
    public class PREVENT_CANCEL_REQUISITION { }
    public class PRIX { }
    public class PRIXoTIER { }
    public class PRODUCTION { }
    public class PRODUIToMAGASIN { }
    public class REQUISITION { }
    public class RETOUR { }
    public class RETOURoFOURNISSEUR { }
    public class ROLE_RULES { }
    public class sysdiagram { }
    public class TARIFoCLIENT { }
    public class TRANSFERT { }
    public class TRASH { }
    public class USERoDOMAINE { }
    public class USERoMAGASIN { }
    public class USERoPOINToVENTE { }
    public class USERoMODULE { }
    public class ville { }
    public class OLD_MP { }
    public class PRODUIT_BAK { }
    /// <summary>
    /// Only an ignored central table; it is unrelated to DashboardService and the
    /// Telrilor.BusinessLogic.Dashboard types, which read the till's own sales and sessions.
    /// </summary>
    public class DASHBOARD { }
    public class VIEWoCREANCE { }
    public class VIEWoPRODUIToCLIENT { }
    public class VIEWoPRODUIToFOURNISSEUR { }
    public class VIEWoRETOURoCLIENT { }
    public class VIEWoRETOURoFOURNISSEUR { }
    public class C__MigrationHistory { }
}
