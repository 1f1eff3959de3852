/*
 * Saves the setup wizard's choices. SetupModel carries the shop details, the activity to prefill,
 * the table count and the first administrator. ApplyConfiguration runs the steps in order:
 * administrator, base referentials and roles, shop details, optional nomenclature from
 * ActivityCatalog, then tables through TableService. It stops at the first failed result, and
 * steps already saved stay saved. SaveCommerceInfo can also be called on its own to update the
 * shop details.
 */
using System.Data.Entity;
using System.Linq;
using Telrilor.BusinessLogic.Abstractions;
using Telrilor.BusinessLogic.Results;
using Telrilor.Models;

namespace Telrilor.BusinessLogic.Services
{
    /// <summary>Informations du commerce (CommerceInfoControl) et choix de l'assistant de configuration.</summary>
    public class SetupModel
    {
        public string NomCommerce { get; set; }
        public string MatriculeFiscal { get; set; }
        public string DenominationSociale { get; set; }
        public string Adresse { get; set; }
        public string Telephone { get; set; }
        public string NumeroSerieCaisse { get; set; }
        /// <summary>
        /// Copied as is to GENERAL_PARAMS.logo by SaveCommerceInfo, so a null here clears a stored
        /// logo.
        /// </summary>
        public byte[] Logo { get; set; }

        /// <summary>Activité (ActivityCatalog) dont la nomenclature est créée quand Prefill est vrai.</summary>
        public string ActivityKey { get; set; }
        /// <summary>
        /// When ActivityCatalog.Find returns null for ActivityKey, no nomenclature is created even
        /// if this is true.
        /// </summary>
        public bool Prefill { get; set; }
        /// <summary>Tables du service à table (0 : vente au comptoir).</summary>
        public int NombreTables { get; set; }
        /// <summary>Premier administrateur ; aucun compte n'est créé quand AdminPin est null.</summary>
        public string AdminNom { get; set; }
        public string AdminIdentifiant { get; set; }
        public string AdminPin { get; set; }
    }

    /// <summary>Écritures de la configuration : ligne GENERAL_PARAMS, administrateur, nomenclature type, tables.</summary>
    public class SetupService
    {
        private readonly DbContext _db;
        private readonly ICurrentUser _user;

        public SetupService(DbContext db, ICurrentUser user)
        {
            _db = db;
            _user = user;
        }

        /// <summary>Première ligne GENERAL_PARAMS (celle que lisent le ticket et la caisse), créée si absente.</summary>
        public OperationResult SaveCommerceInfo(SetupModel m)
        {
            if (string.IsNullOrWhiteSpace(m.NomCommerce)) return OperationResult.Fail("Le nom du commerce est obligatoire.");
            // Only the first row is updated; when the table is empty a new row is added and then
            // filled.
            var p = _db.Set<GENERAL_PARAMS>().FirstOrDefault() ?? _db.Set<GENERAL_PARAMS>().Add(new GENERAL_PARAMS());
            p.business_name = m.NomCommerce;
            p.denomination_sociale = m.DenominationSociale;
            p.matricule_fiscal = m.MatriculeFiscal;
            // The address and the phone each fill two columns with the same value.
            p.adresse_complete = p.adress = m.Adresse;
            p.telephone = p.phone = m.Telephone;
            p.numero_serie_caisse = m.NumeroSerieCaisse;
            p.logo = m.Logo;
            _db.SaveChanges();
            return OperationResult.Ok("Informations enregistrées.");
        }

