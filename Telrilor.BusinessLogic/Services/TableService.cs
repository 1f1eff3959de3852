using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Telrilor.BusinessLogic.Abstractions;
using Telrilor.BusinessLogic.Results;
using Telrilor.Models;

namespace Telrilor.BusinessLogic.Services
{
    /// <summary>Une table du plan de salle et sa commande ouverte (vente en attente de la table).</summary>
    public class TableInfo
    {
        public int Id { get; set; }
        public string Libelle { get; set; }
        public int Col { get; set; } = -1;
        public int Row { get; set; } = -1;
        public bool IsCounter { get; set; }
        /// <summary>Vente en attente (state 3) de la table ; null si la table est libre.</summary>
        public int? VenteId { get; set; }
        public decimal Amount { get; set; }
        public int ArticleCount { get; set; }
        public bool IsOccupied { get { return VenteId != null; } }
    }

    /// <summary>
    /// Tables du service à table (RESTO_TABLE, hors du modèle EF : SQL paramétré). La commande d'une
    /// table est une vente en attente (VENTE.state 3) portant son fk_table, jusqu'à son paiement.
    /// </summary>
    public class TableService
    {
        public const int MaxTables = 200;
        public const string CounterLabel = "Comptoir";

        private readonly DbContext _db;

        public TableService(DbContext db, ICurrentUser user) { _db = db; }

        private class TableRow
        {
            public long Id { get; set; }
            public string Libelle { get; set; }
            public long Col { get; set; }
            public long Row { get; set; }
            public long IsCounter { get; set; }
        }

        /// <summary>Crée la table comptoir (vente directe) si elle n'existe pas.</summary>
        public void EnsureCounterTable()
        {
            _db.Database.ExecuteSqlCommand(
                "INSERT INTO RESTO_TABLE (libelle, is_counter) SELECT {0}, 1 WHERE NOT EXISTS (SELECT 1 FROM RESTO_TABLE WHERE is_counter = 1)",
                CounterLabel);
        }

        /// <summary>Les tables, comptoir d'abord, avec leur commande ouverte.</summary>
        public List<TableInfo> GetTables()
        {
            var rows = _db.Database.SqlQuery<TableRow>(
                "SELECT id AS Id, libelle AS Libelle, col AS Col, row AS Row, is_counter AS IsCounter FROM RESTO_TABLE ORDER BY is_counter DESC, id").ToList();
            var orders = _db.Set<VENTE>().AsNoTracking()
                .Where(v => v.state == 3 && v.fk_table != null)
                .OrderByDescending(v => v.id)
                .Select(v => new { v.id, v.fk_table, v.netApayer, n = v.Articles.Count(a => a.state != 2) })
                .ToList();
            return rows.Select(r =>
            {
                var o = orders.FirstOrDefault(v => v.fk_table == (int)r.Id);
                return new TableInfo
                {
                    Id = (int)r.Id, Libelle = r.Libelle, Col = (int)r.Col, Row = (int)r.Row, IsCounter = r.IsCounter != 0,
                    VenteId = o?.id, Amount = o?.netApayer ?? 0m, ArticleCount = o?.n ?? 0
                };
            }).ToList();
        }

        /// <summary>Crée <paramref name="count"/> tables « Table n » numérotées à la suite des existantes.</summary>
        public OperationResult<int> GenerateTables(int count)
        {
            if (count < 1) return OperationResult<int>.Fail("Nombre de tables invalide.");
            var labels = new HashSet<string>(GetTables().Where(t => !t.IsCounter).Select(t => t.Libelle));
            if (labels.Count + count > MaxTables) return OperationResult<int>.Fail("Nombre maximal de tables atteint.");
            int n = labels.Count;
            for (int i = 0; i < count; i++)
            {
                do n++; while (labels.Contains("Table " + n));
                _db.Database.ExecuteSqlCommand("INSERT INTO RESTO_TABLE (libelle) VALUES ({0})", "Table " + n);
            }
            return OperationResult<int>.Ok(count, count + " table(s) créée(s).");
        }

        /// <summary>Renomme la table <paramref name="id"/>, ou en crée une nouvelle si id = 0.</summary>
        public OperationResult SaveTable(int id, string libelle)
        {
            if (string.IsNullOrWhiteSpace(libelle)) return OperationResult.Fail("Libellé obligatoire.");
            if (id == 0)
            {
                if (GetTables().Count(t => !t.IsCounter) >= MaxTables) return OperationResult.Fail("Nombre maximal de tables atteint.");
                _db.Database.ExecuteSqlCommand("INSERT INTO RESTO_TABLE (libelle) VALUES ({0})", libelle.Trim());
            }
            else _db.Database.ExecuteSqlCommand("UPDATE RESTO_TABLE SET libelle = {0} WHERE id = {1}", libelle.Trim(), id);
            return OperationResult.Ok("ok");
        }

        /// <summary>Supprime une table libre ; la table comptoir reste.</summary>
        public OperationResult DeleteTable(int id)
        {
            var t = GetTables().FirstOrDefault(x => x.Id == id);
            if (t == null) return OperationResult.Fail("Table introuvable.");
            if (t.IsCounter) return OperationResult.Fail("La table comptoir ne peut pas être supprimée.");
            if (t.IsOccupied) return OperationResult.Fail("La table a une commande en cours.");
            _db.Database.ExecuteSqlCommand("DELETE FROM RESTO_TABLE WHERE id = {0}", id);
            return OperationResult.Ok("ok");
        }

        /// <summary>Enregistre la place (Col, Row) de chaque table.</summary>
        public void SaveLayout(IEnumerable<TableInfo> tables)
        {
            using (var tx = _db.Database.BeginTransaction())
            {
                foreach (var t in tables)
                    _db.Database.ExecuteSqlCommand("UPDATE RESTO_TABLE SET col = {0}, row = {1} WHERE id = {2}", t.Col, t.Row, t.Id);
                tx.Commit();
            }
        }
    }
}
