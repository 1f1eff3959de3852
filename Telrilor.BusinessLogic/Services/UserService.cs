using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Security.Cryptography;
using Telrilor.BusinessLogic.Abstractions;
using Telrilor.BusinessLogic.Results;
using Telrilor.Models;

namespace Telrilor.BusinessLogic.Services
{
    public enum AppRole { Chocolatier, Administrateur }

    public class UserListItem
    {
        public string Id { get; set; }
        public string UserName { get; set; }
        public string NomComplet { get; set; }
        public string Email { get; set; }
        public string Fonction { get; set; }
        public string RoleLabel { get; set; }
        public bool IsAdmin { get; set; }
        public bool IsActive { get; set; }
    }

    public class UserEditModel
    {
        public string Id { get; set; }
        public string UserName { get; set; }
        public string NomComplet { get; set; }
        public string Email { get; set; }
        public string Fonction { get; set; }
        public AppRole Role { get; set; }
        /// <summary>PIN initial (création) ; null en modification.</summary>
        public string Pin { get; set; }
    }

    /// <summary>
    /// Comptes de la caisse (AspNetUsers, rôles dans AspNetRoles/AspNetUserRoles, PIN haché par
    /// HashPin et vérifié par PinMatches ; Status 0 actif, 1 inactif). Réservé aux
    /// administrateurs ; en mode connecté les comptes sont en lecture seule.
    /// </summary>
    public class UserService
    {
        private const int MinPinLength = 4;

        private readonly DbContext _db;
        private readonly ICurrentUser _user;
        private readonly bool _isConnected;

        public UserService(DbContext db, ICurrentUser user, bool isConnected)
        {
            _db = db;
            _user = user;
            _isConnected = isConnected;
        }

        public List<UserListItem> ListUsers(bool includeInactive)
        {
            var users = _db.Set<AspNetUser>().AsNoTracking().Where(u => includeInactive || u.Status == 0).ToList();
            var links = (from ur in _db.Set<AspNetUserRole>()
                         join r in _db.Set<AspNetRole>() on ur.RoleId equals r.Id
                         select new { ur.UserId, r.Name }).ToList();
            return users.Select(u =>
            {
                var names = links.Where(l => l.UserId == u.Id && !string.IsNullOrWhiteSpace(l.Name))
                                 .Select(l => l.Name).Distinct().OrderBy(n => n).ToList();
                return new UserListItem
                {
                    Id = u.Id,
                    UserName = u.UserName,
                    NomComplet = u.NomComplet,
                    Email = u.Email,
                    Fonction = u.Fonction,
                    RoleLabel = string.Join(", ", names),
                    IsAdmin = names.Any(RoleNames.IsAdminRole),
                    IsActive = u.Status == 0
                };
            }).OrderBy(u => u.NomComplet).ThenBy(u => u.UserName).ToList();
        }

        /// <param name="mustChangePin">true : le PIN initial devra être changé à la première connexion.</param>
        public OperationResult CreateUser(UserEditModel m, bool mustChangePin)
        {
            var refus = CheckWrite() ?? CheckProfile(m, null) ?? CheckPin(m.Pin);
            if (refus != null) return OperationResult.Fail(refus);
            var u = new AspNetUser
            {
                Id = Guid.NewGuid().ToString(),
                UserName = m.UserName.Trim(),
                NomComplet = m.NomComplet.Trim(),
                Email = m.Email,
                Fonction = m.Fonction,
                PIN = HashPin(m.Pin),
                Status = 0,
                have_to_change_pin = mustChangePin
            };
            _db.Set<AspNetUser>().Add(u);
            _db.Set<AspNetUserRole>().Add(new AspNetUserRole { UserId = u.Id, RoleId = RoleId(m.Role) });
            _db.SaveChanges();
            return OperationResult.Ok("Compte créé.");
        }

        public OperationResult UpdateUser(UserEditModel m)
        {
            var u = Find(m.Id);
            var refus = CheckWrite() ?? (u == null ? Introuvable : null) ?? CheckProfile(m, m.Id);
            if (refus != null) return OperationResult.Fail(refus);
            u.UserName = m.UserName.Trim();
            u.NomComplet = m.NomComplet.Trim();
            u.Email = m.Email;
            u.Fonction = m.Fonction;
            _db.SaveChanges();
            return OperationResult.Ok("Compte modifié.");
        }

