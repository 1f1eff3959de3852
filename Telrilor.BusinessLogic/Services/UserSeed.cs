/*
 * Makes sure the two roles exist and that at least one active administrator remains, creating or
 * reactivating the "admin" account when none does. It can run at every start, since each insert is
 * guarded by an existence check.
 */
using System;
using System.Data.Entity;
using System.Linq;
using Telrilor.Models;

namespace Telrilor.BusinessLogic.Services
{
    /// <summary>
    /// Rôles "Administrateur" et "Chocolatier" et, tant qu'aucun administrateur actif n'existe, le
    /// compte "admin" (PIN 1234, haché, à changer à la première connexion). Idempotent.
    /// </summary>
    public static class UserSeed
    {
        public const string AdminUserName = "admin";
        public const string AdminPin = "1234";

        public static void EnsureUsersAndRoles(DbContext ctx, string user)
        {
            var roles = ctx.Set<AspNetRole>();
            foreach (var name in new[] { RoleNames.Administrateur, RoleNames.Chocolatier })
                if (!roles.Any(r => r.Name == name))
                    roles.Add(new AspNetRole { Id = Guid.NewGuid().ToString(), Name = name });
            ctx.SaveChanges();

            // Filtered in memory because RoleNames.IsAdminRole is a .NET method; every role it
            // accepts counts, not only Administrateur.
            var adminRoleIds = roles.ToList().Where(r => RoleNames.IsAdminRole(r.Name)).Select(r => r.Id).ToList();
            // An administrator here is a user with Status 0 linked to one of those roles.
            bool hasAdmin = (from u in ctx.Set<AspNetUser>()
                             join ur in ctx.Set<AspNetUserRole>() on u.Id equals ur.UserId
                             where u.Status == 0 && adminRoleIds.Contains(ur.RoleId)
                             select u.Id).Any();
            if (hasAdmin) return;

            // Un compte "admin" désactivé est réactivé plutôt que doublé.
            var admin = ctx.Set<AspNetUser>().FirstOrDefault(u => u.UserName == AdminUserName);
            // An existing "admin" keeps its PIN and its other fields; only Status and the role
            // link are restored.
            if (admin == null)
            {
                admin = new AspNetUser
                {
                    Id = Guid.NewGuid().ToString(),
                    UserName = AdminUserName,
                    NomComplet = "Administrateur",
                    PIN = UserService.HashPin(AdminPin),
                    have_to_change_pin = true
                };
                ctx.Set<AspNetUser>().Add(admin);
            }
            admin.Status = 0;
            string adminRoleId = roles.First(r => r.Name == RoleNames.Administrateur).Id;
            // The link is added only if missing, so reruns do not duplicate it.
            if (!ctx.Set<AspNetUserRole>().Any(l => l.UserId == admin.Id && l.RoleId == adminRoleId))
                ctx.Set<AspNetUserRole>().Add(new AspNetUserRole { UserId = admin.Id, RoleId = adminRoleId });
            ctx.SaveChanges();
        }
    }
}
