/*
 * Runs the modal that opens a till session. The window shows a summary of the till's last journal
 * with state 1, checks the opening cash amount, and asks for an extra confirmation when the amount
 * is zero. On confirmation it first tries a catalogue pull that cannot block the opening, then
 * asks JournalService to open the session. The caller reads OpenedJournalId once the dialog
 * returns true.
 */
namespace Telrilor.Caisse.Desktop.Views.Modales;

using System;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Telrilor.BusinessLogic.Results;
using Telrilor.BusinessLogic.Services;
using Telrilor.BusinessLogic.Services.SyncServices;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Models;
using Localization = Telrilor.Caisse.Desktop.Localization;

/// <summary>
/// Modale d'ouverture de session : fond de caisse + confirmation sans fond +
/// synchro catalogue + ouverture. Le journal créé est
/// exposé via <see cref="OpenedJournalId"/> (null si annulé / échec).
/// </summary>
public partial class OuvertureSessionWindow : Window
{
    /// <summary>
    /// Till and user come from the caller and are passed unchanged to OpenSession.
    /// </summary>
    private readonly int _caisseId;
    private readonly string _userName;

    /// <summary>Identifiant du journal ouvert (null si la modale a été annulée).</summary>
    public int? OpenedJournalId { get; private set; }

    public OuvertureSessionWindow(int caisseId, string userName)
    {
        this.InitializeComponent();
        this._caisseId = caisseId;
        this._userName = userName;
        this.ContextText.Text = string.Format(Localization.Strings.Ouverture_ContextFormat, caisseId, userName);

        // The zero-amount check runs again on every keystroke.
        this.FondBox.TextChanged += (_, __) => this.UpdateNoCashConfirmVisibility();
        // Focus and the database read wait until the window is shown.
        this.Loaded += (_, __) => { this.FondBox.Focus(); this.LoadLastSession(); };
    }

    /// <summary>Recherche <c>FK_CAISSE = id AND state=1</c> ORDER BY id DESC + Z_NUMBER pour le bandeau d'info.</summary>
    private void LoadLastSession()
    {
        string? label = null, error = null;
        try
        {
            using var ctx = AppDbContextFactory.Create();
            // Read-only query that keeps the journal with the highest id among this till's
            // journals whose state is 1.
            var last = ctx.Set<JOURNAL>().AsNoTracking()
                          .Where(j => j.FK_CAISSE == this._caisseId && j.state == 1)
                          .OrderByDescending(j => j.id)
                          .FirstOrDefault();
            if (last == null)
            {
                label = Localization.Strings.Ouverture_AucuneSession;
            }
            else
            {
                // A journal with no closing time shows "-".
                var dateStr = last.FERMETURE?.ToString("dd/MM/yyyy HH:mm", System.Globalization.CultureInfo.CurrentCulture) ?? "-";
                // Example: till 3 with Z number 42 gives "Z03-000042".
                var zStr = last.Z_NUMBER.HasValue ? $"Z{this._caisseId:D2}-{last.Z_NUMBER.Value:D6}" : Localization.Strings.Ouverture_ZNonAttribue;
                var fondStr = (last.fond_de_caisse ?? 0m).ToString("0.000", System.Globalization.CultureInfo.CurrentCulture);
                label = string.Format(Localization.Strings.Ouverture_LastSessionFormat, last.id, dateStr, zStr, fondStr);
            }
        }
        catch (Exception ex) { error = ex.Message; }

        // The exception text is not shown here; only a generic "info unavailable" message appears.
        this.LastSessionText.Text = error != null ? Localization.Strings.Ouverture_InfoIndisponible : label;
    }

