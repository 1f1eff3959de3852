/*
 * Shows the sales of one journal whose state is 0, newest first, in a grid with a total and a
 * filter box, and lets the user open one for cancellation. Reload reads the rows through a new
 * database context, turns them into VenteListItemVM rows and caches them in _allItems. ApplyFilter
 * then rebinds the grid from that cache on each keystroke. Double-clicking a row or pressing the
 * open button opens AnnulationWindow with the selected sale id, and Reload runs again when that
 * dialog returns true.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.Entity;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telrilor.Caisse.Desktop.Infrastructure;

namespace Telrilor.Caisse.Desktop.Views.Modales
{
    public partial class FrmListeWindow : Window
    {
        /// <summary>
        /// Grid row. NbLignes counts article lines whose state is not 2, and ModesPaiement joins
        /// the distinct, non-empty modes of payments whose state is not 2.
        /// </summary>
        public class VenteListItemVM
        {
            public int Id { get; set; }
            public string Code { get; set; }
            public DateTime DateCreate { get; set; }
            public string ClientNom { get; set; }
            public int NbLignes { get; set; }
            public decimal NetAPayer { get; set; }
            public string ModesPaiement { get; set; }
        }
        private readonly int _journalId;
        /// <summary>
        /// Only shown in the header text; the query filters on the journal alone.
        /// </summary>
        private readonly int _caisseId;
        /// <summary>
        /// When true, the load is capped at the five newest sales, and the header and limit note
        /// say so.
        /// </summary>
        private readonly bool _isAdminLimit;

        // Cached source list (all loaded VENTE rows for this journal) so the
        // filter box can re-apply without a DB round-trip per keystroke.
        private List<VenteListItemVM> _allItems = new List<VenteListItemVM>();

        public FrmListeWindow(int journalId, int caisseId, bool isAdminLimit)
        {
            InitializeComponent();
            _journalId = journalId;
            _caisseId = caisseId;
            _isAdminLimit = isAdminLimit;
            JournalText.Text = Localization.Strings.FrmListe_JournalPrefix + journalId.ToString() + Localization.Strings.FrmListe_CaissePrefix + caisseId.ToString() + (isAdminLimit ? Localization.Strings.FrmListe_LimitSuffix : string.Empty);
            // The first load waits for the Loaded event; later Reload calls replace the cache.
            Loaded += (_, __) => Reload();
        }

        private void Reload()
        {
            ErrorText.Text = string.Empty;
            List<VenteListItemVM> result = null;
            string error = null;
            decimal total;
            try
            {
                using (var ctx = AppDbContextFactory.Create())
                {
                    // The projection below runs in memory after ToList, so TIER, PAIEMENTs and
                    // Articles are eager-loaded here. AsNoTracking fits because the rows are only
                    // read.
                    var query = ctx.Set<Models.VENTE>()
                        .AsNoTracking()
                        .Where(v => v.fk_journal == _journalId && v.state == 0)
                        .Include(v => v.TIER)
                        .Include(v => v.PAIEMENTs)
                        .Include(v => v.Articles)
                        .OrderByDescending(v => v.date_create);

                    // Take comes after the descending date order, so the admin cap keeps the five
                    // newest sales.
                    var list = _isAdminLimit
                        ? query.Take(5).ToList()
                        : query.ToList();

                    result = list.Select(v => new VenteListItemVM
                    {
                        Id = v.id,
                        Code = v.code,
                        DateCreate = v.date_create,
                        ClientNom = v.TIER != null ? v.TIER.nom : Localization.Strings.FrmListe_Passager,
                        NbLignes = v.Articles.Count(a => a.state != 2),
                        NetAPayer = v.netApayer,
                        ModesPaiement = string.Join(", ",
                            v.PAIEMENTs.Where(p => p.state != 2)
                                .Select(p => p.mode)
                                .Where(m => !string.IsNullOrEmpty(m))
                                .Distinct())
                    }).ToList();
                }
            }
            catch (Exception ex)
            {
                // Only the message is kept, so the UI is updated after the context has been
                // disposed.
                error = ex.Message;
            }

            // On failure the cache and grid are emptied and the total is reset. The empty-state
            // text is hidden, so only the error shows.
            if (error != null)
            {
                ErrorText.Text = Localization.Strings.FrmListe_LoadError + error;
                _allItems = new List<VenteListItemVM>();
                VentesGrid.ItemsSource = null;
                EmptyText.Visibility = Visibility.Collapsed;
                TotalText.Text = "0.000";
                return;
            }

            _allItems = result ?? new List<VenteListItemVM>();
            // The total covers every loaded row, not only the filtered ones. For example, 10.1234
            // and 5.5 give 15.6234, which is shown as 15.623.
            total = _allItems.Sum(i => i.NetAPayer);
            TotalText.Text = decimal.Round(total, 3).ToString("0.000");

            // Exactly five rows in admin mode means the cap may have cut rows off, so the note
            // appears. The note also appears if exactly five such sales exist.
            if (_isAdminLimit && _allItems.Count == 5)
            {
                LimitNote.Text = Localization.Strings.FrmListe_LimitNote;
            }

            ApplyFilter();
        }

        private void ApplyFilter()
        {
            // The null check lets this run even when FilterBox is not yet assigned; a missing or
            // blank term shows every cached row.
            string term = FilterBox != null ? (FilterBox.Text ?? string.Empty).Trim() : string.Empty;

            List<VenteListItemVM> filtered;
            if (string.IsNullOrEmpty(term))
            {
                filtered = _allItems;
            }
            else
            {
                // This is a case-insensitive substring match on the code or the client name. For
                // example, "abc" matches the code "V-ABC1".
                filtered = _allItems.Where(it =>
                    (!string.IsNullOrEmpty(it.Code) && it.Code.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0) ||
                    (!string.IsNullOrEmpty(it.ClientNom) && it.ClientNom.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0)
                ).ToList();
            }

            VentesGrid.ItemsSource = filtered;
            // The empty-state text shows both when nothing was loaded and when the filter matches
            // nothing.
            EmptyText.Visibility = filtered.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        private void FilterBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            ApplyFilter();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void VentesGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var sel = VentesGrid.SelectedItem as VenteListItemVM;
            if (sel == null)
            {
                SelectionBanner.Visibility = Visibility.Collapsed;
                OpenButton.IsEnabled = false;
                return;
            }
            SelectionInfo.Text = Localization.Strings.FrmListe_SelectedPrefix + sel.Code + "  —  " + sel.ClientNom
                + "  —  " + sel.NbLignes.ToString() + Localization.Strings.FrmListe_SelectedLines + Localization.Strings.FrmListe_SelectedNet + sel.NetAPayer.ToString("0.000") + Localization.Strings.FrmListe_SelectedSuffix;
            SelectionBanner.Visibility = Visibility.Visible;
            OpenButton.IsEnabled = true;
        }

        private void VentesGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicks on a header or on empty grid space have no DataGridRow ancestor and do
            // nothing.
            var row = FindAncestor<DataGridRow>(e.OriginalSource as DependencyObject);
            if (row == null)
            {
                return;
            }
            OpenSelected();
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            OpenSelected();
        }

        /// <summary>
        /// The button and the row double-click share this method. The list reloads only when the
        /// cancellation dialog returns true, so closing it any other way leaves the grid unchanged.
        /// </summary>
        private void OpenSelected()
        {
            var sel = VentesGrid.SelectedItem as VenteListItemVM;
            if (sel == null)
            {
                ErrorText.Text = Localization.Strings.FrmListe_SelectFirst;
                return;
            }
            var win = new AnnulationWindow(sel.Id);
            win.Owner = this;
            var ok = win.ShowDialog();
            if (ok == true)
            {
                // Annulation changed state -> refresh.
                Reload();
            }
        }

        /// <summary>
        /// Walks up the visual tree from the clicked element, the element itself included, and
        /// returns the first T it finds, or null at the root.
        /// </summary>
        private static T FindAncestor<T>(DependencyObject current) where T : DependencyObject
        {
            while (current != null)
            {
                var t = current as T;
                if (t != null)
                {
                    return t;
                }
                current = System.Windows.Media.VisualTreeHelper.GetParent(current);
            }
            return null;
        }
    }
}
