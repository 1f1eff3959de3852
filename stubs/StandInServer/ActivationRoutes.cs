// STAND-IN for the vendor's licence activation API (see Program.cs).
// POST /api/activation { order, installCode } always refuses: no order is known here, and no key is issued.
using System.Collections.Generic;

namespace StandInServer
{
    public static class ActivationRoutes
    {
        public static void Register(Dictionary<string, RouteHandler> routes)
        {
            routes["POST /api/activation"] = (request, body, dataDir) => (404, "{\"ok\":false,\"error\":\"order_not_found\"}");
        }
    }
}
