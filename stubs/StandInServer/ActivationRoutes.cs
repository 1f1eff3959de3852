// STAND-IN for the vendor's licence activation API (see Program.cs).
using System.Collections.Generic;

namespace StandInServer
{
    public static class ActivationRoutes
    {
        public static void Register(Dictionary<string, RouteHandler> routes)
        {
        }
    }
}
