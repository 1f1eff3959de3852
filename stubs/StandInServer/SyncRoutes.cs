// STAND-IN for the central server of Connected mode (see Program.cs).
// GET /sync/catalog serves <dataDir>/catalog.json (or the sample data/catalog.json beside the program);
// POST /sync/journal stores each pushed journal as <dataDir>/journal-<till>-<id>.json.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public static class SyncRoutes
    {
        public static void Register(Dictionary<string, RouteHandler> routes)
        {
            routes["GET /sync/catalog"] = (req, body, dataDir) =>
            {
                string file = Path.Combine(dataDir, "catalog.json");
                if (!File.Exists(file)) file = Path.Combine(AppContext.BaseDirectory, "data", "catalog.json");
                return File.Exists(file) ? (200, File.ReadAllText(file)) : (404, "{\"error\":\"no_catalog\"}");
            };
            routes["POST /sync/journal"] = (req, body, dataDir) =>
            {
                var j = JObject.Parse(body)["journal"];
                if (j == null || j["id"] == null) return (400, "{\"error\":\"no_journal\"}");
                File.WriteAllText(Path.Combine(dataDir, "journal-" + (string)j["FK_CAISSE"] + "-" + (string)j["id"] + ".json"), body);
                return (200, "{\"ok\":true}");
            };
        }
    }
}
