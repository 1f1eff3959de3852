/*
 * Shows the till's journal history and lets the user drill into one journal, reprint its Z report
 * or export the list. LoadJournals fills _journals once the window has loaded. That list backs
 * both the upper grid and the CSV export. Selecting a row fills the info line and reloads that
 * journal's sales. Reprinting and double-clicking go through the same checks on the selected row.
 * Every database read opens its own short-lived context, and every failure is reported in the
 * status line instead of being thrown.
 */
namespace Telrilor.Caisse.Desktop.Views.Journal;

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telrilor.BusinessLogic.Dashboard;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Devices;
using Telrilor.Caisse.Desktop.Infrastructure;
using Localization = Telrilor.Caisse.Desktop.Localization;

/// <summary>
/// "Consulter les journaux" — les N derniers journaux (Z) de la caisse avec
/// CA, tickets, écart; sélection → détail des ventes + bouton "Réimprimer le Z".
/// </summary>
public partial class JournalHistoryWindow : Window
{
    /// <summary>
    /// Invariant culture keeps "." as the decimal separator in amounts and ticket counts, whatever
    /// the Windows locale is.
    /// </summary>
    private static readonly System.Globalization.CultureInfo Ci = System.Globalization.CultureInfo.InvariantCulture;
    /// <summary>
    /// Starts empty, so an export before the first successful load, or after a failed one, reports
    /// that there is nothing to export.
    /// </summary>
    private List<SessionRow> _journals = new();

    public JournalHistoryWindow()
    {
        this.InitializeComponent();
        // Loading waits for Loaded, so the grids and status text exist before they are written to.
        Loaded += (_, __) => this.LoadJournals();
    }

    private void LoadJournals()
    {
        this.StatusText.Text = Localization.Strings.Journal_Loading;
        List<SessionRow>? rows = null; string? err = null;
        try
        {
            using var ctx = AppDbContextFactory.Create();
            var dash = new DashboardService(ctx);
            // Asks for at most 300 journals.
            rows = dash.GetJournalHistory(300);
        }
        catch (Exception ex) { err = ex.GetBaseException().Message; }
        // On error, _journals and the grid keep whatever they held before, and only the status
        // line changes.
        if (err != null) { this.StatusText.Text = Localization.Strings.Journal_Error + err; return; }
        this._journals = rows ?? new List<SessionRow>();
        this.JournalsGrid.ItemsSource = this._journals;
        this.StatusText.Text = this._journals.Count + Localization.Strings.Journal_CountSuffix;
    }

