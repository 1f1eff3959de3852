/*
 * Collects a new client's name and optional contact fields, saves them as a client-type tier
 * record through a short-lived database context, then closes with a true dialog result and the new
 * id in CreatedClientId. A blank name or a failed save keeps the window open and shows the message
 * in ErrorText. Cancel closes with a false result and leaves the id null.
 */
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Caisse.Desktop.Localization;
using Telrilor.Models;
using System;
using System.Windows;

namespace Telrilor.Caisse.Desktop.Views.Modales
{
    public partial class FrmAddClientWindow : Window
    {
        /// <summary>Set after a successful insert so the caller knows the new row's id.</summary>
        public int? CreatedClientId { get; private set; }

        public FrmAddClientWindow()
        {
            InitializeComponent();
            // Focus is set on Loaded so the cashier can type the name as soon as the window
            // appears.
            Loaded += (_, __) => NomBox.Focus();
        }

        private void Create_Click(object sender, RoutedEventArgs e)
        {
            // Clears the message from a previous failed attempt.
            ErrorText.Text = string.Empty;

            var nom = NomBox.Text?.Trim() ?? string.Empty;
            // A name of only spaces trims to empty and is rejected; every other field is optional
            // and is stored as null when blank.
            if (string.IsNullOrWhiteSpace(nom))
            {
                ErrorText.Text = Strings.FrmAddClient_NomRequired;
                NomBox.Focus();
                return;
            }

            var tel = TelBox.Text;
            var matricule = MatriculeBox.Text;
            var email = EmailBox.Text;
            var adresse = AdresseBox.Text;

            // The button stays disabled during the save and is re-enabled only on failure, since
            // success closes the window.
            CreateButton.IsEnabled = false;
            int? newId = null;
            string error = null;

            try
            {
                using (var db = AppDbContextFactory.Create())
                {
                    var currentUser = new DesktopCurrentUser();
                    // « Client » preset: physical person (is_moral = false).
                    var client = new TIER
                    {
                        nom = nom,
                        tel = string.IsNullOrWhiteSpace(tel) ? null : tel.Trim(),
                        matricule_fiscale = string.IsNullOrWhiteSpace(matricule) ? null : matricule.Trim(),
                        email = string.IsNullOrWhiteSpace(email) ? null : email.Trim(),
                        adresse = string.IsNullOrWhiteSpace(adresse) ? null : adresse.Trim(),
                        type_tier = TiersType.Client,
                        STATUS = 0,
                        is_moral = false,
                        user_create = currentUser.Name,
                        date_create = DateTime.Now,
                    };
                    db.Set<TIER>().Add(client);
                    db.SaveChanges();
                    // The id is read after SaveChanges, once the save has assigned it.
                    newId = client.id;
                }
            }
            catch (Exception ex)
            {
                // Only the message is kept; the UI is updated after the using block has disposed
                // the context.
                error = ex.Message;
            }

            if (error != null)
            {
                ErrorText.Text = Strings.FrmAddClient_CreateFailed + error;
                CreateButton.IsEnabled = true;
                return;
            }

            CreatedClientId = newId;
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
