/*
 * Drives the manager dashboard screen. It turns the chosen period (today, a date range, a month or
 * one cash session) into a DashboardFilter, reads KPIs, breakdowns, sessions and cash variances
 * through DashboardService, and copies them into bound collections. Each database call opens its
 * own short-lived context and runs synchronously. Changing the period kind or the selected session
 * triggers Refresh, while date edits wait for RefreshCommand. A second path drills into one
 * session: its sales load in pages of 50, and selecting a sale loads its detail lines. The loaded
 * data can then be exported to CSV files or printed as PDF reports.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using Telrilor.BusinessLogic.Dashboard;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Infrastructure;

namespace Telrilor.Caisse.Desktop.ViewModels
{
    /// <summary>
    /// Tableau de bord du gérant : indicateurs, répartitions, écarts de caisse,
    /// détail des ventes d'une session et exports CSV / PDF.
    /// </summary>
    public class DashboardViewModel : ViewModelBase
    {
        /// <summary>
        /// Numbers are formatted with the invariant culture, so the output does not depend on the
        /// machine's regional settings.
        /// </summary>
        private static readonly System.Globalization.CultureInfo Ci = System.Globalization.CultureInfo.InvariantCulture;

        /// <summary>
        /// Holds the sessions shown in the session picker, filled once by LoadSessions. ParSession
        /// is separate: it holds the per-period session rows from the snapshot.
        /// </summary>
        public ObservableCollection<SessionRow> Sessions { get; } = new ObservableCollection<SessionRow>();

        // ---- Colonne entité (client en comptoir, table en restauration) ------
        public bool IsTableMode { get; }
        /// <summary>
        /// IsComptoirMode and EntiteColTitle are derived from IsTableMode, which is fixed in the
        /// constructor, so they never change for the life of the view model.
        /// </summary>
        public bool IsComptoirMode => !IsTableMode;
        public string EntityAxisLabel { get; }
        public string EntiteColTitle => IsTableMode ? "Table" : "Client";

        // ---- Filtre de période -----------------------------------------------
        private DashboardPeriodKind _selectedPeriodKind;
        /// <summary>
        /// When SetProperty reports a change, the three mode flags are re-announced and the data
        /// reloads at once. In Custom or Month mode this uses whatever dates are already set.
        /// </summary>
        public DashboardPeriodKind SelectedPeriodKind
        {
            get => _selectedPeriodKind;
            set
            {
                if (SetProperty(ref _selectedPeriodKind, value))
                {
                    RaisePropertyChanged(nameof(IsCustom));
                    RaisePropertyChanged(nameof(IsMonth));
                    RaisePropertyChanged(nameof(IsSession));
                    Refresh();
                }
            }
        }

        public bool IsCustom => _selectedPeriodKind == DashboardPeriodKind.Custom;
        public bool IsMonth => _selectedPeriodKind == DashboardPeriodKind.Month;
        public bool IsSession => _selectedPeriodKind == DashboardPeriodKind.Session;

        /// <summary>
        /// These four bindable flags each map to one period kind. Setting one to false is ignored,
        /// so only the option set to true changes SelectedPeriodKind.
        /// </summary>
        public bool PeriodToday    { get => _selectedPeriodKind == DashboardPeriodKind.Today;   set { if (value) SelectedPeriodKind = DashboardPeriodKind.Today; } }
        public bool PeriodCustom   { get => _selectedPeriodKind == DashboardPeriodKind.Custom;  set { if (value) SelectedPeriodKind = DashboardPeriodKind.Custom; } }
        public bool PeriodMonth    { get => _selectedPeriodKind == DashboardPeriodKind.Month;   set { if (value) SelectedPeriodKind = DashboardPeriodKind.Month; } }
        public bool PeriodSession  { get => _selectedPeriodKind == DashboardPeriodKind.Session; set { if (value) SelectedPeriodKind = DashboardPeriodKind.Session; } }

        private DateTime _fromDate;
        /// <summary>
        /// Editing FromDate, ToDate or MonthDate does not reload anything. The new range is read by
        /// BuildFilter on the next Refresh.
        /// </summary>
        public DateTime FromDate { get => _fromDate; set => SetProperty(ref _fromDate, value); }

        private DateTime _toDate;
        public DateTime ToDate { get => _toDate; set => SetProperty(ref _toDate, value); }

        private DateTime _monthDate;
        /// <summary>Mois sélectionné : seuls l'année et le mois sont pris en compte.</summary>
        public DateTime MonthDate { get => _monthDate; set => SetProperty(ref _monthDate, value); }

        private SessionRow _selectedSession;
        public SessionRow SelectedSession
        {
            get => _selectedSession;
            set
            {
                // A new session triggers a reload only while the period kind is Session. In other
                // modes the choice is just remembered for later.
                if (SetProperty(ref _selectedSession, value) && _selectedPeriodKind == DashboardPeriodKind.Session)
                    Refresh();
            }
        }

        // ---- État ------------------------------------------------------------
        private bool _isLoading;
        /// <summary>
        /// True while Refresh runs. Refresh also uses it as a guard to drop calls made during a
        /// load.
        /// </summary>
        public bool IsLoading { get => _isLoading; set => SetProperty(ref _isLoading, value); }

        private bool _isEmpty;
        public bool IsEmpty { get => _isEmpty; set => SetProperty(ref _isEmpty, value); }

        private string _status;
        public string Status { get => _status; set => SetProperty(ref _status, value); }

        // ---- KPI -------------------------------------------------------------
        private DashboardKpis _kpis = new DashboardKpis();
        /// <summary>
        /// The text properties below read _kpis directly, so ApplySnapshot must announce each of
        /// them after replacing Kpis.
        /// </summary>
        public DashboardKpis Kpis { get => _kpis; set => SetProperty(ref _kpis, value); }

        /// <summary>
        /// Formats the encaissé amount and appends CaBasis when it is not empty. For example,
        /// 1250.5 with an empty basis gives "1250.500".
        /// </summary>
        public string CaText => Money(_kpis.CaEncaisse) + (string.IsNullOrEmpty(_kpis.CaBasis) ? "" : " " + _kpis.CaBasis);
        public string TicketsText => _kpis.Tickets.ToString(Ci);
        public string PanierMoyenText => Money(_kpis.PanierMoyen);
        /// <summary>
        /// Shows the count, then the amount. For example, 2 cancellations worth 15.5 give "2 ·
        /// 15.500".
        /// </summary>
        public string AnnulationsText => _kpis.AnnulationsCount + " · " + Money(_kpis.AnnulationsMontant);
        public string EnAttenteText => _kpis.EnAttenteCount + " · " + Money(_kpis.EnAttenteMontant);
        public string TablesServiesText => _kpis.TablesServies.ToString(Ci);
        public string PanierMoyenTableText => Money(_kpis.PanierMoyenTable);
        public string TablesOuvertesText => _kpis.TablesOuvertes.ToString(Ci);

        // ---- Collections ------------------------------------------------------
        public ObservableCollection<RepartitionRow> ParProduit { get; } = new ObservableCollection<RepartitionRow>();
        public ObservableCollection<RepartitionRow> ParFamille { get; } = new ObservableCollection<RepartitionRow>();
        public ObservableCollection<RepartitionRow> ParEntite { get; } = new ObservableCollection<RepartitionRow>();
        public ObservableCollection<PaymentModeRow> Paiements { get; } = new ObservableCollection<PaymentModeRow>();
        public ObservableCollection<FluxSlotRow> Flux { get; } = new ObservableCollection<FluxSlotRow>();

        // ---- Sessions + drill-down -------------------------------------------
        public ObservableCollection<SessionRow> ParSession { get; } = new ObservableCollection<SessionRow>();

        // Session sélectionnée dans la liste, ouverte par défaut dans le détail des ventes.
        private SessionRow _selectedSessionRow;
        /// <summary>
        /// The session highlighted in the list. ShowSessionSalesCommand falls back to it when no
        /// SessionRow is passed as parameter.
        /// </summary>
        public SessionRow SelectedSessionRow { get => _selectedSessionRow; set => SetProperty(ref _selectedSessionRow, value); }

        private SessionRow _drillSession;
        /// <summary>
        /// DrillTitle and HasDrill are announced on every assignment, even when SetProperty finds
        /// the value unchanged.
        /// </summary>
        public SessionRow DrillSession
        {
            get => _drillSession;
            set
            {
                SetProperty(ref _drillSession, value);
                RaisePropertyChanged(nameof(DrillTitle));
                RaisePropertyChanged(nameof(HasDrill));
            }
        }
        public bool HasDrill => _drillSession != null;
        /// <summary>
        /// For example, a session whose ZLabel is "Z12" gives "Ventes — Z12".
        /// </summary>
        public string DrillTitle => _drillSession != null ? "Ventes — " + _drillSession.ZLabel : "";

        /// <summary>
        /// Index of the next sales page to request. LoadSalesPage resets it to 0 and moves it
        /// forward only after a successful fetch.
        /// </summary>
        private int _salesPage;
        private bool _hasMoreSales;
        public ObservableCollection<VenteRow> SessionSales { get; } = new ObservableCollection<VenteRow>();

        private bool _isLoadingSales;
        public bool HasMoreSales { get => _hasMoreSales; set => SetProperty(ref _hasMoreSales, value); }
        public bool IsLoadingSales { get => _isLoadingSales; set => SetProperty(ref _isLoadingSales, value); }

        private int _salesTotal;
        /// <summary>
        /// For example, 50 rows loaded out of 130 gives "50 / 130". It is announced only after a
        /// page loads.
        /// </summary>
        public string SalesProgress => SessionSales.Count + " / " + _salesTotal;

        private VenteRow _selectedVente;
        public VenteRow SelectedVente
        {
            get => _selectedVente;
            // Selecting a sale loads its detail lines at once. Setting it to null only clears
            // them.
            set { if (SetProperty(ref _selectedVente, value)) LoadVenteDetails(); }
        }
        public ObservableCollection<VenteDetailRow> VenteDetails { get; } = new ObservableCollection<VenteDetailRow>();

        // ---- Écart de caisse -------------------------------------------------
        public ObservableCollection<CashVarianceRow> CashVariances { get; } = new ObservableCollection<CashVarianceRow>();
        /// <summary>
        /// Derived from the collection count, so ApplySnapshot raises it by hand after refilling
        /// CashVariances.
        /// </summary>
        public bool HasCashVariances => CashVariances.Count > 0;
        /// <summary>
        /// Has a private setter with no notification of its own. ApplySnapshot sets it and then
        /// raises the change itself.
        /// </summary>
        public string CashVariancesSummary { get; private set; }

        /// <summary>
        /// Both thresholds are copied into the service at each Refresh. Changing them has no effect
        /// until the next Refresh.
        /// </summary>
        public decimal SeuilSurveiller { get; set; } = 5m;
        public decimal SeuilAlerte { get; set; } = 20m;

        // ---- Barres ----------------------------------------------------------
        // Valeurs maximales servant d'échelle aux barres.
        private double _maxProduit = 1, _maxFamille = 1, _maxEntite = 1, _maxPaiement = 1, _maxFlux = 1;
        /// <summary>
        /// Each scale is set through MaxOf and is therefore always positive. It starts at 1 before
        /// the first load.
        /// </summary>
        public double MaxProduit { get => _maxProduit; set => SetProperty(ref _maxProduit, value); }
        public double MaxFamille { get => _maxFamille; set => SetProperty(ref _maxFamille, value); }
        public double MaxEntite { get => _maxEntite; set => SetProperty(ref _maxEntite, value); }
        public double MaxPaiement { get => _maxPaiement; set => SetProperty(ref _maxPaiement, value); }
        public double MaxFlux { get => _maxFlux; set => SetProperty(ref _maxFlux, value); }

        // ---- Commandes -------------------------------------------------------
        public RelayCommand RefreshCommand { get; }
        public RelayCommand LoadMoreSalesCommand { get; }
        public RelayCommand ExportCsvCommand { get; }
        public RelayCommand ExportPdfCommand { get; }
        public RelayCommand ShowSessionSalesCommand { get; }

        /// <summary>
        /// The backing fields are assigned directly rather than through the properties, so
        /// construction triggers no Refresh. Initialize must be called to load data.
        /// </summary>
        public DashboardViewModel()
        {
            IsTableMode = AppServiceMode.IsTable;
            EntityAxisLabel = IsTableMode ? "Table" : "Client";

            // The defaults are today for both ends of the custom range and the first day of the
            // current month for the month picker.
            var today = DateTime.Today;
            _fromDate = today;
            _toDate = today;
            _monthDate = new DateTime(today.Year, today.Month, 1);
            _selectedPeriodKind = DashboardPeriodKind.Today;

            RefreshCommand = new RelayCommand(_ => Refresh());
            // Loading more sales is allowed only when the last page reported more rows and no page
            // is loading.
            LoadMoreSalesCommand = new RelayCommand(_ => LoadSalesPage(false), _ => HasMoreSales && !IsLoadingSales);
            ExportCsvCommand = new RelayCommand(p => ExportCsv(p as string));
            ExportPdfCommand = new RelayCommand(p => ExportPdf(p as string));
            // If the command parameter is not a SessionRow, the highlighted list row is used
            // instead. OpenDrill ignores null.
            ShowSessionSalesCommand = new RelayCommand(p => OpenDrill(p as SessionRow ?? SelectedSessionRow));
        }

        /// <summary>
        /// Sessions are loaded before Refresh so that a first session is already selected if the
        /// view switches to Session mode.
        /// </summary>
        public void Initialize()
        {
            LoadSessions();
            Refresh();
        }

        // ==================== Chargements ====================

        /// <summary>
        /// Charge les 60 sessions les plus récentes pour le sélecteur de session
        /// et présélectionne la première.
        /// </summary>
        private void LoadSessions()
        {
            // A failure while reading sessions is swallowed and leaves the picker empty, with no
            // status message.
            List<SessionRow> loaded;
            try
            {
                using (var ctx = AppDbContextFactory.Create())
                {
                    loaded = new DashboardService(ctx).GetRecentSessions(60);
                }
            }
            catch
            {
                loaded = new List<SessionRow>();
            }

            Sessions.Clear();
            // A null result from the service is treated like an empty list.
            foreach (var s in loaded ?? new List<SessionRow>()) Sessions.Add(s);
            // Assigns the backing field rather than the property so that preselecting the first
            // session does not fire a second Refresh; Initialize calls Refresh right after this
            // method. The change is still announced so the picker shows the session.
            if (SelectedSession == null && Sessions.Count > 0) { _selectedSession = Sessions[0]; RaisePropertyChanged(nameof(SelectedSession)); }
        }

        /// <summary>
        /// Builds the date window for the current period kind. Each window ends on the last tick
        /// before the next day or month, so it includes the whole final day.
        /// </summary>
        private DashboardFilter BuildFilter()
        {
            var f = new DashboardFilter { Kind = _selectedPeriodKind };
            switch (_selectedPeriodKind)
            {
                case DashboardPeriodKind.Today:
                    f.From = DateTime.Today;
                    // For Today, From is midnight and To is 23:59:59.9999999 of the same day.
                    f.To = DateTime.Today.AddDays(1).AddTicks(-1);
                    break;
                case DashboardPeriodKind.Custom:
                    f.From = _fromDate.Date;
                    // Only the date parts are kept. A range from the 3rd to the 5th therefore
                    // covers the 3rd at midnight through the last tick of the 5th.
                    f.To = _toDate.Date.AddDays(1).AddTicks(-1);
                    break;
                case DashboardPeriodKind.Month:
                {
                    var start = new DateTime(_monthDate.Year, _monthDate.Month, 1);
                    f.From = start;
                    // A month date in mid-February gives From as the 1st of February and To as the
                    // last tick of the month's final day. AddMonths takes care of 28, 29, 30 or 31
                    // days.
                    f.To = start.AddMonths(1).AddTicks(-1);
                    break;
                }
                case DashboardPeriodKind.Session:
                    // Session mode sets JournalId and opens the dates to the whole DateTime range.
                    // This leaves the session id as the only narrowing value set here.
                    f.JournalId = _selectedSession?.JournalId;
                    f.From = DateTime.MinValue;
                    f.To = DateTime.MaxValue;
                    break;
            }
            return f;
        }

        public void Refresh()
        {
            // Calls made while a load is under way are dropped, not queued.
            if (IsLoading) return;
            // Without a selected session, Session mode only shows a prompt, and the collections
            // keep their previous contents.
            if (_selectedPeriodKind == DashboardPeriodKind.Session && _selectedSession == null)
            {
                Status = "Sélectionnez une session.";
                return;
            }
            IsLoading = true;
            Status = "Chargement…";

            var filter = BuildFilter();
            DashboardSnapshot snap = null;
            List<CashVarianceRow> variances = null;
            string error = null;
            try
            {
                using (var ctx = AppDbContextFactory.Create())
                {
                    // A new service is created per refresh, carrying the current thresholds. Both
                    // queries below share this context and the same filter.
                    var svc = new DashboardService(ctx)
                    {
                        SeuilSurveiller = SeuilSurveiller,
                        SeuilAlerte = SeuilAlerte
                    };
                    snap = svc.GetSnapshot(filter, IsTableMode);
                    variances = svc.GetCashVariances(filter);
                }
            }
            catch (Exception ex) { error = ex.GetBaseException().Message; }

            // On error the message of the innermost exception is shown, and every collection and
            // KPI keeps its previous values.
            if (error != null) { IsLoading = false; Status = "Erreur : " + error; return; }

            ApplySnapshot(snap, variances);
            IsLoading = false;
            // The status is set after ApplySnapshot because IsEmpty is only updated there.
            Status = IsEmpty ? "Aucune donnée sur la période." : "À jour.";
        }

        private void ApplySnapshot(DashboardSnapshot snap, List<CashVarianceRow> variances)
        {
            // The KPI text properties are computed from _kpis, so each one is re-announced once
            // Kpis has been replaced.
            Kpis = snap.Kpis;
            RaisePropertyChanged(nameof(CaText));
            RaisePropertyChanged(nameof(TicketsText));
            RaisePropertyChanged(nameof(PanierMoyenText));
            RaisePropertyChanged(nameof(AnnulationsText));
            RaisePropertyChanged(nameof(EnAttenteText));
            RaisePropertyChanged(nameof(TablesServiesText));
            RaisePropertyChanged(nameof(PanierMoyenTableText));
            RaisePropertyChanged(nameof(TablesOuvertesText));

            // The contents are replaced in place. The collections are get-only, so bindings keep
            // the same instances.
            Fill(ParProduit, snap.ParProduit);
            Fill(ParFamille, snap.ParFamille);
            Fill(ParEntite, snap.ParEntite);
            Fill(Paiements, snap.Paiements);
            Fill(Flux, snap.Flux);
            Fill(ParSession, snap.ParSession);
            // A null variance list clears the collection.
            Fill(CashVariances, variances ?? new List<CashVarianceRow>());

            // Amounts are converted to double and scaled against the largest value in each list.
            MaxProduit = MaxOf(snap.ParProduit.Select(r => (double)r.Montant));
            MaxFamille = MaxOf(snap.ParFamille.Select(r => (double)r.Montant));
            MaxEntite = MaxOf(snap.ParEntite.Select(r => (double)r.Montant));
            MaxPaiement = MaxOf(snap.Paiements.Select(r => (double)r.Montant));
            MaxFlux = MaxOf(snap.Flux.Select(r => (double)r.Montant));

            IsEmpty = snap.IsEmpty;

            // Anomalies are counted and the gaps summed over the same list used to fill
            // CashVariances.
            var anomalies = (variances ?? new List<CashVarianceRow>())
                .Count(v => v.Severity == CashSeverity.Anomalie);
            var ecartCumule = (variances ?? new List<CashVarianceRow>()).Sum(v => v.Ecart);
            // For example, 3 variance rows with 1 anomaly and gaps summing to -4.5 give "3
            // session(s) en écart · 1 anomalie(s) · cumul -4.500".
            CashVariancesSummary = CashVariances.Count == 0
                ? "Aucune session clôturée avec écart sur la période."
                : CashVariances.Count + " session(s) en écart · " + anomalies +
                  " anomalie(s) · cumul " + Money(ecartCumule);
            RaisePropertyChanged(nameof(CashVariancesSummary));
            RaisePropertyChanged(nameof(HasCashVariances));
        }

        /// <summary>
        /// Keeps the largest positive value and returns 1 when there is none. {12.5, 40} gives 40,
        /// while {0, -2} or an empty list gives 1.
        /// </summary>
        private static double MaxOf(IEnumerable<double> values)
        {
            double m = 0;
            foreach (var v in values) if (v > m) m = v;
            return m <= 0 ? 1 : m;
        }

        /// <summary>
        /// A null source simply leaves the target empty.
        /// </summary>
        private static void Fill<T>(ObservableCollection<T> target, IEnumerable<T> source)
        {
            target.Clear();
            if (source == null) return;
            foreach (var x in source) target.Add(x);
        }

        /// <summary>
        /// DrillSession is set first because LoadSalesPage reads it. Clearing VenteDetails and the
        /// selected sale drops the previous session's detail lines before the first page loads.
        /// </summary>
        private void OpenDrill(SessionRow s)
        {
            if (s == null) return;
            DrillSession = s;
            VenteDetails.Clear();
            SelectedVente = null;
            LoadSalesPage(true);
        }

        /// <summary>
        /// With reset, loading restarts from page 0 and clears the list. Without reset, a page is
        /// fetched only if the previous one reported more rows.
        /// </summary>
        public void LoadSalesPage(bool reset)
        {
            // No drill session or a page already loading makes the call a no-op.
            if (_drillSession == null || IsLoadingSales) return;
            if (reset) { _salesPage = 0; SessionSales.Clear(); }
            else if (!_hasMoreSales) return;

            IsLoadingSales = true;
            // The session id and page index are captured before the call, and the page size is
            // fixed at 50 rows.
            var sessionId = _drillSession.JournalId;
            var page = _salesPage;
            PagedResult<VenteRow> result = null;
            try
            {
                using (var ctx = AppDbContextFactory.Create())
                {
                    result = new DashboardService(ctx).GetSessionSales(sessionId, page, 50);
                }
            }
            catch (Exception ex) { result = null; Status = "Erreur : " + ex.Message; }

            // On failure nothing is appended and the page index is not advanced, so the next call
            // asks for the same page again.
            if (result != null)
            {
                foreach (var v in result.Items) SessionSales.Add(v);
                // _salesTotal has no notification of its own. SalesProgress is re-announced below
                // once both counts are updated.
                _salesTotal = result.Total;
                HasMoreSales = result.HasMore;
                _salesPage++;
                RaisePropertyChanged(nameof(SalesProgress));
            }
            // Reset on success and on failure alike, since the catch above does not rethrow.
            IsLoadingSales = false;
        }

        /// <summary>
        /// The previous lines are cleared first, so a failed load or a null selection leaves the
        /// detail list empty.
        /// </summary>
        private void LoadVenteDetails()
        {
            VenteDetails.Clear();
            if (_selectedVente == null) return;
            var venteId = _selectedVente.Id;
            List<VenteDetailRow> lines = null;
            try
            {
                using (var ctx = AppDbContextFactory.Create())
                {
                    lines = new DashboardService(ctx).GetVenteDetails(venteId);
                }
            }
            catch (Exception ex) { lines = null; Status = "Erreur : " + ex.Message; }
            foreach (var d in lines ?? new List<VenteDetailRow>()) VenteDetails.Add(d);
        }

        // ==================== Exports ====================

        private string AskPath(string defaultName, string filter)
        {
            // ShowDialog returns a nullable bool, and only an explicit true counts as confirmed.
            // Cancel and close both return null here, which callers treat as "do nothing".
            var dlg = new Microsoft.Win32.SaveFileDialog { FileName = defaultName, Filter = filter, AddExtension = true };
            return dlg.ShowDialog() == true ? dlg.FileName : null;
        }

        /// <summary>
        /// Local time as year, month, day, underscore, hour, minute, so exported file names sort
        /// chronologically.
        /// </summary>
        private string Stamp() => DateTime.Now.ToString("yyyyMMdd_HHmm");

        /// <summary>
        /// Dispatches on the command parameter. An unknown key does nothing, and any exception
        /// thrown by the writers is reported in Status.
        /// </summary>
        private void ExportCsv(string dataset)
        {
            try
            {
                switch (dataset)
                {
                    case "produit": ExportRepartitionCsv(ParProduit, "produits"); break;
                    case "famille": ExportRepartitionCsv(ParFamille, "familles"); break;
                    // The file name uses the entity column title in lower case plus "s", giving
                    // "tables" or "clients".
                    case "entite": ExportRepartitionCsv(ParEntite, EntiteColTitle.ToLowerInvariant() + "s"); break;
                    case "session": ExportSessionsCsv(); break;
                    case "variances": ExportVariancesCsv(); break;
                    case "ventes": ExportVentesCsv(); break;
                }
            }
            catch (Exception ex) { Status = "Échec export : " + ex.Message; }
        }

        private void ExportRepartitionCsv(IEnumerable<RepartitionRow> rows, string name)
        {
            var path = AskPath("telrilor_" + name + "_" + Stamp() + ".csv", "CSV (*.csv)|*.csv");
            if (path == null) return;
            // Writes the rows currently shown. The value returned by CsvExporter.Write is reported
            // as the number of lines.
            var n = CsvExporter.Write(path,
                new[] { "Libellé", "Quantité", "Montant", "Part %" },
                rows.ToList(),
                r => new[] { r.Label, CsvExporter.Num(r.Quantite), CsvExporter.Money(r.Montant), CsvExporter.Num(r.Part) });
            Status = "Export CSV : " + n + " lignes → " + path;
        }

        private void ExportSessionsCsv()
        {
            var path = AskPath("telrilor_sessions_" + Stamp() + ".csv", "CSV (*.csv)|*.csv");
            if (path == null) return;
            // Exports ParSession for the current period, not the picker list. Missing closing
            // time, counted cash or gap become empty cells.
            var n = CsvExporter.Write(path,
                new[] { "Z", "Ouverture", "Fermeture", "Opérateur", "CA", "Tickets", "Cash compté", "Écart", "Conforme" },
                ParSession.ToList(),
                s => new[]
                {
                    s.ZLabel,
                    s.Ouverture.ToString("dd/MM/yyyy HH:mm"),
                    s.Fermeture?.ToString("dd/MM/yyyy HH:mm") ?? "",
                    s.Operateur ?? "",
                    CsvExporter.Money(s.Ca),
                    s.Tickets.ToString(Ci),
                    s.CashCompte.HasValue ? CsvExporter.Money(s.CashCompte.Value) : "",
                    s.EcartCaisse.HasValue ? CsvExporter.Money(s.EcartCaisse.Value) : "",
                    s.CaisseNonConforme ? "NON" : "oui"
                });
            Status = "Export CSV : " + n + " sessions → " + path;
        }

        private void ExportVariancesCsv()
        {
            var path = AskPath("telrilor_ecarts_caisse_" + Stamp() + ".csv", "CSV (*.csv)|*.csv");
            if (path == null) return;
            // Exports the variance rows from the last refresh, with severity written as its French
            // label.
            var n = CsvExporter.Write(path,
                new[] { "Z", "Fermeture", "Opérateur", "Théorique", "Compté", "Écart", "Sévérité", "Commentaire" },
                CashVariances.ToList(),
                v => new[]
                {
                    v.ZLabel,
                    v.Fermeture?.ToString("dd/MM/yyyy HH:mm") ?? "",
                    v.Operateur ?? "",
                    CsvExporter.Money(v.Theorique),
                    CsvExporter.Money(v.Compte),
                    CsvExporter.Money(v.Ecart),
                    SeverityLabel(v.Severity),
                    v.Commentaire ?? ""
                });
            Status = "Export CSV : " + n + " écarts → " + path;
        }

        /// <summary>
        /// Unlike the on-screen list, all of the session's sales are fetched again here, so the
        /// file is not limited to the pages already loaded.
        /// </summary>
        private void ExportVentesCsv()
        {
            // Requires an open drill-down, because the session id and file name come from
            // DrillSession.
            if (_drillSession == null) { Status = "Ouvrez d'abord les ventes d'une session."; return; }
            var path = AskPath("telrilor_ventes_" + _drillSession.ZLabel + "_" + Stamp() + ".csv", "CSV (*.csv)|*.csv");
            if (path == null) return;
            var sessionId = _drillSession.JournalId;
            int n = 0;
            string err = null;
            try
            {
                List<VenteRow> all;
                using (var ctx = AppDbContextFactory.Create())
                {
                    all = new DashboardService(ctx).GetAllSessionSales(sessionId);
                }
                // The third column title follows the service mode (Table or Client). Null text
                // fields become empty cells.
                n = CsvExporter.Write(path,
                    new[] { "Code", "Date", EntiteColTitle, "Lignes", "Total", "Remise", "Net à payer", "État", "Paiements" },
                    all,
                    v => new[]
                    {
                        v.Code ?? "",
                        v.DateVente.ToString("dd/MM/yyyy HH:mm"),
                        v.ClientOuTable ?? "",
                        v.NbLignes.ToString(Ci),
                        CsvExporter.Money(v.Total),
                        CsvExporter.Money(v.Remise),
                        CsvExporter.Money(v.NetApayer),
                        v.EtatLabel ?? "",
                        v.Paiements ?? ""
                    });
            }
            catch (Exception ex) { err = ex.Message; }
            // Errors are caught here rather than in ExportCsv, so the status can tell failure
            // apart from the count of written rows.
            Status = err != null ? "Échec export : " + err : "Export CSV : " + n + " ventes → " + path;
        }

        /// <summary>
        /// Builds the title, header lines, columns and rows for the chosen dataset and passes them
        /// to PdfReportBuilder.Print.
        /// </summary>
        private void ExportPdf(string dataset)
        {
            try
            {
                // The signature line combines the print time with UserSession.UserName.
                var signature = "Édité le " + DateTime.Now.ToString("dd/MM/yyyy HH:mm") + " — " + UserSession.UserName;
                var period = "Période : " + PeriodLabel();

                // Status changes only when Print returns true. Keys other than the four handled
                // below print nothing and leave Status as it was.
                var done = false;
                switch (dataset)
                {
                    case "produit":
                        done = PdfReportBuilder.Print(
                            "Répartition par produit",
                            new[] { period, signature },
                            new[] { "Produit", "Quantité", "Montant", "Part %" },
                            ParProduit.Select(r => new[] { r.Label, CsvExporter.Num(r.Quantite), CsvExporter.Money(r.Montant), CsvExporter.Num(r.Part) + " %" }));
                        break;
                    case "entite":
                        // The entity report shows ticket counts (NbTickets) in its second column,
                        // where the CSV export shows quantities.
                        done = PdfReportBuilder.Print(
                            "Répartition par " + EntiteColTitle,
                            new[] { period, signature },
                            new[] { EntiteColTitle, "Tickets", "Montant", "Part %" },
                            ParEntite.Select(r => new[] { r.Label, r.NbTickets.ToString(Ci), CsvExporter.Money(r.Montant), CsvExporter.Num(r.Part) + " %" }));
                        break;
                    case "session":
                        done = PdfReportBuilder.Print(
                            "Répartition par session",
                            new[] { period, signature },
                            new[] { "Z", "Ouverture", "Opérateur", "CA", "Tickets", "Écart" },
                            ParSession.Select(s => new[]
                            {
                                s.ZLabel,
                                s.Ouverture.ToString("dd/MM HH:mm"),
                                s.Operateur ?? "",
                                CsvExporter.Money(s.Ca),
                                s.Tickets.ToString(Ci),
                                s.EcartCaisse.HasValue ? CsvExporter.Money(s.EcartCaisse.Value) : "—"
                            }));
                        break;
                    case "variances":
                        // The variance report adds a header line with both thresholds and a footer
                        // line for a manager's signature.
                        done = PdfReportBuilder.Print(
                            "Clôtures à caisse non conforme",
                            new[] { period, signature, "Seuils : surveiller > " + SeuilSurveiller + " · anomalie > " + SeuilAlerte },
                            new[] { "Z", "Fermeture", "Opérateur", "Théorique", "Compté", "Écart", "Sévérité", "Commentaire" },
                            CashVariances.Select(v => new[]
                            {
                                v.ZLabel,
                                v.Fermeture?.ToString("dd/MM/yyyy HH:mm") ?? "",
                                v.Operateur ?? "",
                                CsvExporter.Money(v.Theorique),
                                CsvExporter.Money(v.Compte),
                                CsvExporter.Money(v.Ecart),
                                SeverityLabel(v.Severity),
                                v.Commentaire ?? ""
                            }),
                            "Document d'audit — à archiver. Signature responsable : ____________________");
                        break;
                }
                // A false return from Print leaves the previous status untouched.
                if (done) Status = "Rapport PDF envoyé à l'impression.";
            }
            catch (Exception ex) { Status = "Échec PDF : " + ex.Message; }
        }

        /// <summary>
        /// Produces the period line shown on PDF reports. Any kind not listed returns an empty
        /// string.
        /// </summary>
        private string PeriodLabel()
        {
            switch (_selectedPeriodKind)
            {
                case DashboardPeriodKind.Today: return "Aujourd'hui (" + DateTime.Today.ToString("dd/MM/yyyy") + ")";
                case DashboardPeriodKind.Custom: return _fromDate.ToString("dd/MM/yyyy") + " → " + _toDate.ToString("dd/MM/yyyy");
                // The month name comes from the French culture, while the numeric dates above use
                // fixed dd/MM/yyyy patterns.
                case DashboardPeriodKind.Month: return _monthDate.ToString("MMMM yyyy", new System.Globalization.CultureInfo("fr-FR"));
                // With no selected session, the null label concatenates as empty, giving just
                // "Session ".
                case DashboardPeriodKind.Session: return "Session " + _selectedSession?.ZLabel;
            }
            return "";
        }

        /// <summary>
        /// Maps each severity to its French label. Any value not listed gives an empty string.
        /// </summary>
        public static string SeverityLabel(CashSeverity s)
        {
            switch (s)
            {
                case CashSeverity.Tolere: return "Toléré";
                case CashSeverity.Surveiller: return "À surveiller";
                case CashSeverity.Anomalie: return "Anomalie";
            }
            return "";
        }

        private static string Money(decimal v)
        {
            // Always three decimals with a dot and no thousands separator. For example, 12.5 gives
            // "12.500" and -4.5 gives "-4.500".
            return v.ToString("0.000", Ci);
        }
    }
}
