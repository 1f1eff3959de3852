/*
 * Backs the settings dialog opened with the main view model. It shows read-only operating-mode
 * text and lets the user switch interface language, switch between TTC and HT price modes, edit
 * business details, and rerun the setup wizard. It also opens the user, catalogue, shortcut, table
 * plan, printer and licence dialogs. Each load or save opens its own context from
 * AppDbContextFactory and disposes it at once. The language, price-mode and reconfiguration paths
 * end by setting RestartRequested and closing with a true result, which tells the caller the
 * interface needs reloading.
 */
using System;
using System.Linq;
using System.Windows;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Caisse.Desktop.Localization;
using Telrilor.Caisse.Desktop.ViewModels;
using Telrilor.Caisse.Desktop.Views.Catalog;
using Telrilor.Caisse.Desktop.Views.Modales;
using Telrilor.Caisse.Desktop.Views.Users;
using Telrilor.Models;

namespace Telrilor.Caisse.Desktop.Views.Setup
{
    /// <summary>
    /// Fenêtre des paramètres modifiables du menu "Paramètres" : rappel du mode de
    /// fonctionnement (lecture seule), infos commerce
    /// éditables et lien vers l'assistant de reconfiguration.
    /// </summary>
    public partial class SettingsWindow : Window
    {
        /// <summary>
        /// Set only by the language, price-mode and reconfiguration paths; Close and an unchanged
        /// language also return true but leave it false, so the caller must read this property
        /// rather than the dialog result.
        /// </summary>
        public bool RestartRequested { get; private set; }

        /// <summary>Entrée du sélecteur de langue (code BCP-47 + libellé natif).</summary>
        private class LangItem
        {
            public string Code { get; set; }
            public string Native { get; set; }
        }

        public SettingsWindow(MainViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;

            // Find may return null for an unknown activity, in which case only the service kind is
            // shown.
            var activity = ActivityCatalog.Find(AppServiceMode.Activity);
            string service = AppServiceMode.IsTable ? Strings.Settings_ServiceTable : Strings.Settings_Comptoir;
            if (activity != null)
            {
                service += " — " + activity.DisplayName;
            }
            ModeText.Text = Strings.Settings_TypeEtablissementPrefix + service + Strings.Settings_ModeExploitationPrefix + (AppMode.IsMonoposte ? Strings.Settings_Monoposte : Strings.Settings_Connecte);
            // The server URL is shown only when connected with a non-blank URL; every other case
            // shows the standalone text.
            SyncText.Text = AppMode.IsConnected && !string.IsNullOrWhiteSpace(AppMode.SyncServerUrl)
                ? Strings.Settings_ServeurPrefix + AppMode.SyncServerUrl
                : Strings.Settings_Autonome;

            LoadLanguages();

            // Database reads wait for Loaded, while the language list is built directly in the
            // constructor.
            Loaded += (_, __) =>
            {
                LoadCommerce();
                LoadPrixMode();
            };
        }

        /// <summary>
        /// Each supported code becomes an item with its native name, then the persisted code is
        /// selected, so the combo's value is a code string as ApplyLanguage_Click expects.
        /// </summary>
        private void LoadLanguages()
        {
            var items = new System.Collections.Generic.List<LangItem>();
            foreach (var code in LocalizationManager.SupportedCodes)
            {
                items.Add(new LangItem { Code = code, Native = LocalizationManager.NativeName(code) });
            }
            LanguageCombo.ItemsSource = items;
            LanguageCombo.SelectedValue = LocalizationManager.Read();
        }

