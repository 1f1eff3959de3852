/*
 * Manages till sessions. OpenSession creates a JOURNAL in state 0 for a till with none open.
 * GetRecap reads a session's sales and payments without tracking and flattens the totals into
 * string keys for the closing screen and the Z ticket. Cloture writes the closing values and the
 * next Z number. Cloture needs an open session with no parked sale, while GetRecap works before
 * and after closing; values not yet set are either left out as keys or held as null.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using Telrilor.BusinessLogic.Results;
using Telrilor.Models;

namespace Telrilor.BusinessLogic.Services
{
    /// <summary>Sessions de caisse (JOURNAL : state 0 ouverte, 1 clôturée), leur récapitulatif et leur clôture (ticket Z).</summary>
    public class JournalService
    {
        private readonly DbContext _db;

        public JournalService(DbContext db) { _db = db; }

        /// <summary>Ouvre une session sur la caisse ; refusé si une session y est déjà ouverte.</summary>
        public OperationResult<JOURNAL> OpenSession(int caisseId, decimal fondDeCaisse, string userName)
        {
            if (fondDeCaisse < 0m) return OperationResult<JOURNAL>.Fail("Fond de caisse invalide.");
            // This lookup for a state 0 journal on the same FK_CAISSE is what allows only one open
            // session per till.
            var ouverte = _db.Set<JOURNAL>().FirstOrDefault(j => j.FK_CAISSE == caisseId && j.state == 0);
            if (ouverte != null) return OperationResult<JOURNAL>.Fail("Une session est déjà ouverte sur cette caisse (journal " + ouverte.id + ").");
            var now = DateTime.Now;
            var journal = new JOURNAL { FK_CAISSE = caisseId, state = 0, OUVERTURE = now, fond_de_caisse = fondDeCaisse, user_create = userName, date_create = now };
            _db.Set<JOURNAL>().Add(journal);
            _db.SaveChanges();
            return OperationResult<JOURNAL>.Ok(journal, "Session ouverte.");
        }

        /// <summary>
        /// Récapitulatif de la session, lu par l'écran de clôture et le ticket Z : montants en texte invariant
        /// ("0.000"), nombres entiers, dates "dd-MM-yyyy HH:mm:ss". Ventes validées (state 0), paiements non annulés.
        /// </summary>
        public Dictionary<string, string> GetRecap(int journalId)
        {
            var j = _db.Set<JOURNAL>().AsNoTracking().FirstOrDefault(x => x.id == journalId);
            if (j == null) throw new InvalidOperationException("Journal introuvable : " + journalId);
            // Only validated and cancelled sales are loaded, so parked sales (state 3) affect no
            // total.
            var ventes = _db.Set<VENTE>().AsNoTracking().Where(v => v.fk_journal == journalId && (v.state == 0 || v.state == 2))
                .Select(v => new { v.state, v.netApayer }).ToList();
            // Payments are filtered through their sale: one counts only when its sale is validated
            // and the payment itself is not cancelled.
            var paiements = _db.Set<PAIEMENT>().AsNoTracking().Where(p => p.VENTE.fk_journal == journalId && p.VENTE.state == 0 && p.state != 2)
                .Select(p => new { p.mode, p.montant }).ToList();
            var inv = CultureInfo.InvariantCulture;
            // Three decimals in the invariant culture; for example, 12.5m gives "12.500" whatever
            // the machine's locale.
            Func<decimal, string> dec = d => d.ToString("0.000", inv);
            var r = new Dictionary<string, string>();
            // Payment modes are trimmed and compared without regard to case against the
            // ModePaiement value. The count and the sum go under key + "Count" and key + "Amount",
            // so a mode with no payment gives "0" and "0.000".
            Action<string, string> mode = (key, m) =>
            {
                var l = paiements.Where(p => string.Equals((p.mode ?? "").Trim(), m, StringComparison.OrdinalIgnoreCase)).ToList();
                r[key + "Count"] = l.Count.ToString(inv);
                r[key + "Amount"] = dec(l.Sum(p => p.montant));
            };
            if (j.Z_NUMBER.HasValue) r["ZNumber"] = j.Z_NUMBER.Value.ToString(inv);
            if (j.FK_CAISSE.HasValue) r["FkCaisse"] = j.FK_CAISSE.Value.ToString(inv);
            r["FondDeCaisse"] = dec(j.fond_de_caisse ?? 0m);
            r["SaleCount"] = ventes.Count(v => v.state == 0).ToString(inv);
            r["SaleAmount"] = dec(ventes.Where(v => v.state == 0).Sum(v => v.netApayer));
            r["CanceledSaleCount"] = ventes.Count(v => v.state == 2).ToString(inv);
            r["CanceledSaleAmount"] = dec(ventes.Where(v => v.state == 2).Sum(v => v.netApayer));
            mode("Cash", ModePaiement.Caisse);
            mode("Check", ModePaiement.Cheque);
            mode("Card", ModePaiement.Carte);
            mode("Coupon", ModePaiement.Coupon);
            mode("Credit", ModePaiement.Credit);
            r["Ouverture"] = j.OUVERTURE.ToString("dd-MM-yyyy HH:mm:ss", inv);
            if (j.FERMETURE.HasValue) r["Fermeture"] = j.FERMETURE.Value.ToString("dd-MM-yyyy HH:mm:ss", inv);
            r["UserOuverture"] = j.user_create;
            r["UserCloture"] = j.user_cloture;
            r["ClotureCommentaire"] = j.commentaire_cloture;
            return r;
        }

        /// <summary>Clôture la session : state 1, date de fermeture, Z suivant de la caisse, espèces comptées, écart, commentaire.</summary>
        public OperationResult Cloture(int journalId, string userName, string commentaire, decimal cashCompte, decimal ecart)
        {
            var j = _db.Set<JOURNAL>().Find(journalId);
            if (j == null) return OperationResult.Fail("Journal introuvable.");
            if (j.state != 0) return OperationResult.Fail("Cette session est déjà clôturée.");
            // Parked sales must be resumed or removed first, and this check runs before any field
            // of the journal changes.
            if (_db.Set<VENTE>().Any(v => v.fk_journal == journalId && v.state == 3))
                return OperationResult.Fail("Des ventes sont en attente : reprenez-les ou supprimez-les avant la clôture.");
            // Takes the highest Z already used on this till and adds one; ?? 0 covers a till whose
            // journals have no Z yet, so its first closing gets Z 1.
            j.Z_NUMBER = (_db.Set<JOURNAL>().Where(x => x.FK_CAISSE == j.FK_CAISSE).Max(x => x.Z_NUMBER) ?? 0) + 1;
            j.state = 1;
            j.FERMETURE = DateTime.Now;
            j.cash_compte = cashCompte;
            j.ecart_caisse = ecart;
            j.commentaire_cloture = commentaire;
            j.user_cloture = userName;
            // All closing fields are written by a single SaveChanges, which Entity Framework runs
            // in one transaction.
            _db.SaveChanges();
            return OperationResult.Ok("Session clôturée (Z " + j.Z_NUMBER + ").");
        }
    }
}
