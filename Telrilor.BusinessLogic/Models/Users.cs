/*
 * Entity Framework mapping of till users and roles. AspNetUser and AspNetRole meet through
 * AspNetUserRole, a link row keyed by their pair of string ids, and both sides start with an empty
 * link set so roles can be attached before saving.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Telrilor.Models
{
    /// <summary>
    /// A till user. Id is a GUID string; PIN is the login code; Status 0 = active.
    /// </summary>
    public class AspNetUser
    {
        public AspNetUser()
        {
            AspNetUserRoles = new HashSet<AspNetUserRole>();
        }

        public string Id { get; set; }
        public string UserName { get; set; }
        public string NomComplet { get; set; }
        public string Email { get; set; }
        public string Fonction { get; set; }
        public string PIN { get; set; }
        public int Status { get; set; }
        public bool have_to_change_pin { get; set; }

        public ICollection<AspNetUserRole> AspNetUserRoles { get; set; }
    }

    public class AspNetRole
    {
        public AspNetRole()
        {
            AspNetUserRoles = new HashSet<AspNetUserRole>();
        }

        public string Id { get; set; }
        public string Name { get; set; }

        public ICollection<AspNetUserRole> AspNetUserRoles { get; set; }
    }

    /// <summary>
    /// User-role link; the key is (UserId, RoleId).
    /// </summary>
    public class AspNetUserRole
    {
        /// <summary>
        /// Entity Framework needs Column Order on each part of a composite key declared by
        /// attributes; Find on this set takes UserId first, then RoleId.
        /// </summary>
        [Key, Column(Order = 0)]
        public string UserId { get; set; }

        [Key, Column(Order = 1)]
        public string RoleId { get; set; }

        public AspNetUser AspNetUser { get; set; }
        public AspNetRole AspNetRole { get; set; }
    }
}
