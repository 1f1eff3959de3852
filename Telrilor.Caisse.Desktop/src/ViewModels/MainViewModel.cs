/*
 * Drives the till screen. It loads the catalogue and settings, tracks whether this till has an
 * open session, and builds a cart of lines with a customer, a comment and a global discount that
 * becomes a saved, parked or resumed sale. Commands wired in the constructor call private methods
 * that change Lignes or Paiements and then call Recalculer, which renumbers the lines and
 * recomputes every total, so any new code that edits the cart must end the same way. Selling needs
 * an open session, checked by CheckJour. In table service, _tableId ties the cart to a table until
 * the sale is paid or parked. Store and dialog errors go through Try and Erreur to a message box.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Devices;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Caisse.Desktop.Localization;
using Telrilor.Caisse.Desktop.Views.Modales;

namespace Telrilor.Caisse.Desktop.ViewModels
{
    /// <summary>
    /// The till: catalogue and settings, this till's open session, the cart (lines, customer, comment,
    /// global discount, totals, payments) and the sale it saves, parks or resumes.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// SetModeCommand parses its string parameter against these names, so a view must pass a
        /// member name spelled exactly as declared, and renaming a member breaks those bindings.
        /// </summary>
        public enum ProductPanelMode { Groupes, Raccourcis, Recherche }

        /// <summary>
        /// Title shared by every warning and confirmation box this view model opens.
        /// </summary>
        private const string Caption = "Caisse";

        /// <summary>
        /// The backing fields for the catalogue collections are replaced whole by ReloadCatalog,
        /// and the setters raise the change notices.
        /// </summary>
        private ObservableCollection<FamilleViewModel> _familles = new ObservableCollection<FamilleViewModel>();
        private ObservableCollection<ProductViewModel> _allProducts = new ObservableCollection<ProductViewModel>();
        private ObservableCollection<ProductViewModel> _shortcuts = new ObservableCollection<ProductViewModel>();
        private FamilleViewModel _selectedFamille;
        private ProductPanelMode _currentMode;
        /// <summary>
        /// The info line starts with the no-selection text until a search product is picked.
        /// </summary>
        private string _barcodeText, _searchText, _rechercheInfo = Strings.Recherche_NoSelection;
        private ProductViewModel _selectedSearchProduct;
        /// <summary>
        /// _showTables starts true in table service, so the tables view appears first instead of
        /// the cart.
        /// </summary>
        private bool _isJourOuvert, _showTables = AppServiceMode.IsTable;
        /// <summary>
        /// The cart starts on the Passager customer, and NouvelleVente resets it to that customer
        /// each time.
        /// </summary>
        private int _clientId = CaisseStore.Passager;
        private string _clientNom = Strings.FrmClients_Passager, _commentaire;
        /// <summary>
        /// _remisePct is the global discount in percent; the other five fields are outputs written
        /// only by Recalculer.
        /// </summary>
        private decimal _remisePct, _totalBrut, _totalRemise, _totalTva, _netAPayer, _resteAPayer;
        /// <summary>
        /// _venteEnAttenteId is the parked sale loaded in the cart, passed to the save so that the
        /// save replaces it; _tableId is the table whose order is in the cart.
        /// </summary>
        private int? _venteEnAttenteId, _tableId;
        private string _tableLibelle;

        public MainViewModel()
        {
            // The parameter arrives as an object. 'as int?' yields null for anything that is not a
            // boxed int, and AddItem then does nothing.
            AddItemCommand = new RelayCommand(p => AddItem(p as int?));
            ToggleShortcutCommand = new RelayCommand(p => ToggleShortcut(p as ProductViewModel), p => p is ProductViewModel);
            SetModeCommand = new RelayCommand(p => CurrentMode = (ProductPanelMode)Enum.Parse(typeof(ProductPanelMode), (string)p));
            SearchBarcodeCommand = new RelayCommand(_ => SearchBarcode());
            MoveToBeginningCommand = new RelayCommand(p => MoveToBeginning(p as ProductViewModel), p => p is ProductViewModel);
            SetColorCommand = new RelayCommand(p => SetColor(p as ProductViewModel), p => p is ProductViewModel);
            EditPriceCommand = new RelayCommand(p => EditPrice(p as ProductViewModel), p => p is ProductViewModel);
            // Increment and decrement both go through ChangeQuantite, which removes the line
            // instead of letting its quantity reach zero or below.
            IncrementCommand = new RelayCommand(p => ChangeQuantite(p as LigneVenteViewModel, 1m));
            DecrementCommand = new RelayCommand(p => ChangeQuantite(p as LigneVenteViewModel, -1m));
            EditLigneCommand = new RelayCommand(p => EditLigne(p as LigneVenteViewModel));
            // An empty cart is reset without asking; a cart with lines is dropped only after the
            // cashier confirms.
            NouveauCommand = new RelayCommand(_ => { if (Lignes.Count == 0 || Confirm("Abandonner le ticket en cours ?")) NouvelleVente(); });
            ForfaitCommand = new RelayCommand(_ => Forfait());
            PassagerCommand = new RelayCommand(_ => SetClient(CaisseStore.Passager, Strings.FrmClients_Passager));
            ClientCommand = new RelayCommand(_ => ChoisirClient());
            NotesCommand = new RelayCommand(_ => Notes());
            RemiseCommand = new RelayCommand(_ => Remise());
            AttenteCommand = new RelayCommand(_ => MettreEnAttente());
            StandByListCommand = new RelayCommand(_ => Reprendre());
            PayCommand = new RelayCommand(p => Payer(p as string));
            SelectTableCommand = new RelayCommand(p => SelectTable(p as TableCardViewModel));
            BackToTablesCommand = new RelayCommand(_ => RetourTables());

            // Load order: catalogue and settings first, then this till's open session, then the
            // tables when table service is on.
            ReloadCatalog();
            RefreshJournal();
            if (AppServiceMode.IsTable) LoadTables();
        }

        // ---- Catalogue and settings -------------------------------------------------------------

        public AppSettingsViewModel Settings { get; } = new AppSettingsViewModel();
        /// <summary>
        /// These setters raise change notices because ReloadCatalog swaps the collections whole
        /// instead of editing them.
        /// </summary>
        public ObservableCollection<FamilleViewModel> Familles { get => _familles; private set => SetProperty(ref _familles, value); }
        public ObservableCollection<ProductViewModel> AllProducts { get => _allProducts; private set => SetProperty(ref _allProducts, value); }
        public ObservableCollection<ProductViewModel> Shortcuts { get => _shortcuts; private set => SetProperty(ref _shortcuts, value); }

        /// <summary>
        /// Keeps the IsSelected flag on the selected family only: the old family is cleared before
        /// the new one is set.
        /// </summary>
        public FamilleViewModel SelectedFamille
        {
            get => _selectedFamille;
            set
            {
                if (_selectedFamille != null) _selectedFamille.IsSelected = false;
                SetProperty(ref _selectedFamille, value);
                if (value != null) value.IsSelected = true;
            }
        }

        /// <summary>
        /// Each assignment goes through SetProperty, so the view can switch panels on change
        /// notices.
        /// </summary>
        public ProductPanelMode CurrentMode { get => _currentMode; set => SetProperty(ref _currentMode, value); }

        /// <summary>Reads the settings, the tile colours and the catalogue again (after the catalogue or the shortcuts change).</summary>
        public void ReloadCatalog()
        {
            try
            {
                // Settings load first because the catalogue needs the tile colours and the
                // AuthorizeNegatif setting they return.
                var loader = new CatalogLoader();
                var colors = loader.LoadSettings(Settings);
                var cat = loader.LoadCatalog(colors, Settings.AuthorizeNegatif);
                // The selected family is remembered by id because the reload creates new
                // FamilleViewModel objects.
                int? famId = SelectedFamille?.Id;
                Familles = cat.Familles;
                AllProducts = cat.AllProducts;
                Shortcuts = cat.Shortcuts;
                // Falls back to the first family when the old one is gone; the result is null when
                // there are no families.
                SelectedFamille = Familles.FirstOrDefault(f => f.Id == famId) ?? Familles.FirstOrDefault();
                // Assigning the same text again reruns the search against the new AllProducts, so
                // the results refer to the reloaded product objects.
                SearchText = _searchText;
                // Settings such as PrixTTC may have changed, so the totals are recomputed. Cart
                // lines keep their own copied prices.
                Recalculer();
            }
            catch (Exception ex) { Erreur("Chargement du catalogue impossible : " + ex.Message); }
        }

        public ICommand SetModeCommand { get; }
        public ICommand ToggleShortcutCommand { get; }
        public ICommand MoveToBeginningCommand { get; }
        public ICommand SetColorCommand { get; }
        public ICommand EditPriceCommand { get; }

        private void ToggleShortcut(ProductViewModel p)
        {
            // The store is written first; the flag and the shortcut list change only when that
            // write succeeds.
            if (!Try(() => CaisseStore.SetRaccourci(p.Id, !p.IsShortcut))) return;
            p.IsShortcut = !p.IsShortcut;
            // Rebuilt in memory from AllProducts, with a higher Ordering first and then by name,
            // instead of a full reload.
            Shortcuts = new ObservableCollection<ProductViewModel>(AllProducts.Where(x => x.IsShortcut)
                .OrderByDescending(x => x.Ordering).ThenBy(x => x.Libelle));
        }

        private void MoveToBeginning(ProductViewModel p)
        {
            // A full reload picks up the new order from the store, since moving one product can
            // change where the others appear.
            if (Try(() => CaisseStore.PlacerEnPremier(p.Id))) ReloadCatalog();
        }

        private void SetColor(ProductViewModel p)
        {
            var w = new ColorPickerWindow(p.BackgroundColor);
            // The colour changes only when the dialog is accepted, a colour was picked and the
            // store write succeeds.
            if (Show(w) == true && w.SelectedHex != null && Try(() => CaisseStore.SetCouleur(p.Id, w.SelectedHex)))
                p.BackgroundColor = w.SelectedHex;
        }

        private void EditPrice(ProductViewModel p)
        {
            var w = new PriceEditWindow(p.Libelle, p.Prix);
            // The tile price changes only after the store accepts it; lines already in the cart
            // keep their old price.
            if (Show(w) == true && Try(() => CaisseStore.SetPrix(p.Id, w.NewPrix))) p.Prix = w.NewPrix;
        }

        // ---- Search ------------------------------------------------------------------------------

        public ObservableCollection<ProductViewModel> SearchResults { get; } = new ObservableCollection<ProductViewModel>();
        public ProductViewModel SelectedSearchProduct
        {
            get => _selectedSearchProduct;
            set
            {
                SetProperty(ref _selectedSearchProduct, value);
                // The info line follows the selection: the product name after a fixed prefix, or
                // the no-selection text.
                RechercheInfo = value == null ? Strings.Recherche_NoSelection : Strings.Recherche_ProductFoundPrefix + value.Libelle;
            }
        }
        public string RechercheInfo { get => _rechercheInfo; private set => SetProperty(ref _rechercheInfo, value); }
        public string BarcodeText { get => _barcodeText; set => SetProperty(ref _barcodeText, value); }

        public string SearchText
        {
            get => _searchText;
            set
            {
                // Results are rebuilt on every change of the text; a blank or whitespace text
                // leaves them empty.
                SetProperty(ref _searchText, value);
                SearchResults.Clear();
                if (string.IsNullOrWhiteSpace(value)) return;
                foreach (var p in AllProducts.Where(p => StringHelpers.ContainsCaseAndAccentInsensitive(p.Libelle, value)))
                    SearchResults.Add(p);
            }
        }

        public ICommand SearchBarcodeCommand { get; }

        /// <summary>A scanned or typed barcode adds its product to the cart at once.</summary>
        private void SearchBarcode()
        {
            // A null or blank box does nothing; surrounding spaces from a scanner are trimmed.
            var code = (BarcodeText ?? "").Trim();
            if (code.Length == 0) return;
            // The match ignores case but not other differences; if several products share a code,
            // the first in AllProducts wins.
            var p = AllProducts.FirstOrDefault(x => string.Equals(x.BarCode, code, StringComparison.OrdinalIgnoreCase));
            SelectedSearchProduct = p;
            // For an unknown code, the box keeps the code and the info line shows it so the
            // cashier can correct it.
            if (p == null) { RechercheInfo = Strings.Recherche_NoSelection + " (" + code + ")"; return; }
            // The box is cleared only on a match, ready for the next scan; AddItem still refuses
            // when no session is open.
            BarcodeText = "";
            AddItem(p.Id);
        }

        // ---- Session ------------------------------------------------------------------------------

        public int CaisseId { get; private set; }
        public int? JournalId { get; private set; }
        public bool IsJourOuvert { get => _isJourOuvert; private set => SetProperty(ref _isJourOuvert, value); }

        /// <summary>Reads this till's open session again (after a session is opened or closed).</summary>
        public void RefreshJournal()
        {
            try
            {
                // CaisseId is left as it was if this call throws.
                CaisseId = CaisseStore.CaisseId();
                JournalId = CaisseStore.JournalOuvert(CaisseId);
            }
            catch (Exception ex) { JournalId = null; Erreur(ex.Message); }
            // After a failure JournalId is null, so IsJourOuvert becomes false and CheckJour
            // blocks selling until a refresh succeeds.
            IsJourOuvert = JournalId != null;
        }

        private bool CheckJour()
        {
            // The gate for every sale action: it warns and returns false when no session is open.
            if (IsJourOuvert) return true;
            Erreur("Aucune session ouverte : ouvrez la caisse avant de vendre.");
            return false;
        }

        // ---- Tables (table service, filled by the table flow) ---------------------------------------

        public ObservableCollection<TableCardViewModel> Tables { get; } = new ObservableCollection<TableCardViewModel>();
        /// <summary>
        /// A settable property, unlike the other commands, which can only be read.
        /// </summary>
        public ICommand SelectTableCommand { get; set; }
        /// <summary>The tables view is shown instead of the panel and cart (table service, no table open).</summary>
        public bool ShowTables { get => _showTables; set => SetProperty(ref _showTables, value); }
        public ICommand BackToTablesCommand { get; }
        /// <summary>The table whose order is in the cart; null when no table is open.</summary>
        public string TableLibelle { get => _tableLibelle; private set => SetProperty(ref _tableLibelle, value); }
        /// <summary>
        /// The plan spans up to the rightmost column: with columns 0 to 4 in use, the width is 5 *
        /// CellW, and with no tables it is 0.
        /// </summary>
        public double PlanWidth => (Tables.Count == 0 ? 0 : Tables.Max(t => t.Col) + 1) * TableCardViewModel.CellW;
        /// <summary>
        /// Same rule for rows: the highest Row plus one, times CellH.
        /// </summary>
        public double PlanHeight => (Tables.Count == 0 ? 0 : Tables.Max(t => t.Row) + 1) * TableCardViewModel.CellH;

        /// <summary>Reads the tables and their open orders again; tables not placed on the plan take the free cells.</summary>
        public void LoadTables()
        {
            System.Collections.Generic.List<TableInfo> list = null;
            // If the read fails, the error is shown and Tables keeps its previous content.
            if (!Try(() => { using (var db = AppDbContextFactory.Create()) list = new TableService(db, new DesktopCurrentUser()).GetTables(); })) return;
            // The grid is at least 6 columns wide, or wider when a placed table sits further
            // right; cell is the next free cell index to try.
            int cols = Math.Max(6, list.Count == 0 ? 0 : list.Max(t => t.Col) + 1), cell = 0;
            // Placed tables reserve their cells, numbered row * cols + col. For example, with 6
            // columns, column 2 of row 1 is cell 8.
            var used = new System.Collections.Generic.HashSet<int>(list.Where(t => t.Col >= 0 && t.Row >= 0).Select(t => t.Row * cols + t.Col));
            Tables.Clear();
            foreach (var t in list)
            {
                int col = t.Col, row = t.Row;
                // A table not placed (-1) takes the lowest free cell, and used.Add both tests and
                // reserves it. For example, with cells 0 and 1 taken and 6 columns, it gets cell
                // 2: column 2, row 0.
                if (col < 0 || row < 0) { while (!used.Add(cell)) cell++; col = cell % cols; row = cell / cols; }
                Tables.Add(new TableCardViewModel
                {
                    TableId = t.Id, Libelle = t.Libelle, Col = col, Row = row, IsCounter = t.IsCounter,
                    IsOccupied = t.IsOccupied, Amount = t.Amount, ArticleCount = t.ArticleCount
                });
            }
            // PlanWidth and PlanHeight are computed properties, so their change is raised by hand
            // after Tables is refilled.
            RaisePropertyChanged(nameof(PlanWidth));
            RaisePropertyChanged(nameof(PlanHeight));
        }

        /// <summary>Opens the table's order in the cart: its parked sale when it has one, else an empty cart.</summary>
        private void SelectTable(TableCardViewModel t)
        {
            // There is no table action without an open session.
            if (t == null || !CheckJour()) return;
            int? venteId = null;
            // The card carries no sale id, so the tables are read again to find this table's
            // parked sale.
            if (!Try(() => { using (var db = AppDbContextFactory.Create()) venteId = new TableService(db, new DesktopCurrentUser()).GetTables().FirstOrDefault(x => x.Id == t.TableId)?.VenteId; })) return;
            // The cart is cleared even when the table has no order; Charger clears it again before
            // loading.
            NouvelleVente();
            // If loading the parked sale fails, the table is not opened and the tables view stays
            // shown.
            if (venteId != null && !Charger(venteId.Value)) return;
            // _tableId is set last, after the loading succeeded, so it passes into the sale that
            // is saved or parked next.
            _tableId = t.TableId;
            TableLibelle = t.Libelle;
            ShowTables = false;
        }

        /// <summary>Parks the order on its table, which stays open, and shows the tables again.</summary>
        private void RetourTables()
        {
            // An empty cart needs no parking, and the table is simply closed.
            if (Lignes.Count > 0)
            {
                MettreEnAttente();
                if (Lignes.Count > 0) return; // not parked: the cart is kept
            }
            // Reached with an empty cart or after a successful park.
            FermerTable();
        }

        private void FermerTable()
        {
            // NouvelleVente keeps _tableId, so the table link is cleared separately here.
            NouvelleVente();
            _tableId = null;
            TableLibelle = null;
            // The tables are reloaded so that the card shows the parked order or the freed table.
            LoadTables();
            ShowTables = true;
        }

        // ---- Cart -----------------------------------------------------------------------------------

        public ObservableCollection<LigneVenteViewModel> Lignes { get; } = new ObservableCollection<LigneVenteViewModel>();
        public ObservableCollection<PaiementViewModel> Paiements { get; } = new ObservableCollection<PaiementViewModel>();
        /// <summary>
        /// The setter is private, so only SetClient changes the customer.
        /// </summary>
        public int ClientId { get => _clientId; private set => SetProperty(ref _clientId, value); }
        public string ClientNom { get => _clientNom; private set => SetProperty(ref _clientNom, value); }
        public string Commentaire { get => _commentaire; private set => SetProperty(ref _commentaire, value); }
        public decimal TotalBrut { get => _totalBrut; private set => SetProperty(ref _totalBrut, value); }
        public decimal TotalRemise { get => _totalRemise; private set => SetProperty(ref _totalRemise, value); }
        public decimal TotalTva { get => _totalTva; private set => SetProperty(ref _totalTva, value); }
        /// <summary>
        /// NetAPayer is the sale total; ResteAPayer subtracts the payments already entered.
        /// </summary>
        public decimal NetAPayer { get => _netAPayer; private set => SetProperty(ref _netAPayer, value); }
        public decimal ResteAPayer { get => _resteAPayer; private set => SetProperty(ref _resteAPayer, value); }

        public ICommand AddItemCommand { get; }
        public ICommand IncrementCommand { get; }
        public ICommand DecrementCommand { get; }
        public ICommand EditLigneCommand { get; }
        public ICommand NouveauCommand { get; }
        public ICommand ForfaitCommand { get; }
        public ICommand PassagerCommand { get; }
        public ICommand ClientCommand { get; }
        public ICommand NotesCommand { get; }
        public ICommand RemiseCommand { get; }
        public ICommand AttenteCommand { get; }
        public ICommand StandByListCommand { get; }
        public ICommand PayCommand { get; }

        /// <summary>Adds one unit of the product (by id): to its plain line when there is one, else as a new line.</summary>
        private void AddItem(int? produitId)
        {
            // A null id or a closed session adds nothing.
            if (produitId == null || !CheckJour()) return;
            var p = AllProducts.FirstOrDefault(x => x.Id == produitId.Value);
            if (p == null) return;
            // Units merge only into a line with the same product, the same price and no line
            // discount, so a line whose price or discount was edited keeps its own values and the
            // new unit starts a fresh line.
            var ligne = Lignes.FirstOrDefault(l => l.FkProduit == p.Id && l.Prix == p.Prix && l.RemisePct == 0m);
            if (ligne != null) ligne.Quantite += 1m;
            else Lignes.Add(new LigneVenteViewModel { FkProduit = p.Id, Libelle = p.Libelle, Prix = p.Prix, Quantite = 1m, TvaPct = p.TvaPct });
            Recalculer();
        }

        private void ChangeQuantite(LigneVenteViewModel l, decimal delta)
        {
            if (l == null) return;
            // A step that would reach zero or below removes the line; for example, a quantity of
            // 0.5 with -1 removes it.
            if (l.Quantite + delta <= 0m) Lignes.Remove(l);
            else l.Quantite += delta;
            Recalculer();
        }

        private void EditLigne(LigneVenteViewModel l)
        {
            if (l == null) return;
            var w = new EditLigneWindow(l);
            // The dialog receives the line object itself. After OK, totals are recomputed and the
            // line is removed if deletion was asked.
            if (Show(w) != true) return;
            if (w.DeleteRequested) Lignes.Remove(l);
            Recalculer();
        }

        private void Forfait()
        {
            // The session is checked before the dialog opens, so no lump-sum line can be entered
            // while the till is closed.
            if (!CheckJour()) return;
            var w = new ForfaitWindow();
            if (Show(w) != true) return;
            int id = 0;
            // The store returns a product id for the lump-sum label, because a line needs a
            // product to be saved; if that call fails, nothing is added.
            if (!Try(() => id = CaisseStore.ProduitForfait(w.Libelle, UserSession.UserName))) return;
            // The price and TVA rate come from the dialog, not from the product.
            Lignes.Add(new LigneVenteViewModel { FkProduit = id, Libelle = w.Libelle, Prix = w.Prix, Quantite = 1m, TvaPct = w.TvaPct });
            Recalculer();
        }

        private void SetClient(int id, string nom)
        {
            ClientId = id;
            ClientNom = nom;
        }

        private void ChoisirClient()
        {
            var w = new FrmClientsWindow();
            // A cancelled dialog or one with no selection leaves the customer unchanged.
            if (Show(w) != true || w.SelectedClientId == null) return;
            if (w.ChosePassager) { SetClient(CaisseStore.Passager, Strings.FrmClients_Passager); return; }
            string nom = null;
            // The name is read from the store; if the read fails, the customer stays as it was.
            if (Try(() => nom = CaisseStore.NomClient(w.SelectedClientId.Value))) SetClient(w.SelectedClientId.Value, nom);
        }

        private void Notes()
        {
            var w = new NotesWindow(Commentaire);
            // The comment is replaced only when the dialog is accepted.
            if (Show(w) == true) Commentaire = w.Comment;
        }

        private void Remise()
        {
            var w = new RemiseGlobaleWindow();
            if (Show(w) != true) return;
            // Kept as a percent, and RemiseGlobale turns it into an amount from the current line
            // amounts, so the amount follows later line changes.
            _remisePct = w.RemisePct;
            Recalculer();
        }

        /// <summary>Line amounts and totals through VenteCalcul, as the saved sale computes them; the rest to pay after the payments.</summary>
        private void Recalculer()
        {
            int n = 0;
            foreach (var l in Lignes)
            {
                // Lines are numbered from 1 in cart order, again after each removal.
                l.Numero = ++n;
                l.Montant = VenteCalcul.MontantLigne(l.Prix, l.Quantite, l.RemisePct);
            }
            // Totals come from the line amounts and TVA rates, the global discount amount and
            // whether prices include tax, the same inputs the saved sale gets.
            var t = VenteCalcul.Totaux(Lignes.Select(l => (l.Montant, l.TvaPct)), RemiseGlobale(), Settings.PrixTTC);
            TotalBrut = t.Brut;
            TotalRemise = t.Remise;
            TotalTva = t.Tva;
            NetAPayer = t.Net;
            // This can go negative when the payments exceed the net, for example after a line is
            // removed; Payer treats zero or below as fully paid.
            ResteAPayer = t.Net - Paiements.Sum(p => p.Montant);
        }

        private decimal RemiseGlobale()
        {
            // For example, lines of 30.00 and 20.00 with a 10% discount give 50.00 * 10 / 100 =
            // 5.00, then passed through VenteCalcul.Arrondi.
            return VenteCalcul.Arrondi(Lignes.Sum(l => l.Montant) * _remisePct / 100m);
        }

        /// <summary>
        /// This resets the cart, the customer, the comment, the discount and the parked-sale link,
        /// but not _tableId.
        /// </summary>
        private void NouvelleVente()
        {
            Lignes.Clear();
            Paiements.Clear();
            SetClient(CaisseStore.Passager, Strings.FrmClients_Passager);
            Commentaire = null;
            _remisePct = 0m;
            _venteEnAttenteId = null;
            Recalculer();
        }

        // ---- Payment, park, resume ------------------------------------------------------------------

        private void Payer(string mode)
        {
            // No sale without a session or without lines.
            if (!CheckJour() || Lignes.Count == 0) return;
            // Lines taken off after a payment can leave nothing to pay: the sale is then settled as it stands.
            if (ResteAPayer <= 0m) { if (Paiements.Count > 0) Encaisser(); return; }
            // A credit sale needs a named customer, so the Passager customer is refused.
            if (mode == ModePaiement.Credit && ClientId == CaisseStore.Passager)
            {
                Erreur("Un paiement à crédit demande un client : choisissez-le d’abord.");
                return;
            }
            // The amount due is fixed before the dialog opens and given both to the window and to
            // CaisseStore.Paiement.
            decimal du = ResteAPayer;
            PaiementViewModel p;
            switch (mode)
            {
                case ModePaiement.Caisse:
                    var cash = new PayCashWindow(du);
                    if (Show(cash) != true) return;
                    // MontantSaisi is the amount the cashier typed; the store builds the payment
                    // from it and the amount due.
                    p = CaisseStore.Paiement(mode, du, cash.MontantSaisi);
                    break;
                case ModePaiement.Carte:
                    var carte = new PayCarteWindow(du);
                    if (Show(carte) != true) return;
                    p = CaisseStore.Paiement(mode, du, carte.MontantSaisi);
                    p.Compagnie = carte.Compagnie; p.NumCarte = carte.NumCarte; p.NumTransaction = carte.NumTransaction;
                    break;
                case ModePaiement.Cheque:
                    var cheque = new PayCheckWindow(du);
                    if (Show(cheque) != true) return;
                    p = CaisseStore.Paiement(mode, du, cheque.MontantSaisi);
                    p.NumCheque = cheque.NumCheque; p.Banque = cheque.Banque; p.Titulaire = cheque.Titulaire;
                    break;
                case ModePaiement.Coupon:
                    var coupon = new PayCouponWindow(du);
                    if (Show(coupon) != true) return;
                    p = CaisseStore.Paiement(mode, du, coupon.MontantSaisi);
                    p.NumCoupon = coupon.NumCoupon;
                    break;
                case ModePaiement.Credit:
                    var credit = new PayCreditWindow(du);
                    if (Show(credit) != true) return;
                    p = CaisseStore.Paiement(mode, du, credit.MontantSaisi);
                    break;
                // An unknown mode string does nothing.
                default: return;
            }
            // A partial payment stays in Paiements; the sale is settled once the payments cover
            // the net.
            Paiements.Add(p);
            Recalculer();
            if (ResteAPayer <= 0m) Encaisser();
        }

        /// <summary>Payments cover the net: the sale is saved, its ticket printed if PRINT_ON_PAY asks it, the drawer opened on cash, and a new sale starts.</summary>
        private void Encaisser()
        {
            // Saved as a final sale, not parked.
            var r = Enregistrer(false);
            // r is null when Enregistrer caught an exception and already showed it, so only a
            // returned failure is shown here. Paiements always holds at least one payment at this
            // point, because Payer calls Encaisser only after adding one or when some exist.
            if (r == null || !r.Success)
            {
                // The last payment is taken back so the cashier can pay again once the cause is fixed.
                Paiements.RemoveAt(Paiements.Count - 1);
                Recalculer();
                if (r != null) Erreur(r.Message);
                return;
            }
            string error, printer;
            // A print failure only warns, because the sale is already saved.
            if (ImpressionAuPaiement(out printer) && !ThermalPrinter.PrintTicket(r.Value.id, printer, out error))
                Erreur("Ticket non imprimé : " + error);
            // The drawer opens if any payment of the sale was cash, not only the last one.
            if (Paiements.Any(p => p.Mode == ModePaiement.Caisse))
                ThermalPrinter.OpenCashDrawer(null, out error);
            NouvelleVente();
            // NouvelleVente keeps _tableId, so FermerTable then clears it, reloads the tables and
            // shows them.
            if (_tableId != null) FermerTable(); // paid: the table is free again
        }

        /// <summary>
        /// PRINT_ON_PAY: blank, "0" or "false" prints no ticket; "1" or "true" prints on the configured
        /// printer; any other value names the printer (PrintTicket's printerName).
        /// </summary>
        private bool ImpressionAuPaiement(out string printer)
        {
            // For example, "Caisse2" names that printer, while "1" or "TRUE" gives a null printer,
            // which means the configured one.
            var v = (Settings.PrintOnPay ?? "").Trim();
            bool oui = v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase);
            printer = oui ? null : v;
            // Whether to print at all is decided by CaisseStore.ImpressionAuto on the trimmed
            // value; printer is only used when that returns true.
            return CaisseStore.ImpressionAuto(v);
        }

        private Telrilor.BusinessLogic.Results.OperationResult<Telrilor.Models.VENTE> Enregistrer(bool enAttente)
        {
            try
            {
                // Both callers pass CheckJour first, so JournalId has a value; _venteEnAttenteId
                // lets the store replace the parked copy.
                var saisie = CaisseStore.Saisie(JournalId ?? 0, ClientId, Commentaire, RemiseGlobale(), Settings.PrixTTC,
                    Lignes, Paiements, enAttente, _venteEnAttenteId);
                // The table link goes with the sale, both when parking and when paying.
                saisie.TableId = _tableId;
                return CaisseStore.Enregistrer(saisie);
            }
            catch (Exception ex) { Erreur(ex.Message); return null; }
        }

        private void MettreEnAttente()
        {
            if (!CheckJour() || Lignes.Count == 0) return;
            // Parking is refused once payments are entered, because they belong to a sale being
            // settled.
            if (Paiements.Count > 0) { Erreur("Des paiements sont déjà saisis : terminez l’encaissement."); return; }
            var r = Enregistrer(true);
            // null means the error was already shown; the cart is kept in both failure cases.
            if (r == null) return;
            if (!r.Success) { Erreur(r.Message); return; }
            // Parked successfully: the cart is cleared, which lets RetourTables tell success by an
            // empty Lignes.
            NouvelleVente();
        }

        /// <summary>Opens the parked sales; the one chosen comes back into the cart and replaces its parked copy when saved.</summary>
        private void Reprendre()
        {
            if (!CheckJour()) return;
            // JournalId has a value here because CheckJour passed.
            var w = new StandByListWindow(JournalId.Value);
            if (Show(w) != true || w.SelectedVenteId == null) return;
            // Asked only after a sale was chosen, so cancelling the list never touches the cart.
            if (Lignes.Count > 0 && !Confirm("Abandonner le ticket en cours pour reprendre la vente en attente ?")) return;
            Charger(w.SelectedVenteId.Value);
        }

        /// <summary>Loads a parked sale into the cart; saving it replaces its parked copy.</summary>
        private bool Charger(int venteId)
        {
            Telrilor.Models.VENTE v = null;
            // A failed read or a missing sale leaves the cart untouched and returns false.
            if (!Try(() => v = CaisseStore.ChargerVente(venteId)) || v == null) return false;
            // Cleared only after the sale was read, so a failed load keeps the current cart.
            NouvelleVente();
            foreach (var a in v.Articles)
                Lignes.Add(new LigneVenteViewModel
                {
                    FkProduit = a.FK_PRODUIT, Libelle = a.PRODUIT?.libelle, Prix = a.prix, Quantite = a.quantite,
                    RemisePct = a.remise ?? 0m, TvaPct = a.tva ?? 0m
                });
            // The customer name falls back to the Passager label when the sale has no TIER loaded.
            SetClient(v.FK_CLIENT, v.TIER?.nom ?? Strings.FrmClients_Passager);
            Commentaire = v.currentComment;
            // The percent is rebuilt from the saved discount amount: a discount of 5 on a total of
            // 50 gives 5 * 100 / 50 = 10%. A zero total gives 0 instead of a division by zero.
            _remisePct = v.total == 0m ? 0m : (v.remise ?? 0m) * 100m / v.total;
            // Set after NouvelleVente, which clears it, so the next save replaces this parked
            // sale.
            _venteEnAttenteId = v.id;
            Recalculer();
            return true;
        }

        // ---- Helpers ----------------------------------------------------------------------------------

        private static bool? Show(Window w)
        {
            // The owner is set only when the main window exists, is loaded and is not the dialog
            // itself.
            var main = Application.Current?.MainWindow;
            if (main != null && main != w && main.IsLoaded) w.Owner = main;
            // Callers treat any result other than true as a cancel.
            return w.ShowDialog();
        }

        private static bool Try(Action action)
        {
            // Any exception is shown and turned into false; callers stop on false and skip the
            // state change that would follow.
            try { action(); return true; }
            catch (Exception ex) { Erreur(ex.Message); return false; }
        }

        private static void Erreur(string message)
        {
            // Every error is shown as a modal warning with the shared caption, so the caller waits
            // until it is closed.
            MessageBox.Show(message, Caption, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        private static bool Confirm(string message)
        {
            // Only an explicit Yes counts as consent; closing the box counts as No.
            return MessageBox.Show(message, Caption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }
    }
}
