using System;
using System.Data.Common;
using System.Data.Entity;
using System.Linq;
using Telrilor.Models;

namespace Telrilor.BusinessLogic.Services
{
    /// <summary>
    /// Référentiels minimaux d'un fichier neuf (idempotent : ne crée que ce qui manque) : le client
    /// "Passager" (TIER 19), une unité, une nature, une TVA par défaut, magasin, point de vente,
    /// caisse et la ligne GENERAL_PARAMS.
    /// </summary>
    public static class CatalogSeed
    {
        public const int PassagerId = 19;

        public static void EnsureMinimalReferentials(DbContext ctx, string user)
        {
            if (!ctx.Set<TIER>().Any(t => t.id == PassagerId))
            {
                // Id imposé : EF ne sait pas insérer une clé identité explicite.
                ctx.Database.ExecuteSqlCommand(
                    "INSERT INTO TIER (id, nom, type_tier, STATUS, is_moral, user_create, date_create) VALUES (@id, @nom, @type, 0, 0, @user, @date)",
                    Param(ctx, "@id", PassagerId), Param(ctx, "@nom", "Passager"), Param(ctx, "@type", (int)TiersType.Client),
                    Param(ctx, "@user", user), Param(ctx, "@date", DateTime.Now));
            }
            if (!ctx.Set<UNITE>().Any()) ctx.Set<UNITE>().Add(new UNITE { libelle = "Pièce", divisible = false });
            if (!ctx.Set<NATURE>().Any()) ctx.Set<NATURE>().Add(new NATURE { libelle = "Marchandise" });
            if (!ctx.Set<TVA>().Any(t => t.par_defaut == true)) ctx.Set<TVA>().Add(new TVA { libelle = "TVA 19 %", valeur = 19m, par_defaut = true });
            if (!ctx.Set<GENERAL_PARAMS>().Any()) ctx.Set<GENERAL_PARAMS>().Add(new GENERAL_PARAMS());
            if (!ctx.Set<MAGASIN>().Any()) ctx.Set<MAGASIN>().Add(new MAGASIN());
            ctx.SaveChanges();

            if (!ctx.Set<POINToVENTE>().Any())
            {
                ctx.Set<POINToVENTE>().Add(new POINToVENTE { fk_magasin = ctx.Set<MAGASIN>().Min(m => m.id) });
                ctx.SaveChanges();
            }
            if (!ctx.Set<CAISSE>().Any())
            {
                ctx.Set<CAISSE>().Add(new CAISSE { FK_POINT_VENTE = ctx.Set<POINToVENTE>().Min(p => p.id) });
                ctx.SaveChanges();
            }
        }

        private static DbParameter Param(DbContext ctx, string name, object value)
        {
            var p = ctx.Database.Connection.CreateCommand().CreateParameter();
            p.ParameterName = name;
            p.Value = value ?? DBNull.Value;
            return p;
        }
    }
}
