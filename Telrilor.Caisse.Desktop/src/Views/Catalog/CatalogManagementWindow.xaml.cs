/*
 * Builds a WPF window for managing catalogue data: products plus six reference tables, each with
 * its own grid and edit fields. Each Load method opens its own short-lived DbContext, turns the
 * query into a list and binds it to a grid. Products are also cached in a field so the search box
 * can filter them in memory. Every write goes through RunWrite, which opens a fresh context, hands
 * a CatalogService to the caller's lambda and reports the OperationResult. Each handler reloads
 * its own grid only when RunWrite returns true.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telrilor.BusinessLogic.Results;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Caisse.Desktop.Localization;
using Telrilor.Models;

namespace Telrilor.Caisse.Desktop.Views.Catalog
{
    /// <summary>Gestion du catalogue : produits + référentiels (familles, sous-familles, unités, natures, marques, TVA).</summary>
    public partial class CatalogManagementWindow : Window
    {
        /// <summary>
        /// Set once in the constructor from AppMode.IsConnected; RunWrite checks it before any
        /// write, and it is passed on to ProduitEditWindow.
        /// </summary>
        private readonly bool _readOnly;
        /// <summary>
        /// Result of the last LoadProduits call. ApplyProduitFilter filters this list rather than
        /// querying again, so a search reflects the database only as of the last load or refresh.
        /// </summary>
        private List<PRODUIT> _allProduits = new List<PRODUIT>();

        public CatalogManagementWindow()
        {
            InitializeComponent();
            // When AppMode.IsConnected is true the window still loads every grid, but RunWrite
            // refuses every write.
            _readOnly = AppMode.IsConnected;
            if (_readOnly)
            {
                StatusText.Text = Strings.CatalogMgmt_ReadOnlyStatus;
            }
            // Each loader runs ToList inside its own context, so the grids keep rows that were
            // read before that context was disposed.
            LoadProduits();
            LoadFamilles();
            LoadSousFamilles();
            LoadUnites();
            LoadNatures();
            LoadMarques();
            LoadTvas();
        }

        /// <summary>Exécute une écriture via <see cref="CatalogService"/> et affiche le résultat.</summary>
        private bool RunWrite(Func<CatalogService, OperationResult> action)
        {
            // This check runs before any context is opened, so in read-only mode nothing reaches
            // the database and the caller gets false.
            if (_readOnly)
            {
                MessageBox.Show(Strings.CatalogMgmt_EditForbidden, Strings.CatalogMgmt_Caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            try
            {
                // A new context per write means the service never works with the entities bound to
                // the grids; handlers pass ids or freshly built entities instead.
                using (DbContext ctx = AppDbContextFactory.Create())
                {
                    var svc = new Telrilor.BusinessLogic.Services.CatalogService(ctx, new DesktopCurrentUser(), false);
                    OperationResult r = action(svc);
                    // The service message is shown in the status bar whether the operation
                    // succeeded or not; a failure also raises a warning box.
                    StatusText.Text = r.Message;
                    if (!r.Success)
                    {
                        MessageBox.Show(r.Message, Strings.CatalogMgmt_Caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    return r.Success;
                }
            }
            catch (Exception ex)
            {
                // Any exception, whether from creating the context or from the service, is shown
                // as an error and reported as failure, so callers skip their reload; StatusText
                // keeps its previous text.
                MessageBox.Show(ex.Message, Strings.CatalogMgmt_Caption, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        // ------------------- Produits -------------------
        private void LoadProduits()
        {
            using (DbContext ctx = AppDbContextFactory.Create())
            {
                int marchandiseType = 2;
                // Only rows whose type_produit equals 2 are kept, sorted by libelle; ToList runs
                // the query before the context is disposed.
                _allProduits = ctx.Set<PRODUIT>().Where(p => p.type_produit == marchandiseType).OrderBy(p => p.libelle).ToList();
            }
            ApplyProduitFilter();
        }

        private void ApplyProduitFilter()
        {
            // The query is trimmed and lower-cased, so "  CoCa " becomes "coca" and matches any
            // libelle or bar code containing that text, whatever its case.
            string q = (ProduitSearch.Text ?? "").Trim().ToLowerInvariant();
            // An empty query binds the cached list itself; otherwise a new filtered list is built,
            // with null libelle or bar_code treated as empty.
            ProduitGrid.ItemsSource = string.IsNullOrEmpty(q)
                ? _allProduits
                : _allProduits.Where(p => (p.libelle ?? "").ToLowerInvariant().Contains(q) ||
                                          (p.bar_code ?? "").ToLowerInvariant().Contains(q)).ToList();
        }

        private void ProduitSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            ApplyProduitFilter();
        }

        private void ProduitRefresh_Click(object sender, RoutedEventArgs e)
        {
            LoadProduits();
        }

        private void ProduitNew_Click(object sender, RoutedEventArgs e)
        {
            // A null id opens the editor for a new product; the grid is reloaded only when the
            // dialog ends with DialogResult true.
            var win = new ProduitEditWindow(null, _readOnly) { Owner = this };
            if (win.ShowDialog() == true)
            {
                LoadProduits();
            }
        }

        private void ProduitEdit_Click(object sender, RoutedEventArgs e)
        {
            // With no product selected the click does nothing.
            if (!(ProduitGrid.SelectedItem is PRODUIT p))
            {
                return;
            }
            var win = new ProduitEditWindow(p.id, _readOnly) { Owner = this };
            if (win.ShowDialog() == true)
            {
                LoadProduits();
            }
        }

        private void ProduitToggleActive_Click(object sender, RoutedEventArgs e)
        {
            if (!(ProduitGrid.SelectedItem is PRODUIT p))
            {
                return;
            }
            // A row counts as active only when STATUS is 0, and SetActive receives the opposite
            // state. For example, STATUS 0 leads to SetActive(id, false), while any other STATUS
            // asks for the product to be made active.
            bool currentlyActive = p.STATUS == 0;
            if (RunWrite(svc => svc.SetActive(p.id, !currentlyActive)))
            {
                LoadProduits();
            }
        }

        // ------------------- Familles -------------------
        private void LoadFamilles()
        {
            using (DbContext ctx = AppDbContextFactory.Create())
            {
                int deleted = 2;
                // Rows whose status equals deleted are left out. The same list feeds the parent combo
                // on the sub-family tab, so only these families can be chosen as a parent.
                List<FAMILLE> familles = ctx.Set<FAMILLE>().Where(f => f.status != deleted).OrderBy(f => f.libelle).ToList();
                FamilleGrid.ItemsSource = familles;
                SousFamilleParent.ItemsSource = familles;
            }
        }

        private void FamilleGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Also runs when a reload or the New button clears the selection, which empties the
            // field.
            FamilleLibelle.Text = (FamilleGrid.SelectedItem as FAMILLE)?.libelle ?? "";
        }

        private void FamilleNew_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the selection makes the next save pass a null id.
            FamilleGrid.SelectedItem = null;
            FamilleLibelle.Text = "";
        }

        private void FamilleSave_Click(object sender, RoutedEventArgs e)
        {
            var sel = FamilleGrid.SelectedItem as FAMILLE;
            int? id = sel?.id;
            // The id is null when no row is selected. The third argument to SaveFamille is fixed
            // at 2. A successful save reloads both the grid and the sub-family parent combo.
            if (RunWrite(svc => svc.SaveFamille(id, FamilleLibelle.Text, 2)))
            {
                LoadFamilles();
                FamilleLibelle.Text = "";
            }
        }

        private void FamilleDelete_Click(object sender, RoutedEventArgs e)
        {
            if (!(FamilleGrid.SelectedItem is FAMILLE f))
            {
                return;
            }
            if (RunWrite(svc => svc.DeleteFamille(f.id)))
            {
                LoadFamilles();
                // LoadFamilles also refreshes the parent combo, so a deleted family stops being
                // offered as a parent.
                FamilleLibelle.Text = "";
            }
        }

        // ------------------- Sous-familles -------------------
        private void LoadSousFamilles()
        {
            using (DbContext ctx = AppDbContextFactory.Create())
            {
                int deleted = 2;
                // Uses the same status filter as the families, applied here to sub-family rows.
                SousFamilleGrid.ItemsSource = ctx.Set<SOUSoFAMILLE>().Where(s => s.status != deleted).OrderBy(s => s.libelle).ToList();
            }
        }

        private void SousFamilleGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var s = SousFamilleGrid.SelectedItem as SOUSoFAMILLE;
            SousFamilleLibelle.Text = s?.libelle ?? "";
            if (s != null)
            {
                // When fk_famille has no value, the parent combo keeps whatever it showed before.
                if (s.fk_famille.HasValue)
                {
                    SousFamilleParent.SelectedValue = s.fk_famille.Value;
                }
            }
        }

        private void SousFamilleNew_Click(object sender, RoutedEventArgs e)
        {
            SousFamilleGrid.SelectedItem = null;
            SousFamilleLibelle.Text = "";
        }

        private void SousFamilleSave_Click(object sender, RoutedEventArgs e)
        {
            var sel = SousFamilleGrid.SelectedItem as SOUSoFAMILLE;
            int? id = sel?.id;
            // The cast yields null when nothing is selected or SelectedValue is not an int; either
            // case stops the save with a message.
            int? parent = SousFamilleParent.SelectedValue as int?;
            if (parent == null)
            {
                MessageBox.Show(Strings.CatalogMgmt_SelectFamilleParente, Strings.CatalogMgmt_Caption);
                return;
            }
            // The value is copied into a non-nullable local before the lambda captures it.
            int parentId = parent.Value;
            if (RunWrite(svc => svc.SaveSousFamille(id, SousFamilleLibelle.Text, parentId)))
            {
                LoadSousFamilles();
                SousFamilleLibelle.Text = "";
            }
        }

        private void SousFamilleDelete_Click(object sender, RoutedEventArgs e)
        {
            if (!(SousFamilleGrid.SelectedItem is SOUSoFAMILLE s))
            {
                return;
            }
            if (RunWrite(svc => svc.DeleteSousFamille(s.id)))
            {
                LoadSousFamilles();
                SousFamilleLibelle.Text = "";
            }
        }

        // ------------------- Unités -------------------
        private void LoadUnites()
        {
            using (DbContext ctx = AppDbContextFactory.Create())
            {
                UniteGrid.ItemsSource = ctx.Set<UNITE>().OrderBy(u => u.libelle).ToList();
            }
        }

        private void UniteGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var u = UniteGrid.SelectedItem as UNITE;
            UniteLibelle.Text = u?.libelle ?? "";
            // A null selection unticks the box.
            UniteDivisible.IsChecked = u?.divisible ?? false;
        }

        private void UniteNew_Click(object sender, RoutedEventArgs e)
        {
            UniteGrid.SelectedItem = null;
            UniteLibelle.Text = "";
            UniteDivisible.IsChecked = false;
        }

        private void UniteSave_Click(object sender, RoutedEventArgs e)
        {
            var sel = UniteGrid.SelectedItem as UNITE;
            // The entity is built fresh from the form, with id 0 when no row is selected.
            // divisible is true only when IsChecked is exactly true, so a null state counts as
            // false.
            var entity = new UNITE { id = sel?.id ?? 0, libelle = UniteLibelle.Text, divisible = UniteDivisible.IsChecked == true };
            if (RunWrite(svc => svc.SaveUnite(entity)))
            {
                LoadUnites();
                UniteLibelle.Text = "";
            }
        }

        private void UniteDelete_Click(object sender, RoutedEventArgs e)
        {
            if (!(UniteGrid.SelectedItem is UNITE u))
            {
                return;
            }
            if (RunWrite(svc => svc.DeleteUnite(u.id)))
            {
                LoadUnites();
                UniteLibelle.Text = "";
            }
        }

        // ------------------- Natures -------------------
        private void LoadNatures()
        {
            using (DbContext ctx = AppDbContextFactory.Create())
            {
                NatureGrid.ItemsSource = ctx.Set<NATURE>().OrderBy(n => n.libelle).ToList();
            }
        }

        private void NatureGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            NatureLibelle.Text = (NatureGrid.SelectedItem as NATURE)?.libelle ?? "";
        }

        private void NatureNew_Click(object sender, RoutedEventArgs e)
        {
            NatureGrid.SelectedItem = null;
            NatureLibelle.Text = "";
        }

        private void NatureSave_Click(object sender, RoutedEventArgs e)
        {
            var sel = NatureGrid.SelectedItem as NATURE;
            // Same pattern as units: id 0 when nothing is selected, and the label comes straight
            // from the text box.
            var entity = new NATURE { id = sel?.id ?? 0, libelle = NatureLibelle.Text };
            if (RunWrite(svc => svc.SaveNature(entity)))
            {
                LoadNatures();
                NatureLibelle.Text = "";
            }
        }

        private void NatureDelete_Click(object sender, RoutedEventArgs e)
        {
            if (!(NatureGrid.SelectedItem is NATURE n))
            {
                return;
            }
            if (RunWrite(svc => svc.DeleteNature(n.id)))
            {
                LoadNatures();
                NatureLibelle.Text = "";
            }
        }

        // ------------------- Marques -------------------
        private void LoadMarques()
        {
            using (DbContext ctx = AppDbContextFactory.Create())
            {
                MarqueGrid.ItemsSource = ctx.Set<MARQUE>().OrderBy(m => m.libelle).ToList();
            }
        }

        private void MarqueGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MarqueLibelle.Text = (MarqueGrid.SelectedItem as MARQUE)?.libelle ?? "";
        }

        private void MarqueNew_Click(object sender, RoutedEventArgs e)
        {
            MarqueGrid.SelectedItem = null;
            MarqueLibelle.Text = "";
        }

        private void MarqueSave_Click(object sender, RoutedEventArgs e)
        {
            var sel = MarqueGrid.SelectedItem as MARQUE;
            // Built the same way as natures, from the selected id or 0 and the label text.
            var entity = new MARQUE { id = sel?.id ?? 0, libelle = MarqueLibelle.Text };
            if (RunWrite(svc => svc.SaveMarque(entity)))
            {
                LoadMarques();
                MarqueLibelle.Text = "";
            }
        }

        private void MarqueDelete_Click(object sender, RoutedEventArgs e)
        {
            if (!(MarqueGrid.SelectedItem is MARQUE m))
            {
                return;
            }
            if (RunWrite(svc => svc.DeleteMarque(m.id)))
            {
                LoadMarques();
                MarqueLibelle.Text = "";
            }
        }

        // ------------------- Taux de TVA -------------------
        private void LoadTvas()
        {
            using (DbContext ctx = AppDbContextFactory.Create())
            {
                TvaGrid.ItemsSource = ctx.Set<TVA>().OrderBy(t => t.libelle).ToList();
            }
        }

        private void TvaGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var t = TvaGrid.SelectedItem as TVA;
            TvaLibelle.Text = t?.libelle ?? "";
            // valeur is nullable, and an absent rate shows an empty field. ToString uses the
            // current culture, which may display a comma; the save path accepts either separator.
            TvaValeur.Text = t?.valeur?.ToString() ?? "";
            TvaParDefaut.IsChecked = t?.par_defaut ?? false;
        }

        private void TvaNew_Click(object sender, RoutedEventArgs e)
        {
            TvaGrid.SelectedItem = null;
            TvaLibelle.Text = "";
            TvaValeur.Text = "";
            TvaParDefaut.IsChecked = false;
        }

        private void TvaSave_Click(object sender, RoutedEventArgs e)
        {
            var sel = TvaGrid.SelectedItem as TVA;
            // Commas become dots before parsing with the invariant culture. For example, " 20,5 "
            // becomes "20.5" and parses as 20.5. Text that fails to parse shows a message and
            // nothing is written.
            if (!decimal.TryParse((TvaValeur.Text ?? "").Trim().Replace(',', '.'),
                NumberStyles.Any, CultureInfo.InvariantCulture, out decimal val))
            {
                MessageBox.Show(Strings.CatalogMgmt_InvalidTva, Strings.CatalogMgmt_Caption);
                return;
            }
            // id is 0 when no row is selected, and par_defaut is true only when the box is ticked.
            var entity = new TVA { id = sel?.id ?? 0, libelle = TvaLibelle.Text, valeur = val, par_defaut = TvaParDefaut.IsChecked == true };
            if (RunWrite(svc => svc.SaveTva(entity)))
            {
                // Only the grid is reloaded here; the form fields keep the values just saved.
                LoadTvas();
            }
        }

        private void TvaDelete_Click(object sender, RoutedEventArgs e)
        {
            if (!(TvaGrid.SelectedItem is TVA t))
            {
                return;
            }
            // With no rate selected the handler returned early; after a successful delete the grid
            // is reloaded.
            if (RunWrite(svc => svc.DeleteTva(t.id)))
            {
                LoadTvas();
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Closes the window without saving anything; every change was already written by its
            // own Save or Delete click.
            Close();
        }
    }
}