    private void JournalsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var s = this.JournalsGrid.SelectedItem as SessionRow;
        // A journal still open has no Z number, so reprinting stays disabled for it.
        this.ReprintButton.IsEnabled = s != null && s.ZNumber.HasValue;
        if (s == null)
        {
            this.InfoText.Text = Localization.Strings.Journal_SelectPrompt;
            this.SalesGrid.ItemsSource = null;
            return;
        }
        // Example: "Z … — operator …, CA 1250.000 — 37 tickets". The gap part appears only when a
        // gap was recorded, and the not-closed suffix appears only when there is no Z number.
        this.InfoText.Text = s.ZLabel + " — " + s.Operateur
            + Localization.Strings.Journal_InfoCa + Money(s.Ca)
            + " — " + s.Tickets + Localization.Strings.Journal_InfoTickets
            + (s.EcartCaisse.HasValue ? Localization.Strings.Journal_InfoEcart + Money(s.EcartCaisse.Value) : "")
            + (s.ZNumber.HasValue ? "" : Localization.Strings.Journal_InfoNotClosed);
        this.SalesTitle.Text = Localization.Strings.Journal_SalesTitlePrefix + s.ZLabel;
        // Each selection change reads the sales again from the database, with no caching.
        this.LoadSales(s.JournalId);
    }

    private void LoadSales(int journalId)
    {
        List<VenteRow> sales;
        try
        {
            using var ctx = AppDbContextFactory.Create();
            sales = new DashboardService(ctx).GetAllSessionSales(journalId);
        }
        catch (Exception ex) { sales = new List<VenteRow>(); this.StatusText.Text = Localization.Strings.Journal_Error + ex.GetBaseException().Message; }
        // A failure while reading sales shows an empty grid and the error in the status line.
        this.SalesGrid.ItemsSource = sales;
    }

    private void JournalsGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        // A double-click on a row goes through the same checks as the reprint button, so
        // double-clicking an open journal only shows the "not closed" message.
        this.ReprintZ_Click(sender, e);
    }

    private void ReprintZ_Click(object sender, RoutedEventArgs e)
    {
        var s = this.JournalsGrid.SelectedItem as SessionRow;
        if (s == null) { this.StatusText.Text = Localization.Strings.Journal_SelectJournal; return; }
        if (!s.ZNumber.HasValue) { this.StatusText.Text = Localization.Strings.Journal_NotClosedNoZ; return; }
        this.StatusText.Text = Localization.Strings.Journal_Reprinting;
        Dictionary<string, string>? recap = null;
        string? recapErr = null;
        try
        {
            using (var ctx = AppDbContextFactory.Create())
            {
                // The recap is read in its own context, and that context is disposed before
                // printing starts.
                recap = new JournalService(ctx).GetRecap(s.JournalId);
            }
        }
        catch (Exception ex)
        {
            recapErr = ex.GetBaseException().Message;
        }
        // If the recap cannot be read, nothing is printed.
        if (recapErr != null) { this.StatusText.Text = Localization.Strings.Journal_RecapError + recapErr; return; }
        // A missing counted cash amount or gap is printed as 0 rather than left out.
        decimal cashCompte = s.CashCompte ?? 0m;
        decimal ecart = s.EcartCaisse ?? 0m;
        var ok = ThermalPrinter.PrintZReport(recap, cashCompte, ecart, null, out var err);
        // When the printer gives no error text, the generic "unreachable" message is shown
        // instead.
        this.StatusText.Text = ok
            ? Localization.Strings.Journal_ReprintedPrefix + s.ZLabel + ")."
            : Localization.Strings.Journal_PrintFailed + (err ?? Localization.Strings.Journal_PrinterUnreachable) + ".";
    }

    private void ExportCsv_Click(object sender, RoutedEventArgs e)
    {
        if (this._journals.Count == 0) { this.StatusText.Text = Localization.Strings.Journal_NothingToExport; return; }
        // The suggested file name carries the local date and time down to the minute, so exports
        // made in different minutes do not overwrite each other.
        var dlg = new Microsoft.Win32.SaveFileDialog
        {
            FileName = "telrilor_journaux_" + DateTime.Now.ToString("yyyyMMdd_HHmm") + ".csv",
            Filter = "CSV (*.csv)|*.csv",
            AddExtension = true
        };
        if (dlg.ShowDialog() != true) return;
        try
        {
            // Each row array must keep the same order and length as the header array. Null closing
            // time, operator, cash or gap become empty cells. The "conforme" column is the inverse
            // of CaisseNonConforme.
            var exportedCount = CsvExporter.Write(dlg.FileName,
                new[] { Localization.Strings.Journal_ColZ, Localization.Strings.Journal_ColOuverture,
                        Localization.Strings.Journal_ColFermeture, Localization.Strings.Journal_ColOperateur,
                        Localization.Strings.Journal_ColCa, Localization.Strings.Journal_ColTickets,
                        Localization.Strings.Journal_CsvCashCompte, Localization.Strings.Journal_ColEcart,
                        Localization.Strings.Journal_ColEtat, Localization.Strings.Journal_CsvConforme },
                this._journals,
                j => new[] { j.ZLabel, j.Ouverture.ToString("dd/MM/yyyy HH:mm"),
                             j.Fermeture?.ToString("dd/MM/yyyy HH:mm") ?? "", j.Operateur ?? "",
                             CsvExporter.Money(j.Ca), j.Tickets.ToString(Ci),
                             j.CashCompte.HasValue ? CsvExporter.Money(j.CashCompte.Value) : "",
                             j.EcartCaisse.HasValue ? CsvExporter.Money(j.EcartCaisse.Value) : "",
                             j.EtatLabel, j.CaisseNonConforme ? Localization.Strings.Journal_CsvNon : Localization.Strings.Journal_CsvOui });
            this.StatusText.Text = Localization.Strings.Journal_ExportCsvDone + exportedCount + Localization.Strings.Journal_ExportCsvJournaux + dlg.FileName;
        }
        catch (Exception ex) { this.StatusText.Text = Localization.Strings.Journal_ExportFailed + ex.Message; }
    }

    private void Close_Click(object sender, RoutedEventArgs e) { this.Close(); }

    /// <summary>
    /// Always three decimals, for example 1234.5 becomes "1234.500".
    /// </summary>
    private static string Money(decimal v) => v.ToString("0.000", Ci);
}
