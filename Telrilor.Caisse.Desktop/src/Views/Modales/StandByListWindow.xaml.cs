/*
 * Lists the sales of one journal that have state 3 and lets the user resume one or delete it.
 * Reload loads them through a new context into StandByItemVM rows cached in _allItems. ApplyFilter
 * narrows the cache by code, and UpdateSelectionUi runs after each reload, filter and selection
 * change so the buttons and banner match the selection. Resuming sets SelectedVenteId and closes
 * with DialogResult true, for the caller to read after ShowDialog. Deleting needs an admin check
 * and a confirmation, then calls VenteService.Delete, writes an audit entry and reloads.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using System.Data.Entity;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.BusinessLogic.Services;
using Telrilor.BusinessLogic.Abstractions;

namespace Telrilor.Caisse.Desktop.Views.Modales
{
    public partial class StandByListWindow : Window
    {
        /// <summary>
        /// Grid row. NbLignes counts articles whose state is not 2, and Comment is the sale's
        /// currentComment.
        /// </summary>
        public class StandByItemVM
        {
            public int Id { get; set; }
            public string Code { get; set; }
            public DateTime DateCreate { get; set; }
            public string ClientNom { get; set; }
            public int NbLignes { get; set; }
            public decimal NetAPayer { get; set; }
            public string Comment { get; set; }
        }
        private readonly int _journalId;
        /// <summary>
        /// Set only by ResumeSelected just before it closes with true, so it stays null when the
        /// dialog is cancelled.
        /// </summary>
        public int? SelectedVenteId { get; private set; }

        /// <summary>
        /// Loaded rows are cached so the filter can be reapplied without a new query.
        /// </summary>
        private List<StandByItemVM> _allItems = new List<StandByItemVM>();

        public StandByListWindow(int journalId)
        {
            InitializeComponent();
            _journalId = journalId;
            Loaded += (_, __) => Reload();
        }

        /// <summary>
        /// This runs synchronously on the UI thread. It loads every state 3 sale
        /// of the journal, newest first, then reapplies the current filter text.
        /// </summary>
        private void Reload()
        {
            ErrorText.Text = string.Empty;
            List<StandByItemVM> result = null;
            string error = null;
            try
            {
                using (var ctx = AppDbContextFactory.Create())
                {
                    // Both Includes are needed because the projection runs in memory after the
                    // first ToList, and TIER and Articles are not lazy-loaded: without them, TIER
                    // would be null and Articles empty.
                    result = ctx.Set<Models.VENTE>()
                        .Where(v => v.fk_journal == _journalId && v.state == 3)
                        .Include(v => v.TIER)
                        .Include(v => v.Articles)
                        .AsNoTracking()
                        .OrderByDescending(v => v.date_create)
                        .ToList()
                        .Select(v => new StandByItemVM
                        {
                            Id = v.id,
                            Code = v.code,
                            DateCreate = v.date_create,
                            ClientNom = v.TIER != null ? v.TIER.nom : Localization.Strings.StandBy_Passager,
                            NbLignes = v.Articles.Count(a => a.state != 2),
                            NetAPayer = v.netApayer,
                            Comment = v.currentComment
                        })
                        .ToList();
                }
            }
            catch (Exception ex)
            {
                // Only the message is kept; the UI is updated after the context has been disposed.
                error = ex.Message;
            }

            // The emptied grid is followed by UpdateSelectionUi, so Resume and Delete are disabled
            // after a failed load.
            if (error != null)
            {
                ErrorText.Text = Localization.Strings.StandBy_LoadError + error;
                _allItems = new List<StandByItemVM>();
                StandByGrid.ItemsSource = null;
                EmptyText.Visibility = Visibility.Collapsed;
                UpdateSelectionUi();
                return;
            }

            _allItems = result ?? new List<StandByItemVM>();
            ApplyFilter();
        }

        private void ApplyFilter()
        {
            // A blank term keeps every row. Otherwise only the code is matched, case-insensitively
            // and as a substring; client names are not searched.
            string term = FilterBox != null ? (FilterBox.Text ?? string.Empty).Trim() : string.Empty;
            List<StandByItemVM> filtered;
            if (string.IsNullOrEmpty(term))
            {
                filtered = _allItems;
            }
            else
            {
                filtered = _allItems.Where(it =>
                    (!string.IsNullOrEmpty(it.Code) && it.Code.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
            }
            StandByGrid.ItemsSource = filtered;
            EmptyText.Visibility = filtered.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            // Runs after rebinding so the buttons and banner match whatever selection the grid
            // keeps.
            UpdateSelectionUi();
        }

        private void FilterBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            ApplyFilter();
        }

        private void StandByGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateSelectionUi();
        }

        /// <summary>
        /// Both action buttons and the banner depend only on whether a row is selected.
        /// </summary>
        private void UpdateSelectionUi()
        {
            var sel = StandByGrid.SelectedItem as StandByItemVM;
            bool has = sel != null;
            ResumeButton.IsEnabled = has;
            DeleteButton.IsEnabled = has;
            SelectionBanner.Visibility = has ? Visibility.Visible : Visibility.Collapsed;
            if (has)
            {
                SelectionInfo.Text = Localization.Strings.StandBy_SelectedPrefix + sel.Code + "  —  " + sel.ClientNom
                    + "  —  " + sel.NbLignes.ToString()
                    + " " + (sel.NbLignes > 1 ? Localization.Strings.StandBy_LinesPlural : Localization.Strings.StandBy_LinesSingular)
                    + "  —  " + sel.NetAPayer.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture) + "." + Localization.Strings.StandBy_SelectedSuffix;
            }
        }

        private void Resume_Click(object sender, RoutedEventArgs e)
        {
            ResumeSelected();
        }

        /// <summary>
        /// The element that was hit is not checked: this acts on the current selection and shows
        /// the select-first message when there is none.
        /// </summary>
        private void StandByGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ResumeSelected();
        }

        private void ResumeSelected()
        {
            var sel = StandByGrid.SelectedItem as StandByItemVM;
            if (sel == null)
            {
                ErrorText.Text = Localization.Strings.StandBy_SelectFirst;
                return;
            }
            // The id is stored before DialogResult is set, because setting DialogResult closes the
            // window and the caller reads the id afterwards.
            SelectedVenteId = sel.Id;
            DialogResult = true;
            Close();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            var sel = StandByGrid.SelectedItem as StandByItemVM;
            if (sel == null)
            {
                ErrorText.Text = Localization.Strings.StandBy_SelectFirstDelete;
                return;
            }

            // Admin override — cancel of an attente needs the credential.
            if (!AdminCheckWindow.RequireAdmin(this, Localization.Strings.StandBy_AdminReason))
            {
                ErrorText.Text = Localization.Strings.StandBy_AdminRefused;
                return;
            }

            var confirm = MessageBox.Show(Localization.Strings.StandBy_DeleteConfirmPrefix + sel.Code + Localization.Strings.StandBy_DeleteConfirmSuffix,
                Localization.Strings.StandBy_ConfirmCaption, MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (confirm != MessageBoxResult.Yes)
            {
                return;
            }

            string error = null;
            try
            {
                // All services share the one context. StockService needs the parameter and code
                // services, and VenteService needs the stock, credit and code services.
                using (var ctx = AppDbContextFactory.Create())
                {
                    var user = new DesktopCurrentUser();
                    var paramService = new ParametreService(ctx);
                    var codeService = new CodeService(ctx);
                    var stockService = new StockService(ctx, user, paramService, codeService);
                    var creanceService = new CreanceService(ctx, user);
                    var venteService = new VenteService(ctx, user, stockService, creanceService, codeService);
                    var auditService = new AuditService(ctx);

                    var res = venteService.Delete(sel.Id);
                    // A failed result shows its message and skips the audit entry, so an entry is
                    // written only after a successful delete.
                    if (!res.Success)
                    {
                        error = res.Message;
                    }
                    else
                    {
                        auditService.Log(
                            "standby_canceled", "VENTE", sel.Id,
                            UserSession.UserName, UserSession.UserId,
                            "{\"code\":\"" + sel.Code + "\",\"net\":" + sel.NetAPayer.ToString(System.Globalization.CultureInfo.InvariantCulture) + "}"
                        );
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            if (error != null)
            {
                ErrorText.Text = Localization.Strings.StandBy_DeleteError + error;
                return;
            }
            // Reloads only on success, so the deleted sale drops out; on error the list is left as
            // it was.
            Reload();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing with false leaves SelectedVenteId null, so the caller resumes nothing.
            DialogResult = false;
            Close();
        }
    }
}
