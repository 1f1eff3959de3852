// STAND-IN for the central server of Connected mode (see Program.cs).
using System.Collections.Generic;

namespace StandInServer
{
    public static class SyncRoutes
    {
        public static void Register(Dictionary<string, RouteHandler> routes)
        {
        }
    }
}
