using System.Data.Entity;
using System.Linq;
using System.Net.NetworkInformation;
using Telrilor.BusinessLogic;
using Telrilor.BusinessLogic.Abstractions;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Infrastructure;

namespace Telrilor.Caisse.Desktop
{
    /// <summary>
    /// ICurrentUser pour le client Caisse. Un rôle administrateur n'est accordé
    /// que si la session courante est elle-même administrateur.
    /// </summary>
    public class DesktopCurrentUser : ICurrentUser
    {
        /// <summary>
        /// When the session has no user name, "anonymous" is reported, so callers never receive
        /// null.
        /// </summary>
        public string Name { get { return UserSession.UserName ?? "anonymous"; } }

        public bool IsInRole(string role)
        {
            // Both conditions are required: a non-admin role always yields false, and an admin
            // role only yields true for an admin session.
            return RoleNames.IsAdminRole(role) && UserSession.IsAdmin;
        }
    }

    /// <summary>
    /// Identifiant physique du poste : adresse MAC de la carte réseau active
    /// (hors loopback et tunnel) avec la plus grande vitesse, sinon null.
    /// </summary>
    public static class DeviceIdentifier
    {
        /// <summary>
        /// Sorting by Speed means the result can change when the fastest active card changes, for
        /// example when the cable is unplugged and Wi-Fi takes over.
        /// </summary>
        public static string GetMacAddress()
        {
            var nic = NetworkInterface.GetAllNetworkInterfaces()
                          .Where(n => n.OperationalStatus == OperationalStatus.Up
                                      && n.NetworkInterfaceType != NetworkInterfaceType.Loopback
                                      && n.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                          .OrderByDescending(n => n.Speed)
                          .FirstOrDefault();
            // Returns null when no card qualifies; the address is the hex string without
            // separators.
            return nic?.GetPhysicalAddress()?.ToString();
        }
    }
}
