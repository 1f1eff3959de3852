/*
 * A WPF dialog for cancelling a sale in full or in part, after an admin check. It loads a sale by
 * code, or by id which is first resolved to a code, and shows its articles and payments as
 * checkable, editable rows. Row PropertyChanged events keep the adjustment total and the apply
 * button up to date. The loaded VenteView in _venteView is what the service receives, so the
 * grid's choices are copied into it just before VenteService.AnnulerVente runs. Each load and each
 * execution opens its own short-lived database context, and on success the dialog closes with
 * DialogResult true.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Caisse.Desktop.Localization;
using Telrilor.Models;

namespace Telrilor.Caisse.Desktop.Views.Modales
{
    public partial class AnnulationWindow : Window
    {
        /// <summary>
        /// Rows are rebuilt from the loaded sale on every LoadVente call and cleared first, so they
        /// never mix two sales.
        /// </summary>
        public ObservableCollection<ArticleRow> Articles { get; } = new ObservableCollection<ArticleRow>();
        public ObservableCollection<PaiementRow> Paiements { get; } = new ObservableCollection<PaiementRow>();

        /// <summary>
        /// Holds the sale shown by the last successful load, or null. Every action checks it first,
        /// and the service is given this object rather than the grid rows.
        /// </summary>
        private VenteView _venteView;

        public AnnulationWindow()
        {
            InitializeComponent();

            ArticlesGrid.ItemsSource = Articles;
            PaiementsItems.ItemsSource = Paiements;

            // Focus goes to the code box only once the window is shown, since the control cannot
            // take focus before that.
            Loaded += (_, __) => CodeBox.Focus();
        }

        /// <summary>
        /// Constructeur avec pré-chargement direct par id de vente.
        /// Masque le panel de recherche de code et charge la vente immédiatement au Loaded.
        /// </summary>
        public AnnulationWindow(int venteId)
        {
            InitializeComponent();

            ArticlesGrid.ItemsSource = Articles;
            PaiementsItems.ItemsSource = Paiements;

            // When opened by id, the search panel is hidden, so this window can only ever show the
            // sale it was given.
            CodeSearchPanel.Visibility = Visibility.Collapsed;

            // Only the code is looked up here; loading then goes through LoadVente so that the
            // same state checks and row building apply. A database error or an unknown id leaves
            // the window empty with a message.
            Loaded += (_, __) =>
            {
                string code = null;
                string errDb = null;
                try
                {
                    using (var db = AppDbContextFactory.Create())
                    {
                        code = db.Set<VENTE>().AsNoTracking()
                            .Where(v => v.id == venteId)
                            .Select(v => v.code)
                            .FirstOrDefault();
                    }
                }
                catch (Exception ex) { errDb = ex.Message; }

                if (errDb != null) { ErrorText.Text = Strings.Annulation_ErreurChargement + errDb; return; }
                if (code == null) { ErrorText.Text = string.Format(Strings.Annulation_VenteIntrouvable, venteId); return; }

                LoadVente(code);
            };
        }

        private void CodeBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                LoadVente(CodeBox.Text);
            }
        }

        private void Load_Click(object sender, RoutedEventArgs e) => LoadVente(CodeBox.Text);

        /// <summary>
        /// Resets the window to its empty state before any lookup, so a failed or empty search
        /// never leaves a previous sale's rows or enabled buttons behind.
        /// </summary>
        private void LoadVente(string code)
        {
            ErrorText.Text = string.Empty;
            VenteInfoBox.Visibility = Visibility.Collapsed;
            Articles.Clear();
            Paiements.Clear();
            _venteView = null;
            ApplyModificationsButton.IsEnabled = false;
            CancelSaleButton.IsEnabled = false;
            ToggleAllButton.IsEnabled = false;
            // Runs while the rows are empty, so the adjustment shows 0.000 until a sale is loaded.
            UpdateAjustement();

            if (string.IsNullOrWhiteSpace(code))
            {
                ErrorText.Text = Strings.Annulation_SaisirCode;
                return;
            }

            // Surrounding spaces are removed before the exact-match query on code.
            code = code.Trim();
            VenteView venteView = null;
            string err = null;

            try
            {
                using (var db = AppDbContextFactory.Create())
                {
                    var user = new DesktopCurrentUser();
                    var paramService = new ParametreService(db);
                    var codes = new CodeService(db);
                    var stock = new StockService(db, user, paramService, codes);
                    var creances = new CreanceService(db, user);
                    var venteService = new VenteService(db, user, stock, creances, codes);

                    // Products, payments, tier and the journal's caisse are loaded in the same
                    // untracked query as the sale, before LoadVenteView receives it.
                    var vente = db.Set<VENTE>().AsNoTracking()
                        .Include(v => v.Articles.Select(a => a.PRODUIT))
                        .Include(v => v.PAIEMENTs)
                        .Include(v => v.TIER)
                        .Include(v => v.JOURNAL.CAISSE)
                        .FirstOrDefault(v => v.code == code);

                    if (vente != null)
                    {
                        // A state of 2 or 3 is refused with its own message; any other state value
                        // loads the view.
                        if (vente.state == 2) { err = Strings.Annulation_DejaAnnulee; }
                        else if (vente.state == 3) { err = Strings.Annulation_VenteEnAttente; }
                        else
                        {
                            venteView = venteService.LoadVenteView(vente);
                        }
                    }
                }
            }
            catch (Exception ex) { err = ex.Message; }

            if (err != null) { ErrorText.Text = Strings.Annulation_ErreurPrefix + err; return; }
            // Reaching here with no error and no view means no sale matched the code.
            if (venteView == null) { ErrorText.Text = string.Format(Strings.Annulation_AucuneVenteCode, code); return; }

            _venteView = venteView;
            VenteHeaderText.Text = string.Format(Strings.Annulation_VenteHeaderFormat, venteView.code, venteView.nom);
            VenteSubText.Text = string.Format(Strings.Annulation_VenteSubFormat,
                venteView.Date, venteView.netApayer, venteView.Articles.Count, venteView.Payements.Count);
            VenteInfoBox.Visibility = Visibility.Visible;

            // Every article row starts unchecked with its new quantity equal to the sold quantity,
            // so nothing counts as reduced until the user edits it.
            foreach (var a in venteView.Articles)
            {
                var row = new ArticleRow
                {
                    Id = a.id, Libelle = a.libelle, Quantite = a.quantite,
                    Prix = a.prix, Montant = a.montant, Chk = false
                };
                // InitNewQuantite writes the backing fields without raising events, and it runs
                // before the handler is attached.
                row.InitNewQuantite(a.quantite);
                row.PropertyChanged += Row_PropertyChanged;
                Articles.Add(row);
            }

            foreach (var p in venteView.Payements)
            {
                var row = new PaiementRow { Id = p.id, Mode = p.mode, Avance = p.avance, Chk = false };
                row.PropertyChanged += Row_PropertyChanged;
                Paiements.Add(row);
            }

            // Full cancellation and toggling are available as soon as a sale is loaded. The apply
            // button stays off until RefreshApplyButtonState finds a change.
            CancelSaleButton.IsEnabled = true;
            ToggleAllButton.IsEnabled = true;
            RefreshApplyButtonState();
            UpdateAjustement();
        }

        private void Row_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only selection and quantity changes trigger a recompute; notifications for other
            // property names are ignored.
            if (e.PropertyName == nameof(ArticleRow.Chk) ||
                e.PropertyName == nameof(PaiementRow.Chk) ||
                e.PropertyName == nameof(ArticleRow.NewQuantite) ||
                e.PropertyName == nameof(ArticleRow.NewQuantiteText))
            {
                UpdateAjustement();
                RefreshApplyButtonState();
            }
        }

        /// <summary>
        /// Amount refunded on checked non-Caisse payments, minus the full amount of returned lines,
        /// minus the prorated amount of reduced lines, rounded to 3 decimals. Example: a checked
        /// card payment of 50, a checked line of 10, and an unchecked line of 30 for qty 3 cut to 1
        /// (30*2/3 = 20) give 50-10-20 = 20.000. Checked Caisse payments add nothing.
        /// </summary>
        private decimal CurrentAjustement
        {
            get
            {
                decimal toReturn = Articles.Where(a => a.Chk).Sum(a => a.Montant);
                // The Quantite > 0 condition keeps the proration from dividing by zero.
                decimal toDeduct = Articles.Where(a => !a.Chk && a.HasValidNewQuantite && a.NewQuantite < a.Quantite && a.Quantite > 0)
                                           .Sum(a => a.Montant * (a.Quantite - a.NewQuantite) / a.Quantite);
                decimal toRefund = Paiements.Where(p => p.Chk && !string.Equals((p.Mode ?? string.Empty).Trim(), "Caisse", StringComparison.OrdinalIgnoreCase)).Sum(p => p.Avance);
                
                return decimal.Round(toRefund - toReturn - toDeduct, 3);
            }
        }

        private void UpdateAjustement()
        {
            AjustementText.Text = CurrentAjustement.ToString("0.000");
        }

        /// <summary>
        /// Checks every unchecked article in grid order and shows only the first problem: invalid
        /// text, a quantity above the one sold, or a quantity of zero or less. Checked lines are
        /// skipped because the whole line is returned whatever its quantity. With no problem, the
        /// error text is cleared and the button is enabled if any line is checked or reduced, or
        /// any payment is checked.
        /// </summary>
        private void RefreshApplyButtonState()
        {
            if (_venteView == null) { ApplyModificationsButton.IsEnabled = false; return; }

            string inlineErr = null;
            foreach (var a in Articles)
            {
                if (a.Chk) continue;
                if (!a.HasValidNewQuantite) { inlineErr = string.Format(Strings.Annulation_QteInvalide, a.Libelle, a.Quantite); break; }
                if (a.NewQuantite > a.Quantite) { inlineErr = string.Format(Strings.Annulation_QteDepasse, a.Libelle, a.NewQuantite, a.Quantite); break; }
                if (a.NewQuantite <= 0m) { inlineErr = string.Format(Strings.Annulation_QteNulle, a.Libelle); break; }
            }
            if (inlineErr != null)
            {
                ErrorText.Text = inlineErr;
                ApplyModificationsButton.IsEnabled = false;
                return;
            }

            bool anyCheckedArticle = Articles.Any(a => a.Chk);
            bool anyQtyReduced = Articles.Any(a => !a.Chk && a.HasValidNewQuantite && a.NewQuantite < a.Quantite);
            bool anyCheckedPayment = Paiements.Any(p => p.Chk);
            bool enabled = anyCheckedArticle || anyQtyReduced || anyCheckedPayment;

            ErrorText.Text = string.Empty;
            ApplyModificationsButton.IsEnabled = enabled;
        }

        private void ToggleAll_Click(object sender, RoutedEventArgs e)
        {
            // If all articles and all refundable payments are already checked, everything is
            // unchecked; otherwise everything is checked. With no articles and no refundable
            // payments, All is true, so the result is unchecking.
            bool toChecked = !(
                Articles.All(a => a.Chk) &&
                Paiements.Where(p => p.IsRefundable).All(p => p.Chk)
            );

            foreach (var a in Articles) a.Chk = toChecked;
            // Cash rows are never touched, so they keep whatever the user set.
            foreach (var p in Paiements.Where(p => p.IsRefundable)) p.Chk = toChecked;

            ToggleAllButton.Content = toChecked ? Strings.Annulation_DecocherTout : Strings.Annulation_CocherTout;

            // Each row change already recomputed through Row_PropertyChanged; this covers the case
            // where no row changed.
            UpdateAjustement();
            RefreshApplyButtonState();
        }

        private void CancelSale_Click(object sender, RoutedEventArgs e)
        {
            if (_venteView == null) return;

            // Full cancellation works from _venteView, not the grid, so any edits in the grid are
            // ignored here.
            int articleCount = _venteView.Articles.Count;
            int carteCount = _venteView.Payements.Count(p => !string.Equals((p.mode ?? "").Trim(), "Caisse", StringComparison.OrdinalIgnoreCase));
            // Non-Caisse payments minus the net amount due. Example: a card payment of 80, a cash
            // payment of 20 and netApayer 100 give 80-100 = -20.000.
            decimal ajust = decimal.Round(_venteView.Payements.Where(p => !string.Equals((p.mode ?? "").Trim(), "Caisse", StringComparison.OrdinalIgnoreCase)).Sum(p => p.avance) - _venteView.netApayer, 3);

            string detail = string.Format(Strings.Annulation_ConfirmAnnulationTotale,
                _venteView.code, articleCount, carteCount, ajust);

            // Refusing the confirmation or the admin check returns without changing anything.
            if (MessageBox.Show(this, detail, Strings.Annulation_AnnulationTotaleTitle,
                    MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                return;

            if (!AdminCheckWindow.RequireAdmin(this,
                    string.Format(Strings.Annulation_AdminReasonAnnulation, _venteView.code))) return;

            // Marks every article and only the non-Caisse payments for the service.
            foreach (var a in _venteView.Articles) a.chk = true;
            foreach (var p in _venteView.Payements)
                p.chk = !string.Equals((p.mode ?? "").Trim(), "Caisse", StringComparison.OrdinalIgnoreCase);

            ExecuteAnnulation(ajust, isFullCancellation: true);
        }

        private void ApplyModifications_Click(object sender, RoutedEventArgs e)
        {
            if (_venteView == null) return;

            int artChecked = Articles.Count(a => a.Chk);
            int artReduced = Articles.Count(a => !a.Chk && a.HasValidNewQuantite && a.NewQuantite < a.Quantite);
            int payChecked = Paiements.Count(p => p.Chk);
            // The adjustment is taken before the dialogs, so the confirmed value is the one sent
            // to the service.
            decimal ajust = CurrentAjustement;

            if (artChecked == 0 && artReduced == 0 && payChecked == 0)
            {
                ErrorText.Text = Strings.Annulation_AucuneModif;
                return;
            }

            // When any refundable payment exists, at least one payment must be checked. payChecked
            // also counts checked Caisse payments, so a checked cash row satisfies this rule.
            if (Paiements.Any(p => p.IsRefundable) && payChecked == 0)
            {
                ErrorText.Text = Strings.Annulation_SelectionnerCarte;
                return;
            }

            string detail = string.Format(Strings.Annulation_ConfirmModification,
                _venteView.code, artChecked, artReduced, payChecked, ajust);

            if (MessageBox.Show(this, detail, Strings.Annulation_ModificationTitle,
                    MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;

            if (!AdminCheckWindow.RequireAdmin(this,
                    string.Format(Strings.Annulation_AdminReasonModification, _venteView.code))) return;

            // Grid state is copied back into the VenteView by id just before the service call; a
            // view line with no matching row is left unchecked, and each line gets either its
            // reduced or its sold quantity.
            foreach (var av in _venteView.Articles)
            {
                var row = Articles.FirstOrDefault(r => r.Id == av.id);
                if (row == null) { av.chk = false; continue; }
                av.chk = row.Chk;

                // The sold quantity is written back when not reduced, so a retry after a failure
                // never sends an earlier reduction.
                av.quantite = !row.Chk && row.HasValidNewQuantite && row.NewQuantite < row.Quantite ? row.NewQuantite : row.Quantite;
            }

            foreach (var pv in _venteView.Payements)
            {
                var row = Paiements.FirstOrDefault(r => r.Id == pv.id);
                pv.chk = row != null && row.Chk;
            }

            ExecuteAnnulation(ajust, isFullCancellation: false);
        }

        private void ExecuteAnnulation(decimal ajust, bool isFullCancellation)
        {
            // Both actions are disabled while the service call runs, so a second click cannot
            // submit the same change again.
            ErrorText.Text = string.Empty;
            CancelSaleButton.IsEnabled = false;
            ApplyModificationsButton.IsEnabled = false;

            string error = null;

            try
            {
                using (var db = AppDbContextFactory.Create())
                {
                    var user = new DesktopCurrentUser();
                    var paramService = new ParametreService(db);
                    var codes = new CodeService(db);
                    var stock = new StockService(db, user, paramService, codes);
                    var creances = new CreanceService(db, user);
                    // The service chain is built on a fresh context for this one call; a failed
                    // result with no message falls back to a generic text.
                    var result = new VenteService(db, user, stock, creances, codes).AnnulerVente(_venteView, ajust);

                    if (!result.Success)
                        error = result.Message ?? Strings.Annulation_ErreurInconnue;
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }

            if (error != null)
            {
                // On failure the window stays open and both actions are re-enabled so the user can
                // correct and retry; the message is written after RefreshApplyButtonState, which
                // clears ErrorText.
                CancelSaleButton.IsEnabled = true;
                RefreshApplyButtonState();
                ErrorText.Text = (isFullCancellation ? Strings.Annulation_EchecAnnulation : Strings.Annulation_EchecModification) + error;
                return;
            }

            // The success message shows the ajust value passed in, which is the one shown in the
            // confirmation.
            var title = isFullCancellation ? Strings.Annulation_AnnulationEffectuee : Strings.Annulation_ModificationEffectuee;
            var body = isFullCancellation
                ? string.Format(Strings.Annulation_BodyAnnulation, _venteView.code, ajust)
                : string.Format(Strings.Annulation_BodyModification, _venteView.code, ajust);

            MessageBox.Show(this, body, title, MessageBoxButton.OK, MessageBoxImage.Information);
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Closing without a change reports false to the caller.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e) { DialogResult = false; Close(); }

        /// <summary>
        /// One grid line of the sale. Chk means the whole line is returned; NewQuantiteText holds
        /// the edited text, which is parsed into NewQuantite.
        /// </summary>
        public class ArticleRow : INotifyPropertyChanged
        {
            public int Id { get; set; }
            public string Libelle { get; set; }
            public decimal Quantite { get; set; }
            public decimal Prix { get; set; }
            public decimal Montant { get; set; }

            private bool _chk;
            public bool Chk
            {
                get => _chk;
                set { if (_chk != value) { _chk = value; Raise(); } }
            }

            private decimal _newQuantite;
            public decimal NewQuantite
            {
                get => _newQuantite;
                set { if (_newQuantite != value) { _newQuantite = value; Raise(); } }
            }

            private string _newQuantiteText;
            public string NewQuantiteText
            {
                get => _newQuantiteText;
                set
                {
                    // A valid positive parse sets the flag and then NewQuantite, so the handler
                    // fired by NewQuantite already sees the new flag. Invalid or non-positive text
                    // only clears the flag, and NewQuantite keeps its last valid value.
                    // HasValidNewQuantite raises no event itself; the final Raise for the text is
                    // what reaches the window in that case.
                    if (_newQuantiteText != value)
                    {
                        _newQuantiteText = value;
                        if (!string.IsNullOrWhiteSpace(value) && TryParseQty(value, out var q) && q > 0)
                        {
                            HasValidNewQuantite = true;
                            NewQuantite = q; // triggers Raise()
                        }
                        else
                        {
                            HasValidNewQuantite = false;
                        }
                        Raise();
                    }
                }
            }

            /// <summary>
            /// Starts true so a row whose quantity was never initialised still counts as valid.
            /// </summary>
            public bool HasValidNewQuantite { get; private set; } = true;

            internal void InitNewQuantite(decimal value)
            {
                _newQuantite = value;
                _newQuantiteText = value.ToString("0.###", CultureInfo.InvariantCulture);
                HasValidNewQuantite = true;
            }

            /// <summary>
            /// Commas become dots before an invariant parse, so "1,5" and "1.5" both give 1.5, and
            /// "1,000" gives 1.000, that is 1, rather than a thousand.
            /// </summary>
            private static bool TryParseQty(string raw, out decimal value)
            {
                if (string.IsNullOrWhiteSpace(raw))
                {
                    value = 0m;
                    return false;
                }
                return decimal.TryParse(raw.Trim().Replace(',', '.'),
                    NumberStyles.Number, CultureInfo.InvariantCulture, out value);
            }

            public event PropertyChangedEventHandler PropertyChanged;
            private void Raise([CallerMemberName] string name = null)
                => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// One payment line. A mode equal to "Caisse" after trimming, ignoring case, is cash; any
        /// other mode, including a null one, is refundable, and Hint picks its text the same way.
        /// </summary>
        public class PaiementRow : INotifyPropertyChanged
        {
            public int Id { get; set; }
            public string Mode { get; set; }
            public decimal Avance { get; set; }

            public bool IsCash
                => string.Equals((Mode ?? string.Empty).Trim(), "Caisse", StringComparison.OrdinalIgnoreCase);

            public bool IsRefundable => !IsCash;

            public string Hint => IsCash ? Strings.Annulation_HintEspece : Strings.Annulation_HintARembourser;

            private bool _chk;
            public bool Chk
            {
                get => _chk;
                set { if (_chk != value) { _chk = value; Raise(); } }
            }

            public event PropertyChangedEventHandler PropertyChanged;
            private void Raise([CallerMemberName] string name = null)
                => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
