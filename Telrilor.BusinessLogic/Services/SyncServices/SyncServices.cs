/*
 * Exchanges data with a central server in Connected mode. SyncServer holds the server URL and a
 * factory for local DbContexts, set through Use before any call, and Send performs one blocking
 * HTTP GET or JSON POST. Pull.PullCatalog downloads the catalogue as CatalogueSync and merges
 * families, sub-families, TVA rates and products into the local base. Push.PushJournal serialises
 * one cash session with its summary, sales, lines and payments and posts it. Both succeed without
 * doing anything when no URL or factory is set, and turn HTTP errors into failed results.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Telrilor.BusinessLogic.Results;
using Telrilor.Models;

namespace Telrilor.BusinessLogic.Services.SyncServices
{
    /// <summary>
    /// Serveur central du mode Connecté et base locale, fixés par le programme avant Pull/Push.
    /// Sans URL (Monoposte), Pull et Push ne font rien.
    /// </summary>
    public static class SyncServer
    {
        public static string Url { get; set; }
        /// <summary>
        /// Invoked once per Pull or Push; each of them disposes the context it gets.
        /// </summary>
        public static Func<DbContext> Db { get; set; }

        public static void Use(string url, Func<DbContext> db) { Url = url; Db = db; }

        internal static string Send(string route, string json, CancellationToken ct)
        {
            // Each call waits at most 15 seconds; the async calls are waited on synchronously, so
            // Send blocks the calling thread.
            using (var http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) })
            {
                // Trailing slashes are removed before joining: a base ending in "/api/" plus
                // "sync/catalog" gives "/api/sync/catalog".
                string url = Url.Trim().TrimEnd('/') + "/" + route;
                // A null json selects GET; otherwise the text is posted as UTF-8 application/json.
                var call = json == null ? http.GetAsync(url, ct) : http.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json"), ct);
                using (var resp = call.ConfigureAwait(false).GetAwaiter().GetResult())
                {
                    string body = resp.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    // Any non-success status throws HttpRequestException carrying the status code
                    // and response body, which Pull and Push catch.
                    if (!resp.IsSuccessStatusCode) throw new HttpRequestException("HTTP " + (int)resp.StatusCode + " " + body);
                    return body;
                }
            }
        }
    }

    /// <summary>Catalogue servi par GET sync/catalog : familles (avec sous-familles) et produits, liés par libellé.</summary>
    public class CatalogueSync
    {
        /// <summary>
        /// Initialised to empty lists so a JSON object without these fields still gives lists to
        /// iterate.
        /// </summary>
        public List<FamilleSync> familles { get; set; } = new List<FamilleSync>();
        public List<ProduitSync> produits { get; set; } = new List<ProduitSync>();
    }

    public class FamilleSync
    {
        public string libelle { get; set; }
        public List<string> sous_familles { get; set; } = new List<string>();
    }

    public class ProduitSync
    {
        public string libelle { get; set; }
        public string bar_code { get; set; }
        public decimal? prix_vente { get; set; }
        public decimal? tva { get; set; }
        public string famille { get; set; }
        public string sous_famille { get; set; }
    }

    public static class Pull
    {
        /// <summary>Reçoit le catalogue du serveur et le reporte dans les tables locales (produit retrouvé par code-barres, sinon par libellé).</summary>
        public static OperationResult PullCatalog(CancellationToken ct)
        {
            // Not configured (Monoposte): succeeds with a null message and touches nothing.
            if (string.IsNullOrWhiteSpace(SyncServer.Url) || SyncServer.Db == null) return OperationResult.Ok(null);
            CatalogueSync cat;
            try { cat = JsonConvert.DeserializeObject<CatalogueSync>(SyncServer.Send("sync/catalog", null, ct)); }
            catch (HttpRequestException ex) { return OperationResult.Fail("Synchronisation impossible : " + ex.Message); }
            // A response body of "null" deserialises to null.
            if (cat == null) return OperationResult.Fail("Catalogue vide.");

            using (var db = SyncServer.Db())
            {
                var now = DateTime.Now;
                foreach (var f in cat.familles.Where(x => !string.IsNullOrWhiteSpace(x.libelle)))
                {
                    // Families and sub-families are matched by label among rows whose status is
                    // not 2; a missing one is added with status 0.
                    var fam = db.Set<FAMILLE>().FirstOrDefault(x => x.libelle == f.libelle && (x.status == null || x.status != 2))
                              ?? db.Set<FAMILLE>().Add(new FAMILLE { libelle = f.libelle, status = 0 });
                    // Saved so a new family has its id before its sub-families use fam.id.
                    db.SaveChanges();
                    foreach (var sf in f.sous_familles.Where(s => !string.IsNullOrWhiteSpace(s)))
                        if (!db.Set<SOUSoFAMILLE>().Any(x => x.fk_famille == fam.id && x.libelle == sf && (x.status == null || x.status != 2)))
                            db.Set<SOUSoFAMILLE>().Add(new SOUSoFAMILLE { libelle = sf, fk_famille = fam.id, status = 0 });
                    db.SaveChanges();
                }
                // New products take the first nature and unit ids, or 0 when that table is empty.
                int nature = db.Set<NATURE>().Select(n => n.id).FirstOrDefault();
                int unite = db.Set<UNITE>().Select(u => u.id).FirstOrDefault();
                foreach (var p in cat.produits.Where(x => !string.IsNullOrWhiteSpace(x.libelle)))
                {
                    // Matched by barcode when the server sends one, else by label; a barcode
                    // unknown locally creates a new product even if one with the same label
                    // exists.
                    var prod = !string.IsNullOrWhiteSpace(p.bar_code)
                        ? db.Set<PRODUIT>().FirstOrDefault(x => x.bar_code == p.bar_code)
                        : db.Set<PRODUIT>().FirstOrDefault(x => x.libelle == p.libelle);
                    if (prod == null)
                        prod = db.Set<PRODUIT>().Add(new PRODUIT { type_produit = 2, STATUS = 0, is_in_caisse = true, is_ttc = 1, fk_nature = nature, fk_unite = unite, user_create = "sync", date_create = now });
                    var fam = db.Set<FAMILLE>().FirstOrDefault(x => x.libelle == p.famille && (x.status == null || x.status != 2));
                    var sf = fam == null ? null : db.Set<SOUSoFAMILLE>().FirstOrDefault(x => x.fk_famille == fam.id && x.libelle == p.sous_famille && (x.status == null || x.status != 2));
                    TVA tva = null;
                    if (p.tva.HasValue)
                    {
                        // An unknown rate is created with a label built from its value, for
                        // example 19 gives "19%" and 5.5 gives "5.5%", and saved at once so its id
                        // can be set on the product.
                        tva = db.Set<TVA>().FirstOrDefault(t => t.valeur == p.tva)
                              ?? db.Set<TVA>().Add(new TVA { libelle = p.tva.Value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "%", valeur = p.tva, par_defaut = false });
                        db.SaveChanges();
                    }
                    // Label, barcode, price and links are overwritten from the server; a family,
                    // sub-family or rate not found locally sets that link to null.
                    prod.libelle = p.libelle;
                    prod.bar_code = p.bar_code;
                    prod.prix_vente = p.prix_vente;
                    prod.fk_famille = fam?.id;
                    prod.fk_sous_famille = sf?.id;
                    prod.fk_tva = tva?.id;
                }
                db.SaveChanges();
            }
            // The count is that of the received list, including entries skipped for a blank label.
            return OperationResult.Ok("Catalogue synchronisé : " + cat.produits.Count + " produit(s).");
        }
    }

    public static class Push
    {
        /// <summary>Envoie au serveur (POST sync/journal) la session, son récapitulatif et ses ventes avec lignes et paiements.</summary>
        public static OperationResult PushJournal(int journalId, CancellationToken ct)
        {
            if (string.IsNullOrWhiteSpace(SyncServer.Url) || SyncServer.Db == null) return OperationResult.Ok(null);
            string json;
            using (var db = SyncServer.Db())
            {
                // Read without tracking, since these rows are only serialised.
                var j = db.Set<JOURNAL>().AsNoTracking().FirstOrDefault(x => x.id == journalId);
                if (j == null) return OperationResult.Fail("Journal introuvable.");
                var ventes = db.Set<VENTE>().AsNoTracking().Include(v => v.Articles).Include(v => v.PAIEMENTs).Where(v => v.fk_journal == journalId).ToList();
                // Built inside the using block so the context is disposed before the network call;
                // the JSON has journal, recap and ventes keys, each sale carrying its articles and
                // paiements.
                json = JsonConvert.SerializeObject(new
                {
                    journal = new { j.id, j.FK_CAISSE, j.state, j.OUVERTURE, j.FERMETURE, j.Z_NUMBER, j.fond_de_caisse, j.cash_compte, j.ecart_caisse, j.commentaire_cloture, j.user_create, j.user_cloture },
                    recap = new JournalService(db).GetRecap(journalId),
                    ventes = ventes.Select(v => new
                    {
                        v.id, v.code, v.FK_CLIENT, v.state, v.date_vente, v.total, v.remise, v.tva, v.netApayer, v.currentComment, v.user_create,
                        articles = v.Articles.Select(a => new { a.id, a.numero, a.FK_PRODUIT, a.prix, a.quantite, a.remise, a.tva, a.montant, a.state }),
                        paiements = v.PAIEMENTs.Select(p => new { p.id, p.mode, p.montant, p.avance, p.reste, p.FK_CREANCE, p.state, p.banque, p.titulaire, p.numCheque, p.numCarte, p.num_transaction, p.compagnie, p.numCoupon })
                    })
                });
            }
            try { SyncServer.Send("sync/journal", json, ct); }
            catch (HttpRequestException ex) { return OperationResult.Fail("Envoi du journal impossible : " + ex.Message); }
            return OperationResult.Ok("Journal " + journalId + " envoyé.");
        }
    }
}
