using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Caisse.Desktop.Localization;
using Telrilor.Models;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Telrilor.Caisse.Desktop.Views.Modales
{
    /// <summary>
    /// Client picker modal. Lets the cashier search and pick an existing client, or
    /// fall back to the « Passager » pseudo-client (TIER Id 19) for anonymous sales.
    /// </summary>
    public partial class FrmClientsWindow : Window
    {
        /// <summary>Columns rendered in the data grid; one row per persisted TIER.</summary>
        public class ClientRow
        {
            public int Id { get; set; }
            public string Nom { get; set; }
            public string Tel { get; set; }
            public string Matricule { get; set; }
            public string Adresse { get; set; }
        }

        /// <summary>
        /// Identifier of the client the cashier selected, or <c>null</c> if the modal
        /// was cancelled.
        /// </summary>
        public int? SelectedClientId { get; private set; }

        /// <summary>
        /// True when the cashier picked the « Passager » pseudo-client. This also sets
        /// <see cref="SelectedClientId"/> to the pseudo-client's id (19).
        /// </summary>
        public bool ChosePassager { get; private set; }

        private List<ClientRow> _allClients = new List<ClientRow>();

        public FrmClientsWindow()
        {
            InitializeComponent();

            Loaded += (_, __) =>
            {
                Reload();
                SearchBox.Focus();
            };
        }

        private void Reload()
        {
            ErrorText.Text = string.Empty;
            try
            {
                using (var db = AppDbContextFactory.Create())
                {
                    // The filter keeps active rows (STATUS 0) and every type except suppliers, so
                    // the « Passager » row appears if it matches.
                    _allClients = db.Set<TIER>().AsNoTracking()
                        .Where(t => t.STATUS == 0 && t.type_tier != TiersType.Fournisseur)
                        .OrderBy(t => t.nom)
                        .Select(t => new ClientRow
                        {
                            Id = t.id,
                            Nom = t.nom,
                            Tel = t.tel,
                            Matricule = t.matricule_fiscale,
                            Adresse = t.adresse,
                        })
                        .ToList();
                }
            }
            catch (Exception ex)
            {
                // On failure the grid is emptied and the "no client" hint hidden, so the cashier
                // sees the error rather than an empty result; ApplyFilter is skipped.
                ErrorText.Text = Strings.FrmClients_LoadError + ex.Message;
                _allClients = new List<ClientRow>();
                ClientsGrid.ItemsSource = null;
                EmptyText.Visibility = Visibility.Collapsed;
                return;
            }

            // Reapplies whatever is already typed, so a reload keeps the cashier's current search.
            ApplyFilter();
        }

        private void ApplyFilter()
        {
            var token = SearchBox.Text;
            List<ClientRow> filtered;
            // Blank or whitespace-only search shows the full list, the same instance as
            // _allClients.
            if (string.IsNullOrWhiteSpace(token))
            {
                filtered = _allClients;
            }
            else
            {
                // Address is shown but not searched; only name, phone and tax number match.
                filtered = _allClients.Where(c =>
                    StringHelpers.ContainsCaseAndAccentInsensitive(c.Nom, token)
                    || StringHelpers.ContainsCaseAndAccentInsensitive(c.Tel, token)
                    || StringHelpers.ContainsCaseAndAccentInsensitive(c.Matricule, token)
                ).ToList();
            }

            ClientsGrid.ItemsSource = filtered;
            // The empty hint shows both when no client exists and when the search matches nothing.
            EmptyText.Visibility = filtered.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e) => ApplyFilter();

        private void Select_Click(object sender, RoutedEventArgs e)
        {
            // Nothing selected: stay open and ask for a row instead of returning a null id.
            if (!(ClientsGrid.SelectedItem is ClientRow row))
            {
                ErrorText.Text = Strings.FrmClients_SelectClient;
                return;
            }
            SelectedClientId = row.Id;
            DialogResult = true;
            Close();
        }

        private void ClientsGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking a row commits the selection.
            var row = FindAncestor<DataGridRow>(e.OriginalSource as DependencyObject);
            // Clicks on headers, scrollbars or blank space have no DataGridRow ancestor and are
            // ignored.
            if (row == null) return;
            if (!(row.Item is ClientRow client)) return;
            SelectedClientId = client.Id;
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Walks up the visual tree from the clicked element; returns null when no ancestor of type
        /// T exists.
        /// </summary>
        private static T FindAncestor<T>(DependencyObject current) where T : DependencyObject
        {
            while (current != null)
            {
                if (current is T match) return match;
                current = VisualTreeHelper.GetParent(current);
            }
            return null;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void Passager_Click(object sender, RoutedEventArgs e)
        {
            ChosePassager = true;
            // Anonymous sales are still recorded against a real TIER id, so callers get 19 here
            // and should read ChosePassager to tell it apart.
            SelectedClientId = CaisseStore.Passager;
            DialogResult = true;
            Close();
        }

        private void NewClient_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new FrmAddClientWindow { Owner = this };
            var ok = dlg.ShowDialog() == true;
            if (ok && dlg.CreatedClientId.HasValue)
            {
                // Refresh the list and select the freshly created row so the cashier
                // can confirm it at once.
                int newId = dlg.CreatedClientId.Value;
                // Runs synchronously, so _allClients is already refreshed on the
                // next line.
                Reload();
                // The new row may be missing if the reload failed or the current search filters it
                // out; then nothing is selected.
                var fresh = _allClients.FirstOrDefault(c => c.Id == newId);
                if (fresh != null)
                {
                    ClientsGrid.SelectedItem = fresh;
                    ClientsGrid.ScrollIntoView(fresh);
                }
            }
        }
    }
}
