/*
 * Runs the modal that closes a cash journal. On load it reads the journal recap through
 * JournalService, the cash-variance threshold parameter and the count of this journal's sales in
 * state 3, then fills the summary. Each edit of the counted cash recomputes the variance and the
 * close button state. Cloture_Click checks the same conditions again, asks for admin approval and
 * a final yes, calls JournalService.Cloture, prints a Z report and pushes the journal for sync.
 * _recap and _cashAttendu, set during loading, are shared by the preview, the variance display and
 * the close.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using System.Windows;
using Telrilor.BusinessLogic.Results;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Devices;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Caisse.Desktop.Localization;
using Telrilor.BusinessLogic.Services.SyncServices;
using Telrilor.Models;
using System.Threading;

namespace Telrilor.Caisse.Desktop.Views.Modales
{
    public partial class ClotureSessionWindow : Window
    {
        private readonly int _journalId;
        private readonly string _userName;
        private readonly bool _isAdmin;
        /// <summary>
        /// Stays at 5 when the parameter is missing, blank, not a number or negative.
        /// </summary>
        private decimal _varianceThreshold = 5m;

        /// <summary>Recap (clé → string invariante) chargé pour cet Id_Journal. Réutilisé pour l'aperçu et l'impression.</summary>
        private Dictionary<string, string> _recap;
        private decimal _fond;
        private decimal _cashVentes;
        /// <summary>
        /// Expected drawer cash, fund plus cash sales: fund 100.000 and cash sales 250.500 give
        /// 350.500.
        /// </summary>
        private decimal _cashAttendu;
        /// <summary>
        /// Read once in Load; any value above zero blocks closing.
        /// </summary>
        private int _standByCount;
        /// <summary>
        /// True only after Load and PopulateUi both finish without an exception.
        /// </summary>
        private bool _loaded;

        public ClotureSessionWindow(int journalId, string userName, bool isAdmin)
        {
            InitializeComponent();
            _journalId = journalId;
            _userName = userName;
            _isAdmin = isAdmin;

            // Fires on every keystroke, so the variance and the button state follow the typed
            // text.
            CashCompteBox.TextChanged += (_, __) => OnReconciliationChanged();
            // Loading waits for Loaded, so the controls exist and ErrorText can show a failure.
            Loaded += (_, __) => Load();
        }

        private void Load()
        {
            ErrorText.Text = string.Empty;
            try
            {
                using (var db = AppDbContextFactory.Create())
                {
                    var journalService = new JournalService(db);
                    _recap = journalService.GetRecap(_journalId);

                    // Seuil d'alerte d'écart de caisse.
                    var thresholdParam = db.Set<PARAMETRE>().AsNoTracking()
                        .FirstOrDefault(p => p.cle == "CASH_VARIANCE_THRESHOLD");
                    // The comma becomes a dot, so "2,5" parses as 2.5 under the invariant culture;
                    // negative values are ignored.
                    if (thresholdParam != null
                        && !string.IsNullOrWhiteSpace(thresholdParam.valeur)
                        && decimal.TryParse(thresholdParam.valeur.Trim().Replace(',', '.'),
                            NumberStyles.Number, CultureInfo.InvariantCulture, out var t)
                        && t >= 0m)
                    {
                        _varianceThreshold = t;
                    }

                    // Sales of this journal with state 3; the count runs in the database.
                    _standByCount = db.Set<VENTE>().Count(v => v.fk_journal == _journalId && v.state == 3);
                }
            }
            catch (Exception ex)
            {
                // On a load failure, _loaded stays false, so the close button stays disabled:
                // the expected cash and the hold count were not read.
                ErrorText.Text = Strings.Cloture_ErreurChargement + ex.Message;
                UpdateClotureButtonState();
                return;
            }

            // PopulateUi is outside the try, so an exception there is not caught here and _loaded
            // stays false.
            PopulateUi();
            _loaded = true;
            UpdateClotureButtonState();
        }

        private void PopulateUi()
        {
            _fond = GetDec("FondDeCaisse");
            _cashVentes = GetDec("CashAmount");
            _cashAttendu = _fond + _cashVentes;

            var openDate = GetStr("Ouverture") ?? "-";
            // The opener falls back to the current user name when the recap has no UserOuverture
            // entry.
            HeaderText.Text = string.Format(Strings.Cloture_HeaderFormat, _journalId, GetStr("UserOuverture") ?? _userName, openDate);

            SaleCountText.Text = GetStr("SaleCount") ?? "0";
            SaleAmountText.Text = Money(GetDec("SaleAmount"));
            CanceledCountText.Text = GetStr("CanceledSaleCount") ?? "0";
            CanceledAmountText.Text = Money(GetDec("CanceledSaleAmount"));

            CashCountCell.Text = "—"; // pas de compteur "nb cash" dédié dans le recap
            CashAmountCell.Text = Money(_cashVentes);

            CheckCountCell.Text = GetStr("CheckCount") ?? "0";
            CheckAmountCell.Text = Money(GetDec("CheckAmount"));
            // The card count has no recap key either, so it shows a dash like the cash count.
            CardCountCell.Text = "—";
            CardAmountCell.Text = Money(GetDec("CardAmount"));
            CouponCountCell.Text = GetStr("CouponCount") ?? "0";
            CouponAmountCell.Text = Money(GetDec("CouponAmount"));
            CreditCountCell.Text = GetStr("CreditCount") ?? "0";
            CreditAmountCell.Text = Money(GetDec("CreditAmount"));

            FondText.Text = Money(_fond);
            CashVentesText.Text = Money(_cashVentes);
            CashAttenduText.Text = Money(_cashAttendu);

            // The warning is only ever shown, never hidden, since the count is not read again.
            if (_standByCount > 0)
            {
                StandByWarn.Visibility = Visibility.Visible;
                StandByWarnText.Text = string.Format(Strings.Cloture_StandByWarnFormat, _standByCount);
            }
        }

        private bool TryGetCompte(out decimal compte)
        {
            // A negative count is rejected even when it parses.
            return ModalHelpers.TryParseDecimal(CashCompteBox.Text, out compte) && compte >= 0m;
        }

        private void OnReconciliationChanged()
        {
            ErrorText.Text = string.Empty;

            // With no usable count, the variance display is reset and the close button is
            // disabled.
            if (!TryGetCompte(out var compte))
            {
                EcartText.Text = "—";
                EcartText.Foreground = (System.Windows.Media.Brush)FindResource("TelrilorInkBrush");
                VariancePanel.Visibility = Visibility.Collapsed;
                UpdateClotureButtonState();
                return;
            }

            // Counted minus expected: 345.000 against 350.500 gives -5.500.
            var ecart = compte - _cashAttendu;
            EcartText.Text = Money(ecart);

            // Compared on absolute value: -5.500 against threshold 5 is over, so red and the panel
            // appear; exactly 5 is not over.
            var overThreshold = Math.Abs(ecart) > _varianceThreshold;
            EcartText.Foreground = overThreshold
                ? System.Windows.Media.Brushes.Red
                : (System.Windows.Media.Brush)FindResource("BrandGreenBrush");
            VariancePanel.Visibility = overThreshold ? Visibility.Visible : Visibility.Collapsed;

            UpdateClotureButtonState();
        }

        /// <summary>
        /// The button is enabled only after loading has succeeded.
        /// </summary>
        private void UpdateClotureButtonState()
        {
            if (!_loaded)
            {
                ClotureButton.IsEnabled = false;
                return;
            }

            // L'écart de caisse ne bloque pas : il faut seulement un compte valide
            // et aucune vente en attente.
            var hasValidCompte = TryGetCompte(out _);
            // The variance plays no part here, only the count and the held sales.
            var standByClear = _standByCount == 0;
            ClotureButton.IsEnabled = hasValidCompte && standByClear;
        }

        private void PrintPreview_Click(object sender, RoutedEventArgs e)
        {
            if (_recap == null)
            {
                ErrorText.Text = Strings.Cloture_RecapIndisponible;
                return;
            }
            // A valid count is not required for the preview; the result of the parse is ignored.
            TryGetCompte(out var compte);
            var ecart = compte - _cashAttendu;
            // A warning appears only when printing fails with a non-empty message; otherwise a
            // failure passes silently.
            if (!ThermalPrinter.PrintZReport(_recap, compte, ecart, null, out var msg) && !string.IsNullOrEmpty(msg))
            {
                MessageBox.Show(Strings.Cloture_ImpressionImpossible + msg, Strings.Cloture_ApercuZTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void Cloture_Click(object sender, RoutedEventArgs e)
        {
            ErrorText.Text = string.Empty;

            // The handler repeats the checks itself rather than relying on the button being
            // disabled.
            if (_standByCount > 0)
            {
                ErrorText.Text = Strings.Cloture_BloqueeStandBy;
                return;
            }

            if (!TryGetCompte(out var compte))
            {
                ErrorText.Text = Strings.Cloture_SaisirCashCompte;
                CashCompteBox.Focus();
                return;
            }

            // Ecart de caisse : non bloquant. Il est calculé et transmis à la clôture.
            var ecart = compte - _cashAttendu;
            var commentaire = string.IsNullOrWhiteSpace(CommentaireBox.Text) ? null : CommentaireBox.Text.Trim();

            // A false return cancels the close before any confirmation or write.
            if (!AdminCheckWindow.RequireAdmin(this, Strings.Cloture_ConfirmAdminReason))
            {
                ErrorText.Text = Strings.Cloture_AnnuleeAdminRequis;
                return;
            }

            // Confirmation finale (irréversible).
            var confirm = MessageBox.Show(Strings.Cloture_ConfirmIrreversible,
                Strings.Cloture_Title, MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (confirm != MessageBoxResult.Yes) return;

            // Both buttons are disabled while closing; they are enabled again only on failure.
            ClotureButton.IsEnabled = false;
            PrintPreviewButton.IsEnabled = false;

            string error = null;
            Dictionary<string, string> recapAfter = null;
            try
            {
                using (var db = AppDbContextFactory.Create())
                {
                    var journalService = new JournalService(db);
                    // The counted cash, the variance and the trimmed comment (null when blank) are
                    // passed to the close.
                    OperationResult result = journalService.Cloture(_journalId, _userName, commentaire, compte, ecart);
                    if (!result.Success)
                    {
                        error = result.Message;
                    }
                    else
                    {
                        // The recap is read again after a successful close, so the Z report
                        // reflects the closed state.
                        recapAfter = journalService.GetRecap(_journalId);
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }

            // A failed result and an exception share this path: the buttons come back and the
            // message shows twice, inline and in a box.
            if (error != null)
            {
                ClotureButton.IsEnabled = true;
                PrintPreviewButton.IsEnabled = true;
                ErrorText.Text = Strings.Cloture_Echec + error;
                MessageBox.Show(ErrorText.Text, Strings.Cloture_Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Print the post-close recap.
            if (!ThermalPrinter.PrintZReport(recapAfter ?? _recap, compte, ecart, null, out var printMsg) && !string.IsNullOrEmpty(printMsg))
            {
                // The close has already succeeded here, so a printer problem is only a warning.
                MessageBox.Show(Strings.Cloture_OkImprimanteInjoignable + printMsg, Strings.Cloture_OkTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            // The sync server gets its URL only in connected mode, and null otherwise, with the
            // context factory as its source.
            SyncServer.Use(AppMode.IsConnected ? AppMode.SyncServerUrl : null, AppDbContextFactory.Create);
            // Push errors are swallowed, so the window still reports success; the default token
            // means no cancellation.
            try { Push.PushJournal(_journalId, default(CancellationToken)); } catch { }
            // True tells the caller the journal was closed.
            DialogResult = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private string GetStr(string key)
        {
            // Null when the recap is not loaded or the key is absent, so callers supply their own
            // defaults.
            return _recap != null && _recap.TryGetValue(key, out var value) ? value : null;
        }

        private decimal GetDec(string key)
        {
            var s = GetStr(key);
            if (string.IsNullOrWhiteSpace(s)) return 0m;
            // Parsed with the invariant culture to match the recap strings; blank or unparsable
            // values count as 0.
            return decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out var v) ? v : 0m;
        }

        private static string Money(decimal v)
        {
            // Three decimals in the user's culture: 350.5 shows as "350.500" or "350,500".
            return v.ToString("0.000", CultureInfo.CurrentCulture);
        }
    }
}