        /// <summary>
        /// Applique les choix de l'assistant : l'administrateur d'abord (ainsi UserSeed ne crée pas le
        /// compte "admin" par défaut), les référentiels et rôles, le commerce, la nomenclature, les tables.
        /// </summary>
        public OperationResult ApplyConfiguration(SetupModel m)
        {
            if (m.AdminPin != null)
            {
                var admin = new UserEditModel { NomComplet = m.AdminNom, UserName = m.AdminIdentifiant, Role = AppRole.Administrateur, Pin = m.AdminPin };
                var created = new UserService(_db, _user, false).CreateUser(admin, false);
                // A failed creation returns before any seeding, so nothing else is written.
                if (!created.Success) return created;
            }
            // Name recorded by the seeds; "system" when there is no current user or its name is
            // null.
            string who = _user?.Name ?? "system";
            CatalogSeed.EnsureMinimalReferentials(_db, who);
            UserSeed.EnsureUsersAndRoles(_db, who);
            var saved = SaveCommerceInfo(m);
            if (!saved.Success) return saved;
            var activity = m.Prefill ? ActivityCatalog.Find(m.ActivityKey) : null;
            if (activity != null)
            {
                var prefilled = Prefill(activity);
                if (!prefilled.Success) return prefilled;
            }
            if (m.NombreTables > 0)
            {
                var tables = new TableService(_db, _user);
                tables.EnsureCounterTable();
                // Counts the existing non-counter tables: asking for 10 with 4 present creates 6,
                // while with 12 present none are created and none are removed.
                int missing = m.NombreTables - tables.GetTables().Count(t => !t.IsCounter);
                if (missing > 0)
                {
                    var generated = tables.GenerateTables(missing);
                    if (!generated.Success) return generated;
                }
            }
            return OperationResult.Ok("Configuration appliquée.");
        }

        /// <summary>Familles, sous-familles et articles de caisse de l'activité ; ce qui existe déjà (même libellé) est gardé.</summary>
        private OperationResult Prefill(ActivityItem activity)
        {
            // Every created product takes the lowest unit and nature ids, and the par_defaut TVA,
            // or no TVA when no rate is flagged.
            int unite = _db.Set<UNITE>().Min(u => u.id);
            int nature = _db.Set<NATURE>().Min(n => n.id);
            int? tva = _db.Set<TVA>().Where(t => t.par_defaut == true).Select(t => (int?)t.id).FirstOrDefault();
            // Prices from the activity are stored as given and flagged with the current TTC/HT
            // mode.
            int ttc = new ParametreService(_db).IsPrixTtc() ? 1 : 0;
            var catalog = new CatalogService(_db, _user, false);
            foreach (var f in activity.Familles)
            {
                // A family is reused when an active one (status null or 0) has the same label;
                // otherwise it is added with status 0.
                var fam = _db.Set<FAMILLE>().FirstOrDefault(x => x.libelle == f.Libelle && (x.status == null || x.status == 0))
                          ?? _db.Set<FAMILLE>().Add(new FAMILLE { libelle = f.Libelle, status = 0 });
                // Saving here gives a new family its id before sub-families and products use
                // fam.id.
                _db.SaveChanges();
                foreach (var s in f.SousFamilles)
                {
                    var sf = _db.Set<SOUSoFAMILLE>().FirstOrDefault(x => x.libelle == s.Libelle && x.fk_famille == fam.id && (x.status == null || x.status == 0))
                             ?? _db.Set<SOUSoFAMILLE>().Add(new SOUSoFAMILLE { libelle = s.Libelle, fk_famille = fam.id, status = 0 });
                    // Same reason: sf.id must be set before products refer to it.
                    _db.SaveChanges();
                    foreach (var p in s.Produits)
                    {
                        // A product with the same label in the same family is left untouched,
                        // whatever its sub-family, so running the wizard again does not duplicate
                        // articles.
                        if (_db.Set<PRODUIT>().Any(x => x.libelle == p.Libelle && x.fk_famille == fam.id)) continue;
                        var created = catalog.CreateProduit(new PRODUIT
                        {
                            libelle = p.Libelle, fk_famille = fam.id, fk_sous_famille = sf.id, fk_unite = unite, fk_nature = nature,
                            fk_tva = tva, prix_vente = p.Prix, is_ttc = ttc, is_in_caisse = true
                        });
                        // Stops at the first failed creation; families and products already saved
                        // stay in the base.
                        if (!created.Success) return created;
                    }
                }
            }
            return OperationResult.Ok("Nomenclature créée.");
        }
    }
}
