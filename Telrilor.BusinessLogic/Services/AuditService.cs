/*
 * Writes one row per sensitive action into AUDIT_LOG with a raw SQL insert, stamped with the local
 * time. ExecuteSqlCommand runs at once, so the row is written whether or not the caller later
 * calls SaveChanges on its pending changes.
 */
using System;
using System.Data.Common;
using System.Data.Entity;

namespace Telrilor.BusinessLogic.Services
{
    /// <summary>Journal d'audit des opérations sensibles (table AUDIT_LOG, hors modèle EF).</summary>
    public class AuditService
    {
        private readonly DbContext _db;

        public AuditService(DbContext db) { _db = db; }

        public void Log(string action, string entity, int entityId, string userName, string userId, string detailsJson)
        {
            // Named parameters carry the action, user names and JSON details as values rather than
            // as text spliced into the SQL.
            _db.Database.ExecuteSqlCommand(
                "INSERT INTO AUDIT_LOG (date_action, action, entity, entity_id, user_name, user_id, details) VALUES (@d, @a, @e, @i, @un, @ui, @j)",
                P("@d", DateTime.Now), P("@a", action), P("@e", entity), P("@i", entityId), P("@un", userName), P("@ui", userId), P("@j", detailsJson));
        }

        /// <summary>
        /// Creates the parameter from the context's own connection, so it is of the provider type
        /// that runs the insert.
        /// </summary>
        private DbParameter P(string name, object value)
        {
            using (var cmd = _db.Database.Connection.CreateCommand())
            {
                var p = cmd.CreateParameter();
                p.ParameterName = name;
                // A null argument becomes DBNull.Value so the column receives SQL NULL.
                p.Value = value ?? DBNull.Value;
                return p;
            }
        }
    }
}
