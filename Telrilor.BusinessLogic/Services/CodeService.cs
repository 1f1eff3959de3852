/*
 * Computes the next sale code for a till from the codes already stored under today's prefix.
 */
using System;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using Telrilor.Models;

namespace Telrilor.BusinessLogic.Services
{
    /// <summary>Numérotation des ventes : V + caisse (2 chiffres) + date (yyMMdd) + rang du jour (4 chiffres).</summary>
    public class CodeService
    {
        private readonly DbContext _db;

        public CodeService(DbContext db) { _db = db; }

        public string NextVenteCode(int caisseId)
        {
            // D2 sets a minimum width: till 3 gives "V03", while till 123 gives "V123".
            string prefix = "V" + caisseId.ToString("D2", CultureInfo.InvariantCulture) + DateTime.Now.ToString("yyMMdd", CultureInfo.InvariantCulture);
            int max = 0;
            foreach (var c in _db.Set<VENTE>().Where(v => v.code.StartsWith(prefix)).Select(v => v.code).ToList())
            {
                int n;
                // NumberStyles.None rejects signs and spaces, so only plain digit suffixes count.
                // With 0007 and 0012 stored, the next rank is 0013; the first sale of the day gets
                // 0001.
                if (int.TryParse(c.Substring(prefix.Length), NumberStyles.None, CultureInfo.InvariantCulture, out n) && n > max) max = n;
            }
            return prefix + (max + 1).ToString("D4", CultureInfo.InvariantCulture);
        }
    }
}