    /// <summary>Affiche le double-step de confirmation si le fond saisi vaut 0,000 €.</summary>
    private void UpdateNoCashConfirmVisibility()
    {
        // Editing the amount clears any earlier validation error.
        this.ErrorText.Text = string.Empty;
        // The checkbox appears only for an amount that parses to exactly zero.
        if (ModalHelpers.TryParseDecimal(this.FondBox.Text, out var value) && value == 0m)
        {
            this.ConfirmNoCashCheck.Visibility = Visibility.Visible;
        }
        else
        {
            this.ConfirmNoCashCheck.Visibility = Visibility.Collapsed;
            // Unchecking means that going from 0 to another value and back to 0 requires
            // confirming again.
            this.ConfirmNoCashCheck.IsChecked = false;
        }
    }

    /// <summary>Valide puis délègue : synchro catalogue best-effort + ouverture journal.</summary>
    private void Open_Click(object sender, RoutedEventArgs e)
    {
        this.ErrorText.Text = string.Empty;

        // Amounts that cannot be parsed and negative amounts are both rejected.
        if (!ModalHelpers.TryParseDecimal(this.FondBox.Text, out var fond) || fond < 0m)
        {
            this.ErrorText.Text = Localization.Strings.Ouverture_FondInvalide;
            this.FondBox.Focus();
            return;
        }
        // Zero is accepted only after the checkbox has been ticked.
        if (fond == 0m && this.ConfirmNoCashCheck.IsChecked != true)
        {
            this.ConfirmNoCashCheck.Visibility = Visibility.Visible;
            this.ErrorText.Text = Localization.Strings.Ouverture_CochezConfirmation;
            return;
        }

        // The button stays disabled through sync and opening to block a second submission. It is
        // re-enabled only when opening fails.
        this.OpenButton.IsEnabled = false;

        // Pull catalogue — best-effort. N'interrompt pas l'ouverture.
        try
        {
            using var cts = new CancellationTokenSource();
            // In connected mode the server URL is set; otherwise null is passed. The context
            // factory is passed either way.
            SyncServer.Use(AppMode.IsConnected ? AppMode.SyncServerUrl : null, AppDbContextFactory.Create);
            var pullResult = Pull.PullCatalog(cts.Token);
            // A null pull result is shown as "local catalogue".
            this.SyncInfoText.Text = pullResult?.Message ?? Localization.Strings.Ouverture_CatalogueLocal;
        }
        catch (OperationCanceledException)
        {
            this.SyncInfoText.Text = Localization.Strings.Ouverture_ServeurInjoignable;
        }
        catch (Exception ex)
        {
            this.SyncInfoText.Text = Localization.Strings.Ouverture_SyncIndisponible + " (" + ex.Message + ")";
        }

        // JournalService.OpenSession, synchrone.
        OperationResultLite? opResult = null;
        try
        {
            using (var ctx = AppDbContextFactory.Create())
            {
                var svc = new JournalService(ctx);
                var r = svc.OpenSession(this._caisseId, fond, this._userName);
                // JournalId is set only when the call succeeded and returned a journal.
                opResult = new OperationResultLite { Success = r.Success, Message = r.Message, JournalId = r.Success && r.Value != null ? r.Value.id : (int?)null };
            }
        }
        catch (Exception ex)
        {
            opResult = new OperationResultLite { Success = false, Message = ex.Message };
        }

        // On failure the window stays open, shows the message inline and in a warning box, and the
        // user can retry.
        if (opResult == null || !opResult.Success)
        {
            this.OpenButton.IsEnabled = true;
            this.ErrorText.Text = opResult?.Message ?? Localization.Strings.Ouverture_ErreurInconnue;
            MessageBox.Show(this.ErrorText.Text, Localization.Strings.Ouverture_Title, MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        // OpenedJournalId can still be null here if the call succeeded without returning a
        // journal.
        this.OpenedJournalId = opResult.JournalId;
        this.DialogResult = true;
        this.Close();
    }

    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
        // The caller sees false, and OpenedJournalId stays null.
        this.DialogResult = false;
        this.Close();
    }

    /// <summary>Résultat minimal côté UI (la couche logique renvoie déjà un OperationResult typé).</summary>
    private sealed class OperationResultLite
    {
        public bool Success { get; set; }
        public string? Message { get; set; }
        public int? JournalId { get; set; }
    }
}
