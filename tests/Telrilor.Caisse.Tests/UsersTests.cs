/*
 * Checks the seeded accounts and the sign-in path. Seeding must give exactly one active
 * administrator, whose PIN is checked the way the login window does, and running the seed twice
 * must add no rows. UserService must create, change, reset and deactivate accounts, and return
 * failed results with a message when it refuses. Tests read state through fresh contexts inside a
 * TestDb.Create() scope; the last test sets the static UserSession and clears it afterwards.
 */
using System.Linq;
using Telrilor.BusinessLogic;
using Telrilor.BusinessLogic.Abstractions;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Models;
using Xunit;

namespace Telrilor.Caisse.Tests
{
    public class UsersTests
    {
        /// <summary>
        /// Row shape for Database.SqlQuery, which fills properties from columns by matching names;
        /// RoleName comes from the AS alias.
        /// </summary>
        private class UserRowRaw
        {
            public string Id { get; set; }
            public string UserName { get; set; }
            public string NomComplet { get; set; }
            public string RoleName { get; set; }
        }

        /// <summary>
        /// Caller identity handed to UserService: the fixed name admin, in any role that
        /// RoleNames.IsAdminRole accepts.
        /// </summary>
        private class Admin : ICurrentUser
        {
            public string Name => "admin";
            public bool IsInRole(string role) => RoleNames.IsAdminRole(role);
        }

        /// <summary>
        /// Runs the referential seed, then the user seed, each on the same context; the first test
        /// calls this twice to check that the second run adds nothing.
        /// </summary>
        private static void Seed()
        {
            using (var ctx = AppDbContextFactory.Create())
            {
                CatalogSeed.EnsureMinimalReferentials(ctx, "system");
                UserSeed.EnsureUsersAndRoles(ctx, "system");
            }
        }

        // LoginWindow.Apply_Click: the active account's stored PIN, checked by UserService.PinMatches.
        private static bool PinAccepted(string id, string pin)
        {
            // Only an account with Status 0 yields a PIN; an unknown or inactive id hands null to
            // PinMatches.
            using (var db = AppDbContextFactory.Create())
                return UserService.PinMatches(db.Set<AspNetUser>().Where(u => u.Id == id && u.Status == 0).Select(u => u.PIN).FirstOrDefault(), pin);
        }

