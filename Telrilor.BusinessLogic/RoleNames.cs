/*
 * Role-name constants and the check that decides whether a role name grants administration rights.
 */
using System;

namespace Telrilor.BusinessLogic
{
    public static class RoleNames
    {
        public const string Administrateur = "Administrateur";
        public const string Chocolatier = "Chocolatier";

        /// <summary>"Administrateur" et l'ancien libellé "Admin" donnent les droits d'administration.</summary>
        public static bool IsAdminRole(string roleName)
        {
            // The comparison ignores case, so "ADMIN" also qualifies; a null name matches neither
            // and gives false.
            return string.Equals(roleName, Administrateur, StringComparison.OrdinalIgnoreCase)
                || string.Equals(roleName, "Admin", StringComparison.OrdinalIgnoreCase);
        }
    }
}
