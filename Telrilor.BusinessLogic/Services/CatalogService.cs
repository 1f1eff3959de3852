/*
 * Applies catalogue edits from the management screens and reports expected refusals as failed
 * OperationResults. Families and sub-families are soft-deleted with status 2. Units, natures,
 * brands and VAT rates are removed through DeleteRef, and only when no product still points at
 * them. Product creation and update both pass through Check, which trims the label and barcode in
 * place before validating, so the saved values are the cleaned ones. Each successful write is
 * saved by the method itself.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using Telrilor.BusinessLogic.Abstractions;
using Telrilor.BusinessLogic.Results;
using Telrilor.Models;

namespace Telrilor.BusinessLogic.Services
{
    /// <summary>
    /// Écritures du catalogue : produits et référentiels. FAMILLE / SOUSoFAMILLE : status 2 = supprimée.
    /// isConnected ne change rien ici : en mode connecté les fenêtres n'écrivent pas (lecture seule).
    /// </summary>
    public class CatalogService
    {
        /// <summary>
        /// Rows with this status are treated as not found by every save and delete method for
        /// families and sub-families.
        /// </summary>
        private const int StatusSupprime = 2;
        private const int TypeMarchandise = 2;
        private const string LibelleVide = "Le libellé est obligatoire.";
        private const string Introuvable = "Élément introuvable.";
        private const string Enregistre = "Enregistrement effectué.";
        private const string Supprime = "Suppression effectuée.";
        private static readonly Random Rng = new Random();

        private readonly DbContext _db;
        private readonly ICurrentUser _user;

        public CatalogService(DbContext db, ICurrentUser user, bool isConnected)
        {
            _db = db;
            _user = user;
        }

        public OperationResult SetActive(int produitId, bool active)
        {
            var p = _db.Set<PRODUIT>().Find(produitId);
            if (p == null) return OperationResult.Fail("Produit introuvable.");
            // STATUS 0 marks an active product and 1 an inactive one; the row itself is kept.
            p.STATUS = active ? 0 : 1;
            _db.SaveChanges();
            return OperationResult.Ok(active ? "Produit activé." : "Produit désactivé.");
        }

        /// <summary>FAMILLE n'a pas de colonne de type : typeProduit (toujours 2) ne devient pas le status.</summary>
        public OperationResult SaveFamille(int? id, string libelle, int typeProduit)
        {
            libelle = Clean(libelle);
            if (libelle == null) return OperationResult.Fail(LibelleVide);
            // id > 0 is false for null, so a null or non-positive id adds a new FAMILLE with
            // status 0. DbSet.Add returns the entity it was given, and the rest of the method
            // fills it.
            var f = id > 0 ? _db.Set<FAMILLE>().Find(id.Value) : _db.Set<FAMILLE>().Add(new FAMILLE { status = 0 });
            // For an existing id, a missing row and a soft-deleted row get the same refusal, so a
            // deleted family cannot be renamed back into use.
            if (f == null || f.status == StatusSupprime) return OperationResult.Fail(Introuvable);
            f.libelle = libelle;
            _db.SaveChanges();
            return OperationResult.Ok(Enregistre);
        }

        /// <summary>Marque la famille et ses sous-familles supprimées ; leurs produits restent.</summary>
        public OperationResult DeleteFamille(int id)
        {
            var f = _db.Set<FAMILLE>().Find(id);
            if (f == null || f.status == StatusSupprime) return OperationResult.Fail(Introuvable);
            f.status = StatusSupprime;
            // ToList loads the children before their status changes; the family and its
            // sub-families are marked together in one SaveChanges.
            foreach (var sf in _db.Set<SOUSoFAMILLE>().Where(s => s.fk_famille == id).ToList()) sf.status = StatusSupprime;
            _db.SaveChanges();
            return OperationResult.Ok(Supprime);
        }

        public OperationResult SaveSousFamille(int? id, string libelle, int familleId)
        {
            libelle = Clean(libelle);
            if (libelle == null) return OperationResult.Fail(LibelleVide);
            var parent = _db.Set<FAMILLE>().Find(familleId);
            // The parent is checked first, so a save that points at a deleted family fails before
            // any new row is added.
            if (parent == null || parent.status == StatusSupprime) return OperationResult.Fail("Famille parente introuvable.");
            var sf = id > 0 ? _db.Set<SOUSoFAMILLE>().Find(id.Value) : _db.Set<SOUSoFAMILLE>().Add(new SOUSoFAMILLE { status = 0 });
            if (sf == null || sf.status == StatusSupprime) return OperationResult.Fail(Introuvable);
            sf.libelle = libelle;
            // Setting fk_famille on an existing sub-family also moves it under the given family.
            sf.fk_famille = familleId;
            _db.SaveChanges();
            return OperationResult.Ok(Enregistre);
        }

        public OperationResult DeleteSousFamille(int id)
        {
            var sf = _db.Set<SOUSoFAMILLE>().Find(id);
            if (sf == null || sf.status == StatusSupprime) return OperationResult.Fail(Introuvable);
            sf.status = StatusSupprime;
            _db.SaveChanges();
            return OperationResult.Ok(Supprime);
        }

        /// <summary>
        /// Each reference type passes its own copy action. The Trim on the raw label runs only
        /// after SaveRef has rejected a null or blank label.
        /// </summary>
        public OperationResult SaveUnite(UNITE u) { return SaveRef<UNITE>(u.id, u.libelle, r => { r.libelle = u.libelle.Trim(); r.divisible = u.divisible; }); }
        /// <summary>
        /// The lambda names the PRODUIT column that would still reference the row, for example
        /// fk_unite for units.
        /// </summary>
        public OperationResult DeleteUnite(int id) { return DeleteRef<UNITE>(id, p => p.fk_unite == id); }
        public OperationResult SaveNature(NATURE n) { return SaveRef<NATURE>(n.id, n.libelle, r => r.libelle = n.libelle.Trim()); }
        public OperationResult DeleteNature(int id) { return DeleteRef<NATURE>(id, p => p.fk_nature == id); }
        public OperationResult SaveMarque(MARQUE m) { return SaveRef<MARQUE>(m.id, m.libelle, r => r.libelle = m.libelle.Trim()); }
        public OperationResult DeleteMarque(int id) { return DeleteRef<MARQUE>(id, p => p.fk_marque == id); }
        public OperationResult DeleteTva(int id) { return DeleteRef<TVA>(id, p => p.fk_tva == id); }

        /// <summary>Un seul taux par défaut : en marquer un retire la marque des autres.</summary>
        public OperationResult SaveTva(TVA t)
        {
            // Other defaults are unmarked first and written by the same SaveChanges inside
            // SaveRef; x.id != t.id keeps the edited rate itself out of the loop.
            if (t.par_defaut == true)
                foreach (var other in _db.Set<TVA>().Where(x => x.par_defaut == true && x.id != t.id).ToList()) other.par_defaut = false;
            return SaveRef<TVA>(t.id, t.libelle, r => { r.libelle = t.libelle.Trim(); r.valeur = t.valeur; r.par_defaut = t.par_defaut; });
        }

        /// <summary>EAN-13 interne : "2", le type, 10 chiffres au hasard, la clé ; absent de PRODUIT.bar_code.</summary>
        public string GenerateBarCode(int typeProduit)
        {
            while (true)
            {
                // The body is "2", the last digit of typeProduit (Abs turns -13 into 3), then two
                // zero-padded five-digit random numbers: twelve digits in all.
                string body = "2" + Math.Abs(typeProduit % 10) + Rng.Next(0, 100000).ToString("D5") + Rng.Next(0, 100000).ToString("D5");
                int sum = 0;
                // EAN-13 check digit: digits at even indexes weigh 1 and odd ones 3. For body
                // 221234567890 the sum is 93, so the digit is (10 - 3) % 10 = 7 and the code is
                // 2212345678907.
                for (int i = 0; i < 12; i++) sum += (body[i] - '0') * (i % 2 == 0 ? 1 : 3);
                string code = body + (10 - sum % 10) % 10;
                // The loop repeats with new random digits until it finds a code not present in
                // PRODUIT.bar_code.
                if (!_db.Set<PRODUIT>().Any(p => p.bar_code == code)) return code;
            }
        }

        /// <summary>Crée un article vendu en caisse (type 2, actif), au nom de l'utilisateur courant.</summary>
        public OperationResult<int> CreateProduit(PRODUIT p)
        {
            string refus = Check(p);
            if (refus != null) return OperationResult<int>.Fail(refus);
            // Forcing id to 0 makes Entity Framework insert a new row; the generated key is read
            // back into p.id by SaveChanges and returned.
            p.id = 0;
            p.type_produit = TypeMarchandise;
            p.STATUS = 0;
            p.user_create = _user?.Name;
            p.date_create = DateTime.Now;
            _db.Set<PRODUIT>().Add(p);
            _db.SaveChanges();
            return OperationResult<int>.Ok(p.id, "Produit créé.");
        }

        /// <summary>Recopie les seuls champs du formulaire : type, statut, raccourci, ordre et création restent.</summary>
        public OperationResult UpdateProduit(PRODUIT p)
        {
            var row = _db.Set<PRODUIT>().Find(p.id);
            if (row == null) return OperationResult.Fail("Produit introuvable.");
            // The row must exist before validation runs. Check then cleans the incoming object, so
            // the trimmed label and barcode are what gets copied below.
            string refus = Check(p);
            if (refus != null) return OperationResult.Fail(refus);
            row.libelle = p.libelle;
            row.bar_code = p.bar_code;
            row.fk_famille = p.fk_famille;
            row.fk_sous_famille = p.fk_sous_famille;
            row.fk_nature = p.fk_nature;
            row.fk_marque = p.fk_marque;
            row.fk_unite = p.fk_unite;
            row.fk_tva = p.fk_tva;
            row.prix_vente = p.prix_vente;
            row.prix_achat = p.prix_achat;
            row.prix_min = p.prix_min;
            row.is_ttc = p.is_ttc;
            row.is_in_caisse = p.is_in_caisse;
            row.quantite = p.quantite;
            row.FK_IMAGE = p.FK_IMAGE;
            _db.SaveChanges();
            return OperationResult.Ok("Produit enregistré.");
        }

        /// <summary>Enregistre l'image (PNG 120×105) dans IMAGES et la lie au produit ; vignette, nom et type ne sont pas conservés.</summary>
        public OperationResult SetProduitImage(int produitId, byte[] full, byte[] small, string fileName, string mime)
        {
            var p = _db.Set<PRODUIT>().Find(produitId);
            if (p == null) return OperationResult.Fail("Produit introuvable.");
            if (full == null || full.Length == 0) return OperationResult.Fail("Image vide.");
            // The first SaveChanges inserts the image so that its generated id exists before
            // FK_IMAGE is set; the second saves that link.
            var img = _db.Set<IMAGE>().Add(new IMAGE { image1 = full });
            _db.SaveChanges();
            p.FK_IMAGE = img.id;
            _db.SaveChanges();
            return OperationResult.Ok("Image enregistrée.");
        }

        private string Check(PRODUIT p)
        {
            p.libelle = Clean(p.libelle);
            p.bar_code = Clean(p.bar_code);
            if (p.libelle == null) return LibelleVide;
            // Checks run in this order and the first failure is the message shown. A null price is
            // refused, and so is any price of zero or below.
            if (p.prix_vente == null || p.prix_vente <= 0) return "Le prix de vente doit être supérieur à zéro.";
            // Find returns null for an id with no matching row, so a product must reference an
            // existing unit and an existing VAT rate.
            if (_db.Set<UNITE>().Find(p.fk_unite) == null) return "Choisissez une unité.";
            if (p.fk_tva == null || _db.Set<TVA>().Find(p.fk_tva.Value) == null) return "Choisissez un taux de TVA.";
            return null;
        }

        private OperationResult SaveRef<T>(int id, string libelle, Action<T> copy) where T : class, new()
        {
            if (Clean(libelle) == null) return OperationResult.Fail(LibelleVide);
            // Same pattern as SaveFamille: a non-positive id adds a new T, while a positive id
            // must be found by Find.
            var row = id > 0 ? _db.Set<T>().Find(id) : _db.Set<T>().Add(new T());
            if (row == null) return OperationResult.Fail(Introuvable);
            copy(row);
            _db.SaveChanges();
            return OperationResult.Ok(Enregistre);
        }

        private OperationResult DeleteRef<T>(int id, Expression<Func<PRODUIT, bool>> usedBy) where T : class
        {
            var row = _db.Set<T>().Find(id);
            if (row == null) return OperationResult.Fail(Introuvable);
            // Any runs the lambda as a database query; the row is removed only when no product
            // references it, and otherwise nothing changes.
            if (_db.Set<PRODUIT>().Any(usedBy)) return OperationResult.Fail("Suppression impossible : encore utilisé par au moins un produit.");
            _db.Set<T>().Remove(row);
            _db.SaveChanges();
            return OperationResult.Ok(Supprime);
        }

        /// <summary>
        /// Turns blank text into null and trims the rest; "  Pain " becomes "Pain" and "   "
        /// becomes null.
        /// </summary>
        private static string Clean(string s) { return string.IsNullOrWhiteSpace(s) ? null : s.Trim(); }
    }
}