        [Fact]
        public void Fresh_file_seeded_lets_the_admin_sign_in_with_1234_and_seeding_twice_adds_nothing()
        {
            using (TestDb.Create())
            {
                Seed();
                UserRowRaw admin;
                using (var db = AppDbContextFactory.Create())
                {
                    // Same SQL text as LoginWindow.ReloadUsers.
                    var raw = db.Database
                      .SqlQuery<UserRowRaw>(@"
                            SELECT u.Id, u.UserName, u.NomComplet, r.Name AS RoleName
                            FROM AspNetUsers u
                            LEFT JOIN AspNetUserRoles ur ON ur.UserId = u.Id
                            LEFT JOIN AspNetRoles r ON r.Id = ur.RoleId
                            WHERE u.Status = 0
                            ORDER BY u.NomComplet, u.UserName")
                      .ToList();
                    // The LEFT JOINs give one row per role, so Single together with the role check
                    // means exactly one active account holding exactly one role.
                    admin = Assert.Single(raw);
                    Assert.Equal("admin", admin.UserName);
                    Assert.Equal("Administrateur", admin.RoleName);
                    // The seeded admin must change its PIN; tier 19 is the Passager customer, and
                    // a till and a default VAT rate exist.
                    Assert.True(db.Set<AspNetUser>().Single().have_to_change_pin);
                    Assert.Equal("Passager", db.Set<TIER>().Single(t => t.id == 19).nom);
                    Assert.True(db.Set<CAISSE>().Any() && db.Set<TVA>().Any(t => t.par_defaut == true));
                }
                Assert.True(PinAccepted(admin.Id, "1234"));
                Assert.False(PinAccepted(admin.Id, "0000"));
                using (var db = AppDbContextFactory.Create())
                {
                    // The PIN is stored hashed; a PIN left in clear by an older file still signs in.
                    var stored = db.Set<AspNetUser>().Single();
                    Assert.NotEqual("1234", stored.PIN);
                    // Writing 5555 unhashed still verifies, and 1234 then no longer does.
                    stored.PIN = "5555";
                    db.SaveChanges();
                }
                Assert.True(PinAccepted(admin.Id, "5555"));
                Assert.False(PinAccepted(admin.Id, "1234"));

                // Total rows across eleven seeded tables; the same total after a second Seed means
                // nothing was added.
                int Count()
                {
                    using (var db = AppDbContextFactory.Create())
                        return db.Set<AspNetUser>().Count() + db.Set<AspNetRole>().Count() + db.Set<AspNetUserRole>().Count()
                             + db.Set<TIER>().Count() + db.Set<UNITE>().Count() + db.Set<NATURE>().Count() + db.Set<TVA>().Count()
                             + db.Set<MAGASIN>().Count() + db.Set<POINToVENTE>().Count() + db.Set<CAISSE>().Count() + db.Set<GENERAL_PARAMS>().Count();
                }
                int before = Count();
                Seed();
                Assert.Equal(before, Count());
            }
        }

        [Fact]
        public void UserService_creates_changes_role_resets_pin_and_deactivates()
        {
            using (TestDb.Create())
            {
                Seed();
                using (var ctx = AppDbContextFactory.Create())
                {
                    // The third constructor argument is false; the refusals test shows that with
                    // true, deactivating the only active account is refused.
                    var svc = new UserService(ctx, new Admin(), false);
                    // lina starts as Chocolatier, so she is not an admin until SetRole promotes
                    // her.
                    Assert.True(svc.CreateUser(new UserEditModel { UserName = "lina", NomComplet = "Lina B", Role = AppRole.Chocolatier, Pin = "4321" }, true).Success);
                    var lina = svc.ListUsers(false).Single(u => u.UserName == "lina");
                    Assert.False(lina.IsAdmin);
                    Assert.Equal("Chocolatier", lina.RoleLabel);

                    Assert.True(svc.SetRole(lina.Id, AppRole.Administrateur).Success);
                    Assert.True(svc.ListUsers(false).Single(u => u.Id == lina.Id).IsAdmin);

                    // After the reset, the stored PIN differs from 9876 yet matches it, and
                    // have_to_change_pin is set.
                    Assert.True(svc.ResetPin(lina.Id, "9876").Success);
                    // Deactivated accounts drop out of ListUsers(false) but stay in
                    // ListUsers(true) with IsActive false.
                    Assert.True(svc.SetActive(lina.Id, false).Success);
                    Assert.DoesNotContain(svc.ListUsers(false), u => u.Id == lina.Id);
                    Assert.False(svc.ListUsers(true).Single(u => u.Id == lina.Id).IsActive);
                }
                using (var db = AppDbContextFactory.Create())
                {
                    var u = db.Set<AspNetUser>().Single(x => x.UserName == "lina");
                    Assert.True(UserService.PinMatches(u.PIN, "9876"));
                    Assert.NotEqual("9876", u.PIN);
                    Assert.True(u.have_to_change_pin);
                }
            }
        }

        [Fact]
        public void UserService_refusals_come_back_as_failed_results_with_a_message()
        {
            using (TestDb.Create())
            {
                Seed();
                using (var ctx = AppDbContextFactory.Create())
                {
                    var svc = new UserService(ctx, new Admin(), false);
                    // Refused cases: a user name differing from the existing admin only by case,
                    // an unknown id, a PIN containing a letter, and deactivation through a service
                    // built with true as its third argument.
                    var dup = svc.CreateUser(new UserEditModel { UserName = "ADMIN", NomComplet = "Autre", Pin = "5555" }, true);
                    var unknown = svc.ResetPin("no-such-id", "5555");
                    var badPin = svc.CreateUser(new UserEditModel { UserName = "x", NomComplet = "X", Pin = "12a4" }, true);
                    var connected = new UserService(ctx, new Admin(), true).SetActive(svc.ListUsers(false).Single().Id, false);
                    foreach (var r in new[] { dup, unknown, badPin, connected })
                    {
                        Assert.False(r.Success);
                        Assert.False(string.IsNullOrWhiteSpace(r.Message));
                    }
                    // None of the refusals added an account: only the seeded admin exists, active
                    // or not.
                    Assert.Single(svc.ListUsers(true));
                }
            }
        }

        [Fact]
        public void DesktopCurrentUser_is_admin_only_for_an_admin_role_in_an_admin_session()
        {
            // UserSession is static state shared across tests, so the finally block clears it even
            // when an assertion fails.
            try
            {
                // Created before any session is set, so its answers follow whichever UserSession
                // is current.
                var me = new DesktopCurrentUser();
                UserSession.SetCurrent("1", "lina", "Lina", isAdmin: true);
                // Both Administrateur and Admin count as admin roles, but only while the session
                // itself is an admin one.
                Assert.True(me.IsInRole("Administrateur"));
                Assert.True(me.IsInRole("Admin"));
                Assert.False(me.IsInRole("Chocolatier"));
                UserSession.SetCurrent("2", "sam", "Sam", isAdmin: false);
                Assert.False(me.IsInRole("Administrateur"));
            }
            finally { UserSession.Clear(); }
        }
    }
}
