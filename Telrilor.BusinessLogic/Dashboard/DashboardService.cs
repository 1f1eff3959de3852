/*
 * Builds read-only dashboard figures from sales (VENTE), sale lines (Article), payments (PAIEMENT)
 * and cash sessions (JOURNAL) through one shared DbContext. A DashboardFilter picks either one
 * session or an inclusive date range, and Ventes and Journaux turn it into queries that the public
 * methods reuse. Names of customers, products and tables are loaded in separate small queries into
 * dictionaries and joined in memory. Distributions are grouped in memory by Repartition, and
 * shares by Pourcent. The two severity thresholds are instance properties that Severite reads on
 * every call, so changing them affects later results from the same instance.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Telrilor.BusinessLogic.Services;
using Telrilor.Models;

namespace Telrilor.BusinessLogic.Dashboard
{
    /// <summary>
    /// Lecture seule pour le tableau de bord et l'historique des journaux. CA, tickets et répartitions
    /// portent sur les ventes validées (state 0), hors lignes et paiements annulés (state 2).
    /// </summary>
    public class DashboardService
    {
        /// <summary>
        /// The only data source; it is also passed to the ParametreService that GetSnapshot creates
        /// to read the price mode.
        /// </summary>
        private readonly DbContext _db;

        public DashboardService(DbContext db) { _db = db; }

        /// <summary>|écart| ≤ SeuilSurveiller : toléré ; ≤ SeuilAlerte : à surveiller ; au-delà : anomalie.</summary>
        public decimal SeuilSurveiller { get; set; } = 5m;
        /// <summary>
        /// Both thresholds are compared with the absolute gap and are inclusive: with the defaults,
        /// a gap of -5 is Tolere, -12 is Surveiller and 20.01 is Anomalie.
        /// </summary>
        public decimal SeuilAlerte { get; set; } = 20m;

        public List<SessionRow> GetRecentSessions(int count)
        {
            // Newest opening first, with id as a tie-break so sessions opened at the same instant
            // keep a fixed order. Take runs in the database before Sessions loads the totals.
            return Sessions(_db.Set<JOURNAL>().OrderByDescending(j => j.OUVERTURE).ThenByDescending(j => j.id).Take(count));
        }

        /// <summary>
        /// Same result as GetRecentSessions with max as the count.
        /// </summary>
        public List<SessionRow> GetJournalHistory(int max) { return GetRecentSessions(max); }

        public DashboardSnapshot GetSnapshot(DashboardFilter f, bool isTableMode)
        {
            // Every sale of the filter, whatever its state. The cancelled (2) and pending (3)
            // counts come from this list, while CA, tickets and distributions use only the
            // validated subset ok.
            var ventes = Ventes(f).Select(v => new { v.id, v.state, v.netApayer, v.tva, v.date_vente, v.FK_CLIENT, v.fk_table }).ToList();
            var ok = ventes.Where(v => v.state == 0).ToList();
            var clients = Clients(ok.Select(v => v.FK_CLIENT));
            // Lines and payments are joined back to Ventes(f) in SQL rather than filtered by an id
            // list. Only lines and payments not in state 2, on sales in state 0, are kept.
            var lignes = (from a in _db.Set<Article>()
                          join v in Ventes(f) on a.FK_VENTE equals v.id
                          where v.state == 0 && a.state != 2
                          select new { a.FK_VENTE, a.FK_PRODUIT, a.quantite, a.montant }).ToList();
            var produits = Produits(lignes.Select(l => l.FK_PRODUIT));
            var paiements = (from p in _db.Set<PAIEMENT>()
                             join v in Ventes(f) on p.FK_VENTE equals v.id
                             where v.state == 0 && p.state != 2
                             select new { p.mode, p.montant }).ToList();

            // In HT mode the CA of a sale is net minus VAT, and a null tva counts as 0. Example:
            // net 119 with tva 19 gives 100 in HT mode, and 119 in TTC mode.
            bool ttc = new ParametreService(_db).IsPrixTtc();
            // Prix HT : le net comprend la TVA ajoutée ; le CA et les paniers moyens sont hors taxe, comme leur libellé.
            Func<decimal, decimal?, decimal> caVente = (net, tva) => ttc ? net : net - (tva ?? 0m);
            decimal ca = ok.Sum(v => caVente(v.netApayer, v.tva));
            var kpis = new DashboardKpis
            {
                CaEncaisse = ca,
                CaBasis = ttc ? "TTC" : "HT",
                Tickets = ok.Count,
                PanierMoyen = ok.Count == 0 ? 0m : VenteCalcul.Arrondi(ca / ok.Count),
                AnnulationsCount = ventes.Count(v => v.state == 2),
                AnnulationsMontant = ventes.Where(v => v.state == 2).Sum(v => v.netApayer),
                EnAttenteCount = ventes.Count(v => v.state == 3),
                EnAttenteMontant = ventes.Where(v => v.state == 3).Sum(v => v.netApayer),
            };
            // Outside table mode an empty dictionary keeps the later lookups valid without a query
            // to RESTO_TABLE.
            var tables = isTableMode ? Tables() : new Dictionary<int, (string Libelle, bool Comptoir)>();
            if (isTableMode)
            {
                // Service à table : ventes validées d'une table (hors comptoir) ; tables ouvertes = commandes en attente.
                var servies = ok.Where(v => v.fk_table.HasValue && tables.TryGetValue(v.fk_table.Value, out var t) && !t.Comptoir).ToList();
                kpis.TablesServies = servies.Count;
                kpis.PanierMoyenTable = servies.Count == 0 ? 0m : VenteCalcul.Arrondi(servies.Sum(v => caVente(v.netApayer, v.tva)) / servies.Count);
                // This query is not restricted by the filter. It takes distinct table ids of all
                // pending sales, then drops ids unknown to RESTO_TABLE and counters.
                kpis.TablesOuvertes = _db.Set<VENTE>().Where(v => v.state == 3 && v.fk_table != null).Select(v => v.fk_table.Value).Distinct().ToList()
                    .Count(id => tables.TryGetValue(id, out var t) && !t.Comptoir);
            }
            // The denominator for each payment mode's share; a zero total gives shares of 0
            // through Pourcent.
            decimal totalPaye = paiements.Sum(p => p.montant);
            return new DashboardSnapshot
            {
                Kpis = kpis,
                ParProduit = Repartition(lignes, l => l.FK_PRODUIT, l => Libelle(produits, l.FK_PRODUIT).Produit, l => l.quantite, l => l.montant, l => l.FK_VENTE),
                ParFamille = Repartition(lignes, l => Libelle(produits, l.FK_PRODUIT).Famille, l => Libelle(produits, l.FK_PRODUIT).Famille, l => l.quantite, l => l.montant, l => l.FK_VENTE),
                ParEntite = isTableMode
                    ? Repartition(ok, v => v.fk_table ?? 0, v => v.fk_table.HasValue && tables.TryGetValue(v.fk_table.Value, out var t) ? t.Libelle : "-", v => 1m, v => v.netApayer, v => v.id)
                    : Repartition(ok, v => v.FK_CLIENT, v => Nom(clients, v.FK_CLIENT), v => 1m, v => v.netApayer, v => v.id),
                Paiements = paiements.GroupBy(p => p.mode ?? "?")
                    .Select(g => new PaymentModeRow { Mode = g.Key, Count = g.Count(), Montant = g.Sum(p => p.montant), Part = Pourcent(g.Sum(p => p.montant), totalPaye) })
                    .OrderByDescending(r => r.Montant).ToList(),
                Flux = ok.GroupBy(v => v.date_vente.Hour).OrderBy(g => g.Key)
                    .Select(g => new FluxSlotRow { Label = g.Key.ToString("00") + "h", Tickets = g.Count(), Montant = g.Sum(v => v.netApayer) }).ToList(),
                ParSession = Sessions(Journaux(f).OrderByDescending(j => j.OUVERTURE).ThenByDescending(j => j.id)),
                IsEmpty = ventes.Count == 0
            };
        }

        /// <summary>Sessions clôturées de la période dont le cash compté s'écarte du théorique (fond + ventes en espèces).</summary>
        public List<CashVarianceRow> GetCashVariances(DashboardFilter f)
        {
            // Only closed sessions (state 1) with a counted cash amount are examined, in closing
            // order.
            var journaux = Journaux(f).Where(j => j.state == 1 && j.cash_compte != null).OrderBy(j => j.FERMETURE).ToList();
            var cash = CashParJournal(journaux.Select(j => j.id).ToList());
            var rows = new List<CashVarianceRow>();
            foreach (var j in journaux)
            {
                // The float plus the cash-mode payments of validated sales, with each missing part
                // counted as 0. Example: float 100 plus 350 cash gives 450.
                decimal theorique = (j.fond_de_caisse ?? 0m) + (cash.TryGetValue(j.id, out var c) ? c : 0m);
                // A stored ecart_caisse wins; the gap is computed only when it is null. Example:
                // counted 440 against 450 gives -10.
                decimal ecart = j.ecart_caisse ?? j.cash_compte.Value - theorique;
                // Sessions whose gap is exactly zero produce no row.
                if (ecart == 0m) continue;
                rows.Add(new CashVarianceRow
                {
                    ZLabel = ZLabel(j), Fermeture = j.FERMETURE, Operateur = j.user_cloture ?? j.user_create,
                    Theorique = theorique, Compte = j.cash_compte.Value, Ecart = ecart, Severity = Severite(ecart),
                    Commentaire = j.commentaire_cloture
                });
            }
            return rows;
        }

        public PagedResult<VenteRow> GetSessionSales(int journalId, int page, int pageSize)
        {
            // The total counts sales of every state in the session, matching what VenteRows pages
            // through.
            int total = _db.Set<VENTE>().Count(v => v.fk_journal == journalId);
            return new PagedResult<VenteRow>
            {
                Items = VenteRows(journalId, page * pageSize, pageSize),
                Total = total,
                HasMore = (page + 1) * pageSize < total
            };
        }

        public List<VenteRow> GetAllSessionSales(int journalId) { return VenteRows(journalId, 0, int.MaxValue); }

        public List<VenteDetailRow> GetVenteDetails(int venteId)
        {
            // Cancelled lines are excluded. The lines keep their numero order, with id breaking
            // ties.
            var lignes = _db.Set<Article>().Where(a => a.FK_VENTE == venteId && a.state != 2).OrderBy(a => a.numero).ThenBy(a => a.id)
                .Select(a => new { a.FK_PRODUIT, a.quantite, a.prix, a.montant }).ToList();
            var produits = Produits(lignes.Select(l => l.FK_PRODUIT));
            return lignes.Select(l => new VenteDetailRow { Libelle = Libelle(produits, l.FK_PRODUIT).Produit, Quantite = l.quantite, Prix = l.prix, Montant = l.montant }).ToList();
        }

        private IQueryable<VENTE> Ventes(DashboardFilter f)
        {
            // A session id takes precedence, and the dates are then ignored.
            if (f.JournalId.HasValue)
            {
                int id = f.JournalId.Value;
                return _db.Set<VENTE>().Where(v => v.fk_journal == id);
            }
            DateTime from = f.From, to = f.To;
            // Both bounds are inclusive. The values are copied into locals so the expression
            // captures plain values rather than the filter object.
            return _db.Set<VENTE>().Where(v => v.date_vente >= from && v.date_vente <= to);
        }

        /// <summary>Journaux ouverts dans la période ou ayant des ventes dans la période.</summary>
        private IQueryable<JOURNAL> Journaux(DashboardFilter f)
        {
            if (f.JournalId.HasValue)
            {
                int id = f.JournalId.Value;
                return _db.Set<JOURNAL>().Where(j => j.id == id);
            }
            DateTime from = f.From, to = f.To;
            var ventes = Ventes(f);
            // ventes stays a query, so Any becomes a subquery. A session opened before From that
            // has sales inside the range is still included.
            return _db.Set<JOURNAL>().Where(j => (j.OUVERTURE >= from && j.OUVERTURE <= to) || ventes.Any(v => v.fk_journal == j.id));
        }

        private List<SessionRow> Sessions(IQueryable<JOURNAL> q)
        {
            // Sessions are read without tracking, and the totals of all of them come from one
            // further query.
            var journaux = q.AsNoTracking().ToList();
            var ids = journaux.Select(j => j.id).ToList();
            // Ca here is the netApayer sum of validated sales, so in HT mode it can differ from
            // CaEncaisse for the same sales.
            var ventes = _db.Set<VENTE>().Where(v => v.state == 0 && ids.Contains(v.fk_journal))
                .Select(v => new { v.fk_journal, v.netApayer }).ToList();
            return journaux.Select(j => new SessionRow
            {
                JournalId = j.id, ZNumber = j.Z_NUMBER, ZLabel = ZLabel(j),
                Ouverture = j.OUVERTURE, Fermeture = j.FERMETURE, Operateur = j.user_create,
                Ca = ventes.Where(v => v.fk_journal == j.id).Sum(v => v.netApayer),
                Tickets = ventes.Count(v => v.fk_journal == j.id),
                CashCompte = j.cash_compte, EcartCaisse = j.ecart_caisse,
                CaisseNonConforme = j.state == 1 && j.ecart_caisse.HasValue && Severite(j.ecart_caisse.Value) != CashSeverity.Tolere,
                EtatLabel = j.state == 1 ? "Clôturée" : "Ouverte"
            }).ToList();
        }

        private Dictionary<int, decimal> CashParJournal(List<int> journalIds)
        {
            // Sums cash-mode payments not in state 2, on validated sales, per session. Sessions
            // without such payments are absent from the dictionary, and the caller treats them as
            // 0.
            return (from p in _db.Set<PAIEMENT>()
                    join v in _db.Set<VENTE>() on p.FK_VENTE equals v.id
                    where journalIds.Contains(v.fk_journal) && v.state == 0 && p.state != 2 && p.mode == ModePaiement.Caisse
                    select new { v.fk_journal, p.montant }).ToList()
                .GroupBy(x => x.fk_journal).ToDictionary(g => g.Key, g => g.Sum(x => x.montant));
        }

        private List<VenteRow> VenteRows(int journalId, int skip, int take)
        {
            // Ordering by date, then id, before Skip and Take keeps the pages disjoint and stable.
            var page = _db.Set<VENTE>().Where(v => v.fk_journal == journalId).OrderBy(v => v.date_vente).ThenBy(v => v.id)
                .Select(v => new { v.id, v.code, v.date_vente, v.FK_CLIENT, v.total, v.remise, v.netApayer, v.state })
                .Skip(skip).Take(take).ToList();
            var clients = Clients(page.Select(v => v.FK_CLIENT));
            var ids = page.Select(v => v.id).ToList();
            // Only sale ids are loaded, and NbLignes counts them per sale in memory.
            var lignes = _db.Set<Article>().Where(a => ids.Contains(a.FK_VENTE) && a.state != 2).Select(a => a.FK_VENTE).ToList();
            // Ordered by payment id, so each sale's distinct modes are listed in the order they
            // were first used.
            var modes = _db.Set<PAIEMENT>().Where(p => ids.Contains(p.FK_VENTE) && p.state != 2)
                .OrderBy(p => p.id).Select(p => new { p.FK_VENTE, p.mode }).ToList();
            return page.Select(v => new VenteRow
            {
                Id = v.id, Code = v.code, DateVente = v.date_vente, ClientOuTable = Nom(clients, v.FK_CLIENT),
                NbLignes = lignes.Count(l => l == v.id),
                Total = v.total, Remise = v.remise ?? 0m, NetApayer = v.netApayer,
                EtatLabel = v.state == 0 ? "Validée" : v.state == 2 ? "Annulée" : v.state == 3 ? "En attente" : v.state.ToString(),
                Paiements = string.Join(", ", modes.Where(m => m.FK_VENTE == v.id).Select(m => m.mode).Distinct())
            }).ToList();
        }

        /// <summary>
        /// Raw SQL results are read as long, then narrowed to int and bool in Tables.
        /// </summary>
        private class TableRow { public long Id { get; set; } public string Libelle { get; set; } public long IsCounter { get; set; } }

        /// <summary>Tables du service à table (RESTO_TABLE, hors modèle EF).</summary>
        private Dictionary<int, (string Libelle, bool Comptoir)> Tables()
        {
            // ToDictionary throws if RESTO_TABLE returns the same id twice. A non-zero is_counter
            // marks a counter.
            return _db.Database.SqlQuery<TableRow>("SELECT id AS Id, libelle AS Libelle, is_counter AS IsCounter FROM RESTO_TABLE").ToList()
                .ToDictionary(t => (int)t.Id, t => (t.Libelle, t.IsCounter != 0));
        }

        // Libellés lus à part : EF changerait une jointure externe sur ces clés obligatoires en jointure interne.
        private Dictionary<int, string> Clients(IEnumerable<int> ids)
        {
            // Ids are deduplicated before the query. Missing or null names are replaced with "-"
            // by Nom.
            var l = ids.Distinct().ToList();
            return _db.Set<TIER>().Where(t => l.Contains(t.id)).Select(t => new { t.id, t.nom }).ToList().ToDictionary(t => t.id, t => t.nom);
        }

        private Dictionary<int, (string Produit, string Famille)> Produits(IEnumerable<int> ids)
        {
            var l = ids.Distinct().ToList();
            // The family label is read through the FAMILLE navigation, and a product without a
            // family gets a null Famille.
            return _db.Set<PRODUIT>().Where(p => l.Contains(p.id)).Select(p => new { p.id, p.libelle, Famille = p.FAMILLE.libelle }).ToList()
                .ToDictionary(p => p.id, p => (p.libelle, p.Famille));
        }

        private static string Nom(Dictionary<int, string> clients, int id) { return clients.TryGetValue(id, out var n) && n != null ? n : "-"; }

        private static (string Produit, string Famille) Libelle(Dictionary<int, (string Produit, string Famille)> produits, int id)
        {
            // An unknown id leaves the default tuple of nulls, so both fallbacks "?" and "Sans
            // famille" apply.
            produits.TryGetValue(id, out var p);
            return (p.Produit ?? "?", p.Famille ?? "Sans famille");
        }

        private static List<RepartitionRow> Repartition<T>(IEnumerable<T> rows, Func<T, object> cle, Func<T, string> libelle,
            Func<T, decimal> quantite, Func<T, decimal> montant, Func<T, int> vente)
        {
            // The label comes from the first row of each group. Shares are computed after sorting,
            // against the sum of all groups. Example: amounts 300 and 100 give 75 and 25.
            var list = rows.GroupBy(cle)
                .Select(g => new RepartitionRow { Label = libelle(g.First()), Quantite = g.Sum(quantite), Montant = g.Sum(montant), NbTickets = g.Select(vente).Distinct().Count() })
                .OrderByDescending(r => r.Montant).ToList();
            decimal total = list.Sum(r => r.Montant);
            foreach (var r in list) r.Part = Pourcent(r.Montant, total);
            return list;
        }

        private static decimal Pourcent(decimal part, decimal total)
        {
            // Rounded to two decimals with midpoints away from zero. Example: 1 of 3 gives 33.33,
            // and a zero total gives 0.
            return total == 0m ? 0m : Math.Round(part * 100m / total, 2, MidpointRounding.AwayFromZero);
        }

        private CashSeverity Severite(decimal ecart)
        {
            decimal a = Math.Abs(ecart);
            return a <= SeuilSurveiller ? CashSeverity.Tolere : a <= SeuilAlerte ? CashSeverity.Surveiller : CashSeverity.Anomalie;
        }

        /// <summary>"Z{caisse:D2}-{numéro:D6}", comme à l'ouverture de session et sur le ticket Z.</summary>
        private static string ZLabel(JOURNAL j)
        {
            // Example: caisse 3 and Z 42 give "Z03-000042". A null caisse prints 00.
            return j.Z_NUMBER.HasValue ? $"Z{j.FK_CAISSE ?? 0:D2}-{j.Z_NUMBER.Value:D6}" : "Z non attribué";
        }
    }
}
