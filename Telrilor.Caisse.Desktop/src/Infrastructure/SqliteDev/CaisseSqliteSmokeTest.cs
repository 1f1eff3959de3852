/*
 * Opens a SQLite connection from SqliteBootstrap, wraps it in CaisseSqliteDbContext and runs
 * read-only queries: four table counts, a filtered product query and the three highest sale ids.
 * The results are folded into one TestResult message. On any exception the message instead chains
 * the outer message and up to four inner ones, so the caller never receives an exception.
 */
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.Linq;

namespace Telrilor.Caisse.Desktop.Infrastructure.SqliteDev
{
    /// <summary>
    /// Smoke test du provider SQLite + CaisseSqliteDbContext.
    /// Aucune écriture — uniquement COUNT et LINQ filtré, pour valider :
    ///   1. La connection string fonctionne
    ///   2. EF6 accepte le provider System.Data.SQLite sur les entités Telrilor
    ///   3. Les queries LINQ-to-SQLite renvoient les bons résultats
    /// </summary>
    public static class CaisseSqliteSmokeTest
    {
        /// <summary>
        /// Outcome returned to the caller; Duration covers the run up to success or up to the
        /// caught exception.
        /// </summary>
        public class TestResult
        {
            public bool Success { get; set; }
            public string Message { get; set; }
            public TimeSpan Duration { get; set; }
        }

        public static TestResult Run()
        {
            var sw = Stopwatch.StartNew();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(SqliteBootstrap.GetConnectionString()))
                {
                    conn.Open();
                    using (var ctx = new CaisseSqliteDbContext(conn))
                    {
                        // Each Count is its own SQL query, so a missing table or a mapping error
                        // throws here and lands in the catch.
                        int produitsCount = ctx.PRODUITs.Count();
                        int ventesCount   = ctx.VENTEs.Count();
                        int imagesCount   = ctx.IMAGES.Count();
                        int tiersCount    = ctx.TIERs.Count();

                        // Take(5) caps this list, so the "actifs" figure in the message is at most
                        // 5 and is not the total of active products.
                        var produitsActifs = ctx.PRODUITs
                            .Where(p => p.STATUS == 0 && p.is_in_caisse)
                            .Take(5)
                            .Select(p => new { p.id, p.libelle, p.prix_vente })
                            .ToList();

                        // Recency is judged by id alone: the three largest ids, highest first.
                        var ventesRecentes = ctx.VENTEs
                            .OrderByDescending(v => v.id)
                            .Take(3)
                            .Select(v => new { v.id, v.code, v.netApayer })
                            .ToList();

                        sw.Stop();
                        // netApayer is printed with three decimals, so 4.5 shows as 4.500.
                        return new TestResult
                        {
                            Success = true,
                            Duration = sw.Elapsed,
                            Message = $"OK — {produitsCount} PRODUITs, {ventesCount} VENTEs, {imagesCount} IMAGES, {tiersCount} TIERs. " +
                                      $"LINQ filter: {produitsActifs.Count} actifs ; Top3 ventes: " +
                                      string.Join(", ", ventesRecentes.Select(v =>
                                          $"#{v.id}={v.netApayer.ToString("0.000")}"))
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                sw.Stop();
                var msg = ex.Message;
                var inner = ex.InnerException;
                int depth = 1;
                // depth starts at 1 and the loop stops before 5, so at most four inner messages
                // are appended; a chain of six exceptions gives the outer message plus [1] to [4].
                while (inner != null && depth < 5)
                {
                    msg += $" || [{depth}] " + inner.Message;
                    inner = inner.InnerException;
                    depth++;
                }
                return new TestResult { Success = false, Duration = sw.Elapsed, Message = msg };
            }
        }
    }
}
