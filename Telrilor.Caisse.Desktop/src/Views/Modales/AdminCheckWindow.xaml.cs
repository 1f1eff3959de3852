/*
 * Shows a modal that lists administrator user names and accepts only when a typed user name and
 * PIN match one of them. The constructor fills the name list from the database. RequireAdmin shows
 * the window and turns its DialogResult into a bool. Validate_Click runs the query again with the
 * typed name and checks each stored PIN through UserService.PinMatches. Both queries take their
 * role ids from AdminRoleIds and keep only users whose Status is 0. A database error is shown in
 * ErrorText rather than thrown.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Windows;
using Telrilor.BusinessLogic;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Caisse.Desktop.Localization;
using Telrilor.Models;

namespace Telrilor.Caisse.Desktop.Views.Modales
{
    /// <summary>Accord d'un administrateur actif (identifiant + PIN) avant une opération sensible.</summary>
    public partial class AdminCheckWindow : Window
    {
        public AdminCheckWindow(string reason)
        {
            InitializeComponent();
            // A null, empty or whitespace reason falls back to the default text.
            ReasonText.Text = string.IsNullOrWhiteSpace(reason) ? Strings.AdminCheck_DefaultReason : reason;
            try
            {
                using (var db = AppDbContextFactory.Create())
                {
                    // The role ids are computed first so the user query can filter against a plain
                    // in-memory list with Contains.
                    var ids = AdminRoleIds(db);
                    UserBox.ItemsSource = db.Set<AspNetUser>().AsNoTracking()
                        .Where(u => u.Status == 0 && u.AspNetUserRoles.Any(ur => ids.Contains(ur.RoleId)))
                        .Select(u => u.UserName).OrderBy(n => n).ToList();
                }
            }
            catch (Exception ex) { ErrorText.Text = Strings.AdminCheck_ErreurVerification + " " + ex.Message; }
            // Focus is set on Loaded, once the window is shown, so the user name field starts with
            // the keyboard.
            Loaded += (_, __) => UserBox.Focus();
        }

        /// <summary>Demande l'accord ; vrai seulement si un administrateur actif a donné son identifiant et son PIN.</summary>
        public static bool RequireAdmin(Window owner, string reason)
        {
            var w = new AdminCheckWindow(reason);
            // A null or hidden owner leaves the dialog unowned; WPF refuses as Owner a window that
            // has not been shown.
            if (owner != null && owner.IsVisible) w.Owner = owner;
            // ShowDialog returns a nullable bool, so closing from the title bar (null) counts as a
            // refusal like Cancel.
            return w.ShowDialog() == true;
        }

        private static System.Collections.Generic.List<string> AdminRoleIds(DbContext db)
        {
            // Roles are loaded with ToList before filtering because IsAdminRole is a .NET method
            // that LINQ to Entities cannot turn into SQL. If no role qualifies, the list is empty
            // and no user can ever match.
            return db.Set<AspNetRole>().AsNoTracking().ToList().Where(r => RoleNames.IsAdminRole(r.Name)).Select(r => r.Id).ToList();
        }

        private void Validate_Click(object sender, RoutedEventArgs e)
        {
            string user = (UserBox.Text ?? string.Empty).Trim();
            string pin = PinBox.Password;
            if (user.Length == 0) { ErrorText.Text = Strings.AdminCheck_UserRequis; UserBox.Focus(); return; }
            if (string.IsNullOrEmpty(pin)) { ErrorText.Text = Strings.AdminCheck_PinRequis; PinBox.Focus(); return; }

            bool ok;
            try
            {
                using (var db = AppDbContextFactory.Create())
                {
                    var ids = AdminRoleIds(db);
                    // The PINs are brought into memory because PinMatches runs in .NET code. Any
                    // one matching row is enough if several rows share the user name.
                    ok = db.Set<AspNetUser>().Where(u => u.UserName == user && u.Status == 0
                                                       && u.AspNetUserRoles.Any(ur => ids.Contains(ur.RoleId)))
                        .Select(u => u.PIN).ToList().Any(p => UserService.PinMatches(p, pin));
                }
            }
            catch (Exception ex) { ErrorText.Text = Strings.AdminCheck_ErreurVerification + " " + ex.Message; return; }

            if (!ok)
            {
                // Wrong credentials clear only the PIN and keep the user name for another try.
                ErrorText.Text = Strings.AdminCheck_IdentifiantsInvalides;
                PinBox.Password = string.Empty;
                PinBox.Focus();
                return;
            }
            DialogResult = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