        public OperationResult SetRole(string userId, AppRole role)
        {
            var u = Find(userId);
            var refus = CheckWrite() ?? (u == null ? Introuvable : null);
            if (refus != null) return OperationResult.Fail(refus);
            var links = _db.Set<AspNetUserRole>();
            links.RemoveRange(links.Where(l => l.UserId == userId).ToList());
            links.Add(new AspNetUserRole { UserId = userId, RoleId = RoleId(role) });
            _db.SaveChanges();
            return OperationResult.Ok("Rôle modifié.");
        }

        /// <summary>Le PIN réinitialisé est temporaire : il devra être changé à la prochaine connexion.</summary>
        public OperationResult ResetPin(string userId, string pin)
        {
            var u = Find(userId);
            var refus = CheckWrite() ?? (u == null ? Introuvable : null) ?? CheckPin(pin);
            if (refus != null) return OperationResult.Fail(refus);
            u.PIN = HashPin(pin);
            u.have_to_change_pin = true;
            _db.SaveChanges();
            return OperationResult.Ok("PIN réinitialisé.");
        }

        public OperationResult SetActive(string userId, bool active)
        {
            var u = Find(userId);
            var refus = CheckWrite() ?? (u == null ? Introuvable : null);
            if (refus != null) return OperationResult.Fail(refus);
            u.Status = active ? 0 : 1;
            _db.SaveChanges();
            return OperationResult.Ok(active ? "Compte activé." : "Compte désactivé.");
        }

        private const string PinPrefix = "pbkdf2$";

        /// <summary>PIN salé et dérivé (PBKDF2-SHA256) : "pbkdf2$sel$empreinte", en base 64.</summary>
        public static string HashPin(string pin)
        {
            var salt = new byte[16];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(salt);
            return PinPrefix + Convert.ToBase64String(salt) + "$" + Convert.ToBase64String(DerivePin(pin, salt));
        }

        /// <summary>Vrai si le PIN saisi correspond au PIN stocké ; un PIN stocké en clair par un fichier
        /// plus ancien se compare tel quel.</summary>
        public static bool PinMatches(string stored, string pin)
        {
            if (stored == null || pin == null) return false;
            if (!stored.StartsWith(PinPrefix, StringComparison.Ordinal)) return stored == pin;
            var parts = stored.Substring(PinPrefix.Length).Split('$');
            byte[] expected = Convert.FromBase64String(parts[1]);
            byte[] actual = DerivePin(pin, Convert.FromBase64String(parts[0]));
            int diff = expected.Length ^ actual.Length;
            for (int i = 0; i < Math.Min(expected.Length, actual.Length); i++) diff |= expected[i] ^ actual[i];
            return diff == 0;
        }

        private static byte[] DerivePin(string pin, byte[] salt)
        {
#if NETFRAMEWORK
            using (var kdf = new Rfc2898DeriveBytes(pin, salt, 100000, HashAlgorithmName.SHA256)) return kdf.GetBytes(32);
#else
            return Rfc2898DeriveBytes.Pbkdf2(pin, salt, 100000, HashAlgorithmName.SHA256, 32);
#endif
        }

        private const string Introuvable = "Utilisateur introuvable.";

        private AspNetUser Find(string id)
        {
            return id == null ? null : _db.Set<AspNetUser>().FirstOrDefault(u => u.Id == id);
        }

        private string CheckWrite()
        {
            if (_isConnected) return "Mode connecté : les comptes se gèrent depuis l’interface web.";
            return null;
        }

        private string CheckProfile(UserEditModel m, string selfId)
        {
            if (string.IsNullOrWhiteSpace(m.NomComplet) || string.IsNullOrWhiteSpace(m.UserName))
                return "Le nom complet et l’identifiant sont obligatoires.";
            string name = m.UserName.Trim().ToLower();
            bool taken = _db.Set<AspNetUser>().Any(u => u.UserName.ToLower() == name && u.Id != selfId);
            return taken ? "L’identifiant « " + m.UserName.Trim() + " » est déjà utilisé." : null;
        }

        private static string CheckPin(string pin)
        {
            return pin == null || pin.Length < MinPinLength || !pin.All(char.IsDigit)
                ? "Le PIN doit comporter au moins " + MinPinLength + " chiffres."
                : null;
        }

        /// <summary>Id du rôle (créé s'il manque).</summary>
        private string RoleId(AppRole role)
        {
            string name = role.ToString();
            var r = _db.Set<AspNetRole>().FirstOrDefault(x => x.Name == name);
            if (r != null) return r.Id;
            r = new AspNetRole { Id = Guid.NewGuid().ToString(), Name = name };
            _db.Set<AspNetRole>().Add(r);
            return r.Id;
        }
    }
}
