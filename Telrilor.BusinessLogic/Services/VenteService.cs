/*
 * Records a till basket as a VENTE with its lines and payments, and cancels or shrinks a validated
 * sale. Enregistrer checks the basket and the session, computes line amounts and totals with
 * VenteCalcul, then, inside one database transaction, removes a resumed parked sale through
 * Delete, builds the sale, moves stock through StockService and opens debts through
 * CreanceService. AnnulerVente works from a VenteView built by LoadVenteView. It returns stock,
 * cancels payments, and either cancels the whole sale or recomputes its totals. Sale states used
 * here are 0 validated, 2 cancelled and 3 parked, and lines and payments use 2 for cancelled.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Telrilor.BusinessLogic.Abstractions;
using Telrilor.BusinessLogic.Results;
using Telrilor.Models;

namespace Telrilor.BusinessLogic.Services
{
    /// <summary>Ventes : enregistrement du panier, annulation totale ou partielle, suppression d'une vente en attente.</summary>
    public class VenteService
    {
        private readonly DbContext _db;
        private readonly ICurrentUser _user;
        private readonly StockService _stock;
        private readonly CreanceService _creances;
        private readonly CodeService _codes;

        public VenteService(DbContext db, ICurrentUser user, StockService stock, CreanceService creances, CodeService codes)
        {
            _db = db; _user = user; _stock = stock; _creances = creances; _codes = codes;
        }

        /// <summary>
        /// A null or blank mode matches nothing; the mode is trimmed and case is ignored, so "
        /// credit " counts as Credit.
        /// </summary>
        private static bool Is(string mode, string expected)
        {
            return string.Equals((mode ?? "").Trim(), expected, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Enregistre le panier : vente validée (state 0, paiements couvrant le net, stock sorti, crédit en créance)
        /// ou mise en attente (state 3, sans paiement ni stock). Une vente en attente reprise est d'abord supprimée.
        /// </summary>
        public OperationResult<VENTE> Enregistrer(VenteSaisie saisie)
        {
            if (saisie == null || saisie.Lignes == null || saisie.Lignes.Count == 0) return OperationResult<VENTE>.Fail("Le panier est vide.");
            if (saisie.Lignes.Any(l => l.Quantite <= 0 || l.Prix < 0)) return OperationResult<VENTE>.Fail("Quantité ou prix invalide.");
            var journal = _db.Set<JOURNAL>().Find(saisie.JournalId);
            // Only an open session (JOURNAL state 0) takes sales, and the sale later takes its
            // till from this journal.
            if (journal == null || journal.state != 0) return OperationResult<VENTE>.Fail("Aucune session ouverte pour cette vente.");

            // Line amounts are computed once and reused both for the totals and for each
            // Article.montant, so stored lines and header agree.
            var montants = saisie.Lignes.Select(l => VenteCalcul.MontantLigne(l.Prix, l.Quantite, l.RemisePct)).ToList();
            var totaux = VenteCalcul.Totaux(montants.Select((m, i) => (m, saisie.Lignes[i].TvaPct)), saisie.RemiseGlobale, saisie.PrixTtc);
            var paiements = saisie.EnAttente ? new List<PAIEMENT>() : (saisie.Paiements ?? new List<PAIEMENT>());
            if (!saisie.EnAttente)
            {
                // Paying more than the net is accepted and only a shortfall is refused. Example: a
                // net of 12.500 fails with payments of 10 and 2, and passes with 10 and 5.
                if (paiements.Sum(p => p.montant) < totaux.Net) return OperationResult<VENTE>.Fail("Les paiements ne couvrent pas le net à payer.");
                if (saisie.ClientId == CatalogSeed.PassagerId && paiements.Any(p => Is(p.mode, ModePaiement.Credit)))
                    return OperationResult<VENTE>.Fail("Un paiement à crédit demande un client (autre que Passager).");
            }

            // Leaving this block without Commit disposes the transaction, which rolls back what
            // was written through it, including the deletion of a resumed parked sale.
            using (var tx = _db.Database.BeginTransaction())
            {
                if (saisie.VenteEnAttenteId.HasValue)
                {
                    // Delete refuses a sale not in state 3, and that refusal aborts the whole
                    // save.
                    var del = Delete(saisie.VenteEnAttenteId.Value);
                    if (!del.Success) return OperationResult<VENTE>.Fail(del.Message);
                }

                var now = DateTime.Now;
                // The code is drawn from the journal's till, or from 0 when the journal has none.
                var vente = new VENTE
                {
                    fk_journal = journal.id,
                    FK_CLIENT = saisie.ClientId,
                    code = _codes.NextVenteCode(journal.FK_CAISSE ?? 0),
                    total = totaux.Brut,
                    remise = totaux.Remise,
                    tva = totaux.Tva,
                    netApayer = totaux.Net,
                    currentComment = saisie.Commentaire,
                    state = saisie.EnAttente ? 3 : 0,
                    fk_table = saisie.TableId,
                    user_create = _user.Name,
                    date_create = now,
                    date_vente = now
                };
                // Lines are numbered from 1 in basket order, the order LoadVenteView later reads
                // them back in.
                for (int i = 0; i < saisie.Lignes.Count; i++)
                {
                    var l = saisie.Lignes[i];
                    vente.Articles.Add(new Article
                    {
                        FK_PRODUIT = l.ProduitId, numero = i + 1, prix = l.Prix, quantite = l.Quantite,
                        remise = l.RemisePct, tva = l.TvaPct, montant = montants[i],
                        state = 0, user_create = _user.Name, date_create = now
                    });
                    if (!saisie.EnAttente)
                    {
                        // Stock leaves with a negative quantity, tagged with the client and the
                        // sale code. A refused movement aborts the save.
                        var mvt = _stock.Mouvement(l.ProduitId, -l.Quantite, saisie.ClientId, vente.code);
                        if (!mvt.Success) return OperationResult<VENTE>.Fail(mvt.Message);
                    }
                }
                foreach (var p in paiements)
                {
                    p.state = 0; p.date = now; p.date_create = now; p.user_create = _user.Name;
                    // Only a credit payment with a positive reste opens a debt, for that owed
                    // part, against the sale's client.
                    if (Is(p.mode, ModePaiement.Credit) && p.reste > 0) p.CREANCE = _creances.Creer(saisie.ClientId, p.reste);
                    vente.PAIEMENTs.Add(p);
                }
                _db.Set<VENTE>().Add(vente);
                // The sale's id is only known after this first save, so debts get their FK_VENTE
                // in a second save before the commit.
                _db.SaveChanges();
                foreach (var p in paiements.Where(p => p.CREANCE != null)) p.CREANCE.FK_VENTE = vente.id;
                _db.SaveChanges();
                tx.Commit();
                return OperationResult<VENTE>.Ok(vente, saisie.EnAttente ? "Vente mise en attente." : "Vente enregistrée.");
            }
        }

        /// <summary>
        /// Cancelled lines and payments (state 2) are left out, and a missing TIER or PRODUIT gives
        /// a null name or label. Each line starts with its current quantity and chk false, so
        /// nothing changes until the user edits it.
        /// </summary>
        public VenteView LoadVenteView(VENTE vente)
        {
            return new VenteView
            {
                id = vente.id,
                code = vente.code,
                nom = vente.TIER != null ? vente.TIER.nom : null,
                Date = vente.date_vente,
                netApayer = vente.netApayer,
                Articles = vente.Articles.Where(a => a.state != 2).OrderBy(a => a.numero).Select(a => new VenteViewArticle
                {
                    id = a.id, libelle = a.PRODUIT != null ? a.PRODUIT.libelle : null, quantite = a.quantite, prix = a.prix, montant = a.montant
                }).ToList(),
                Payements = vente.PAIEMENTs.Where(p => p.state != 2).Select(p => new VenteViewPaiement { id = p.id, mode = p.mode, avance = p.avance }).ToList()
            };
        }

        /// <summary>
        /// Annule la vente si toutes ses lignes sont cochées (state 2, stock rendu, créances annulées) ; sinon
        /// retire les lignes cochées, réduit celles dont view.quantite est plus petite, annule les paiements cochés,
        /// recalcule les totaux et enregistre l'ajustement en espèces (positif : encaissé, négatif : rendu).
        /// </summary>
        public OperationResult AnnulerVente(VenteView view, decimal ajustement)
        {
            if (view == null) return OperationResult.Fail("Aucune vente.");
            var v = _db.Set<VENTE>().Include(x => x.Articles).Include(x => x.PAIEMENTs).FirstOrDefault(x => x.id == view.id);
            if (v == null) return OperationResult.Fail("Vente introuvable.");
            if (v.state != 0) return OperationResult.Fail("Seule une vente validée peut être annulée ou modifiée.");
            var actifs = v.Articles.Where(a => a.state != 2).ToList();
            // The cancellation is total when every active line is checked. With no active lines,
            // All is true, so the call also counts as total.
            bool totale = actifs.All(a => view.Articles.Any(x => x.id == a.id && x.chk));
            // Whether prices included tax is not stored, so it is inferred from the totals: Totaux
            // sets Net to Brut − Remise for TTC and adds Tva for HT. Example: total 10, remise 1
            // and net 9 give TTC, while net 10.8 gives HT.
            bool ttc = v.netApayer == VenteCalcul.Arrondi(v.total - (v.remise ?? 0m));
            var now = DateTime.Now;

            using (var tx = _db.Database.BeginTransaction())
            {
                foreach (var a in actifs)
                {
                    var x = view.Articles.FirstOrDefault(l => l.id == a.id);
                    // The quantity handed back is the whole line when the line is checked or the
                    // cancellation is total. Otherwise it is the drop to a smaller positive
                    // view.quantite. Example: with 5 sold, a view.quantite of 3 gives 2, and 0, or
                    // 5 or more, gives 0.
                    decimal rendu = totale || (x != null && x.chk) ? a.quantite : (x != null && x.quantite > 0 && x.quantite < a.quantite ? a.quantite - x.quantite : 0m);
                    if (rendu == 0m) continue;
                    // Returned goods go back into stock with a positive quantity. A failed
                    // movement is returned as the result, and the transaction rolls back.
                    var mvt = _stock.Mouvement(a.FK_PRODUIT, rendu, v.FK_CLIENT, v.code);
                    if (!mvt.Success) return mvt;
                    if (rendu == a.quantite) { a.state = 2; continue; }
                    // The line amount shrinks in proportion and keeps its discount. Example:
                    // 12.500 for 5 units with 2 returned gives 12.5 × 3 / 5 = 7.500.
                    a.montant = VenteCalcul.Arrondi(a.montant * (a.quantite - rendu) / a.quantite);
                    a.quantite -= rendu;
                }
                foreach (var p in v.PAIEMENTs.Where(p => p.state != 2).ToList())
                {
                    // A partial cancellation cancels only the checked payments, while a total one
                    // cancels all of them.
                    if (!totale && !view.Payements.Any(x => x.id == p.id && x.chk)) continue;
                    p.state = 2;
                    // The linked debt is reduced by the part of this payment still owed.
                    if (p.FK_CREANCE.HasValue) _creances.Reduire(p.FK_CREANCE.Value, p.reste);
                }
                if (totale) v.state = 2;
                else
                {
                    // Totals are recomputed over the remaining lines with the stored global
                    // discount, which Totaux caps at the new gross. An ajustement of zero adds no
                    // payment.
                    var t = VenteCalcul.Totaux(v.Articles.Where(a => a.state != 2).Select(a => (a.montant, a.tva ?? 0m)), v.remise ?? 0m, ttc);
                    v.total = t.Brut; v.remise = t.Remise; v.tva = t.Tva; v.netApayer = t.Net;
                    if (ajustement != 0m)
                        v.PAIEMENTs.Add(new PAIEMENT { mode = ModePaiement.Caisse, montant = ajustement, avance = ajustement, state = 0, date = now, date_create = now, user_create = _user.Name });
                }
                _db.SaveChanges();
                tx.Commit();
            }
            return OperationResult.Ok(totale ? "Vente annulée." : "Vente modifiée.");
        }

        /// <summary>Supprime une vente en attente (state 3) avec ses lignes et paiements.</summary>
        public OperationResult Delete(int venteId)
        {
            // Enregistrer calls this inside its transaction when a parked sale is resumed. Lines
            // and payments are removed before the sale itself.
            var v = _db.Set<VENTE>().Include(x => x.Articles).Include(x => x.PAIEMENTs).FirstOrDefault(x => x.id == venteId);
            if (v == null) return OperationResult.Fail("Vente introuvable.");
            // No stock is restored here, since a parked sale never moved any.
            if (v.state != 3) return OperationResult.Fail("Seule une vente en attente peut être supprimée.");
            _db.Set<Article>().RemoveRange(v.Articles.ToList());
            _db.Set<PAIEMENT>().RemoveRange(v.PAIEMENTs.ToList());
            _db.Set<VENTE>().Remove(v);
            _db.SaveChanges();
            return OperationResult.Ok("Vente en attente supprimée.");
        }
    }
}