        private void ApplyLanguage_Click(object sender, RoutedEventArgs e)
        {
            // The as cast yields null for a missing or non-string value, which the blank check
            // treats as no choice.
            string code = LanguageCombo.SelectedValue as string;
            if (string.IsNullOrWhiteSpace(code))
            {
                return;
            }
            // Choosing the language already stored (compared case-insensitively) closes with true
            // but without asking for a restart.
            if (string.Equals(code, LocalizationManager.Read(), StringComparison.OrdinalIgnoreCase))
            {
                DialogResult = true;
                Close();
                return;
            }
            try
            {
                LocalizationManager.Persist(code);
            }
            catch (Exception ex)
            {
                // A persistence failure keeps the window open and RestartRequested unchanged.
                MessageBox.Show(this, ex.Message, "Langue", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Demande de rechargement de l'interface pour appliquer la nouvelle langue.
            RestartRequested = true;
            DialogResult = true;
            Close();
        }

        private void LoadPrixMode()
        {
            try
            {
                // If the read fails, the checkbox keeps its initial state and the error goes to
                // the price status line.
                using (var db = AppDbContextFactory.Create())
                {
                    var paramService = new ParametreService(db);
                    PrixTtcCheck.IsChecked = paramService.IsPrixTtc();
                }
            }
            catch (Exception ex)
            {
                PrixModeStatus.Text = Strings.Settings_PrixLoadError + ex.Message;
            }
        }

        private void ApplyPrixMode_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is bool?, so an indeterminate box counts as HT, the same as unchecked.
            bool wantTtc = PrixTtcCheck.IsChecked == true;
            PrixModeStatus.Text = string.Empty;

            try
            {
                using (var db = AppDbContextFactory.Create())
                {
                    var paramService = new ParametreService(db);
                    // The stored mode is read again inside the context that will apply the change;
                    // a match means there is nothing to switch.
                    if (paramService.IsPrixTtc() == wantTtc)
                    {
                        PrixModeStatus.Text = Strings.Settings_PrixModeAlready;
                        return;
                    }

                    string direction = wantTtc ? Strings.Settings_PrixHtToTtc : Strings.Settings_PrixTtcToHt;
                    var confirm = MessageBox.Show(this,
                        Strings.Settings_PrixConvertPrefix + direction + Strings.Settings_PrixConvertSuffix,
                        Strings.Settings_PrixChangeCaption, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                    if (confirm != MessageBoxResult.Yes)
                    {
                        return;
                    }

                    // A failed result shows its message and keeps the window open without
                    // requesting a restart.
                    var result = paramService.SetPrixTtcMode(wantTtc);
                    if (!result.Success)
                    {
                        PrixModeStatus.Text = result.Message;
                        return;
                    }
                }

                // This confirmation appears only after the context has been disposed.
                MessageBox.Show(this, Strings.Settings_PrixAppliedMsg,
                    Strings.Settings_PrixTvaCaption, MessageBoxButton.OK, MessageBoxImage.Information);
                // Les prix sont câblés à l'ouverture : on ferme les Paramètres pour forcer
                // un rechargement propre de l'interface dans le bon mode.
                RestartRequested = true;
                DialogResult = true;
                Close();
            }
            catch (Exception ex)
            {
                // Failures from opening the context, reading, confirming or applying all end here
                // under the generic error prefix.
                PrixModeStatus.Text = Strings.Settings_Error + ex.Message;
            }
        }

        private void LoadCommerce()
        {
            try
            {
                using (var db = AppDbContextFactory.Create())
                {
                    // Only the first parameters row is used, read without change tracking; with no
                    // row, the commerce control is left as it was.
                    var p = db.Set<GENERAL_PARAMS>().AsNoTracking().FirstOrDefault();
                    if (p != null)
                    {
                        // Address and phone fall back to the adress and phone columns when the
                        // newer fields are null, empty or whitespace.
                        CommerceControl.Load(p.business_name, p.matricule_fiscal, p.denomination_sociale,
                            string.IsNullOrWhiteSpace(p.adresse_complete) ? p.adress : p.adresse_complete,
                            string.IsNullOrWhiteSpace(p.telephone) ? p.phone : p.telephone,
                            p.numero_serie_caisse, p.logo);
                    }
                }
            }
            catch (Exception ex)
            {
                CommerceStatus.Text = Strings.Settings_LoadError + ex.Message;
            }
        }

        private void SaveCommerce_Click(object sender, RoutedEventArgs e)
        {
            CommerceStatus.Text = string.Empty;
            // Validate returns an error text or null, and any text blocks the save.
            var invalid = CommerceControl.Validate();
            if (invalid != null)
            {
                CommerceStatus.Text = invalid;
                return;
            }

            var model = new SetupModel();
            // A fresh model is filled from the control, so SaveCommerceInfo receives only the
            // fields FillModel sets.
            CommerceControl.FillModel(model);

            try
            {
                using (var db = AppDbContextFactory.Create())
                {
                    var service = new SetupService(db, new DesktopCurrentUser());
                    var result = service.SaveCommerceInfo(model);
                    // The window stays open after either outcome, showing the saved text or the
                    // service's own message.
                    CommerceStatus.Text = result.Success ? Strings.Settings_InfoSaved : result.Message;
                }
            }
            catch (Exception ex)
            {
                CommerceStatus.Text = Strings.Settings_Error + ex.Message;
            }
        }

        private void Reconfigure_Click(object sender, RoutedEventArgs e)
        {
            var confirm = MessageBox.Show(this,
                Strings.Settings_ReconfigureWarnMsg,
                Strings.Settings_ReconfigureCaption, MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (confirm != MessageBoxResult.Yes)
            {
                return;
            }

            // Only a true wizard result requests a restart; any other result leaves the settings
            // window open.
            var wizard = new SetupWizardWindow { Owner = this };
            var ok = wizard.ShowDialog();
            if (ok == true)
            {
                MessageBox.Show(this, Strings.Settings_ReconfigureAppliedMsg,
                    Strings.Settings_ReconfigureCaption, MessageBoxButton.OK, MessageBoxImage.Information);
                // On ferme les Paramètres et on demande un rechargement de l'interface
                // selon le service nouvellement configuré.
                RestartRequested = true;
                DialogResult = true;
                Close();
            }
        }

        private void Users_Click(object sender, RoutedEventArgs e)
        {
            new UserManagementWindow { Owner = this }.ShowDialog();
        }

        private void Catalog_Click(object sender, RoutedEventArgs e)
        {
            // The catalogue reloads after the dialog closes whatever it returned; the
            // null-conditional skips it when DataContext is not a MainViewModel.
            new CatalogManagementWindow { Owner = this }.ShowDialog();
            // La caisse relit son catalogue pour montrer les produits modifiés.
            (DataContext as MainViewModel)?.ReloadCatalog();
        }

        private void Shortcuts_Click(object sender, RoutedEventArgs e)
        {
            // The view model is passed as is and is null when DataContext is not a MainViewModel.
            new ConfigShortcutWindow(DataContext as MainViewModel) { Owner = this }.ShowDialog();
        }

        private void TablePlan_Click(object sender, RoutedEventArgs e)
        {
            // Tables are reloaded the same way once the plan editor closes.
            new TablePlanWindow { Owner = this }.ShowDialog();
            (DataContext as MainViewModel)?.LoadTables();
        }

        private void Printer_Click(object sender, RoutedEventArgs e)
        {
            var win = new PrinterSettingsWindow { Owner = this };
            win.ShowDialog();
        }

        private void License_Click(object sender, RoutedEventArgs e)
        {
            // The licence dialog's result is not used and does not set RestartRequested.
            var win = new LicenseWindow { Owner = this };
            win.ShowDialog();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Closes with true without setting RestartRequested.
            DialogResult = true;
            Close();
        }
    }
}
