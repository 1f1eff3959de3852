/*
 * Guides the user through five pages held in _pages, with _step as the shown index: data source,
 * operating mode, commerce, first administrator and recap. The constructor reads the current data
 * file to choose the source options, the proposed table count and the commerce fields. Next_Click
 * checks the current page before moving on. Leaving page 0 may import a file at once or ask to
 * confirm a reset. Model gathers the entries into a SetupModel that is used both by Recap and by
 * Validate_Click, which resets if asked and then calls SetupApplier.Apply. Finish sets _finished
 * so Window_Closing skips its confirmation.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using Microsoft.Win32;
using Telrilor.BusinessLogic.Results;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Caisse.Desktop.Localization;
using Telrilor.Models;

namespace Telrilor.Caisse.Desktop.Views.Setup
{
    /// <summary>
    /// Assistant de configuration (premier démarrage, ou « Reconfigurer » des Paramètres) : source des
    /// données, établissement et mode d'exploitation, commerce, premier administrateur, récapitulatif.
    /// Valider applique la configuration (SetupApplier) et ferme avec DialogResult true.
    /// </summary>
    public partial class SetupWizardWindow : Window
    {
        /// <summary>
        /// Checked by CheckAdmin and also inserted into its error message.
        /// </summary>
        private const int MinPinLength = 4;
        /// <summary>
        /// Page order must match the step indexes and the title arrays in ShowStep.
        /// </summary>
        private readonly FrameworkElement[] _pages;
        private int _step;
        /// <summary>
        /// Set by BrowseDb_Click. It stays null until a file is picked, and LeaveSource reports
        /// that as an error.
        /// </summary>
        private string _importPath;
        /// <summary>
        /// Set after a successful import so LeaveSource does not replace the data file a second
        /// time.
        /// </summary>
        private bool _imported;
        /// <summary>
        /// True when at least one user has Status 0. It feeds NeedsAdmin.
        /// </summary>
        private bool _hasUsers;
        private bool _finished;

        public SetupWizardWindow()
        {
            InitializeComponent();
            _pages = new FrameworkElement[] { SourcePage, ModePage, CommercePage, AdminPage, RecapPage };
            bool hasData;
            int tables;
            using (var db = AppDbContextFactory.Create())
            {
                _hasUsers = db.Set<AspNetUser>().Any(u => u.Status == 0);
                // A file counts as having data if it has an active user, any product or any sale.
                // A file with only inactive users and nothing else is treated as blank.
                hasData = _hasUsers || db.Set<PRODUIT>().Any() || db.Set<VENTE>().Any();
                // Counter entries are excluded from the count that prefills TablesBox.
                tables = new TableService(db, new DesktopCurrentUser()).GetTables().Count(t => !t.IsCounter);
            }
            // Un fichier qui a des données se garde ou se réinitialise ; un fichier vide reste vierge.
            SourceKeepRadio.Visibility = SourceResetRadio.Visibility = hasData ? Visibility.Visible : Visibility.Collapsed;
            SourceViergeRadio.Visibility = hasData ? Visibility.Collapsed : Visibility.Visible;
            (hasData ? SourceKeepRadio : SourceViergeRadio).IsChecked = true;

            TableRadio.IsChecked = AppServiceMode.IsTable;
            ComptoirRadio.IsChecked = !AppServiceMode.IsTable;
            // With no real tables, 10 is proposed; for example, 0 tables gives "10" and 6 tables
            // gives "6".
            TablesBox.Text = (tables > 0 ? tables : 10).ToString();
            ActivityCombo.ItemsSource = ActivityCatalog.All;
            // An unknown saved activity key falls back to the first catalog entry.
            ActivityCombo.SelectedItem = ActivityCatalog.Find(AppServiceMode.Activity) ?? ActivityCatalog.All[0];
            // Prefilling the nomenclature is proposed only for a blank file.
            PrefillCheck.IsChecked = !hasData;
            ConnecteRadio.IsChecked = AppMode.IsConnected;
            MonoposteRadio.IsChecked = !AppMode.IsConnected;
            UrlBox.Text = AppMode.SyncServerUrl;
            // Called by hand so the preview matches the initial checkbox and activity before any
            // change event fires.
            Preview_Changed(null, null);
            LoadCommerce();
            // Runs last because ShowStep reads NeedsAdmin and IsImport from radios set above.
            ShowStep(0);
        }

        private bool IsReset { get { return SourceResetRadio.IsChecked == true; } }
        private bool IsImport { get { return SourceImportRadio.IsChecked == true; } }

        /// <summary>Un compte est créé pour un fichier vierge ou réinitialisé, ou gardé sans compte actif ; une base importée garde les siens.</summary>
        private bool NeedsAdmin { get { return !IsImport && (IsReset || !_hasUsers); } }

        private void ShowStep(int step)
        {
            _step = step;
            for (int i = 0; i < _pages.Length; i++)
                _pages[i].Visibility = i == step && (i != 3 || NeedsAdmin) ? Visibility.Visible : Visibility.Collapsed;
            StepTitle.Text = new[] { Strings.Wizard_StepWelcome, Strings.Wizard_StepModeTitle, Strings.Wizard_StepCommerceTitle,
                Strings.Wizard_StepAdminTitle, Strings.Wizard_StepRecapTitle }[step];
            // The admin subtitle has three cases: reuse for an import, new when an account is
            // needed, and keep otherwise.
            StepSub.Text = new[] { Strings.Wizard_StepWelcomeSub, Strings.Wizard_StepModeSub, Strings.Wizard_StepCommerceSub,
                IsImport ? Strings.Wizard_StepAdminSubReuse : NeedsAdmin ? Strings.Wizard_StepAdminSubNew : Strings.Wizard_StepAdminSubKeep,
                Strings.Wizard_StepRecapSub }[step];
            // The recap is rebuilt each time step 4 is entered, so it reflects edits made after
            // going back.
            if (step == 4) RecapText.Text = Recap();
            ErrorText.Text = string.Empty;
            BackButton.IsEnabled = step > 0;
            // Next and Validate swap at the last step, and only the visible one is the default, so
            // Enter always triggers the visible button.
            NextButton.Visibility = step < 4 ? Visibility.Visible : Visibility.Collapsed;
            NextButton.IsDefault = step < 4;
            ValidateButton.Visibility = step == 4 ? Visibility.Visible : Visibility.Collapsed;
            ValidateButton.IsDefault = step == 4;
        }

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            ErrorText.Text = string.Empty;
            // Step 1 checks the mode, step 2 the commerce control, and step 3 the admin only when
            // one is needed. Step 0 is handled by LeaveSource, and step 4 has no Next.
            string error = _step == 1 ? CheckMode() : _step == 2 ? CommerceControl.Validate() : _step == 3 && NeedsAdmin ? CheckAdmin() : null;
            if (error != null)
            {
                ErrorText.Text = error;
                return;
            }
            // When LeaveSource returns false, the user stays on step 0: the reset was refused, no
            // file was chosen, the import failed, or the import already closed the wizard.
            if (_step == 0 && !LeaveSource()) return;
            ShowStep(_step + 1);
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            // Back is disabled on step 0, so _step never drops below 0.
            ShowStep(_step - 1);
        }

        /// <summary>La réinitialisation est confirmée ici et faite à la validation ; l'import prend effet tout de suite.</summary>
        private bool LeaveSource()
        {
            // A reset is only confirmed here; Validate_Click replaces the file with null later.
            if (IsReset)
                return MessageBox.Show(this, Strings.Wizard_ResetWarnMsg, Strings.Wizard_ResetCaption,
                    MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes;
            // Keeping or creating a blank file moves on at once, and a finished import is not
            // repeated.
            if (!IsImport || _imported) return true;
            if (_importPath == null)
            {
                ErrorText.Text = Strings.Wizard_SelectDbFirst;
                return false;
            }
            // The chosen file replaces the current data file right away, so later pages read the
            // imported data.
            var replaced = SetupApplier.ReplaceDataFile(_importPath);
            if (!replaced.Success)
            {
                MessageBox.Show(this, Strings.Wizard_ResetFailed + replaced.Message, Strings.Wizard_ImportedCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            // When AppMode reports the app as configured, the wizard ends successfully at once. It
            // returns false so that no further step is shown.
            if (AppMode.IsConfigured)
            {
                MessageBox.Show(this, Strings.Wizard_ImportedConfiguredMsg, Strings.Wizard_ImportedCaption, MessageBoxButton.OK, MessageBoxImage.Information);
                Finish();
                return false;
            }
            MessageBox.Show(this, Strings.Wizard_ImportedMonoposteMsg, Strings.Wizard_ImportedCaption, MessageBoxButton.OK, MessageBoxImage.Information);
            // Otherwise the import locks the source page, forces single-station mode, turns off
            // prefill and reloads the commerce fields from the imported file.
            _imported = true;
            SourcePage.IsEnabled = false;
            MonoposteRadio.IsChecked = true;
            ConnecteRadio.IsEnabled = false;
            PrefillCheck.IsChecked = false;
            LoadCommerce();
            return true;
        }

        private string CheckMode()
        {
            if (TableRadio.IsChecked == true)
            {
                int n;
                // The table count must parse to an integer from 1 to TableService.MaxTables: "0"
                // or "abc" is invalid, and MaxTables + 1 is too many. It is checked only for table
                // service.
                if (!int.TryParse((TablesBox.Text ?? string.Empty).Trim(), out n) || n < 1) return Strings.Wizard_InvalidTableCount;
                if (n > TableService.MaxTables) return Strings.Wizard_TooManyTables;
            }
            Uri uri;
            if (ConnecteRadio.IsChecked == true
                && !(Uri.TryCreate((UrlBox.Text ?? string.Empty).Trim(), UriKind.Absolute, out uri)
                     && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)))
                return "Indiquez l'adresse du serveur de synchronisation (http://…).";
            return null;
        }

        /// <summary>Mêmes règles que UserEditWindow : nom, identifiant, PIN d'au moins 4 chiffres confirmé.</summary>
        private string CheckAdmin()
        {
            if (string.IsNullOrWhiteSpace(AdminNomBox.Text)) return Strings.Wizard_NomRequired;
            if (string.IsNullOrWhiteSpace(AdminIdBox.Text)) return Strings.Wizard_IdentifiantRequired;
            string pin = AdminPinBox.Password ?? string.Empty;
            // The checks run in order: length, then digits, then confirmation. For example, "12a4"
            // passes the length check but fails the digit check.
            if (pin.Length < MinPinLength) return Strings.Wizard_PinMinPrefix + MinPinLength + Strings.Wizard_PinMinSuffix;
            if (!pin.All(char.IsDigit)) return Strings.Wizard_PinNumericOnly;
            if (pin != AdminPinConfirmBox.Password) return Strings.Wizard_PinMismatch;
            return null;
        }

        private SetupModel Model()
        {
            var m = new SetupModel();
            CommerceControl.FillModel(m);
            m.ActivityKey = (ActivityCombo.SelectedItem as ActivityItem)?.Key;
            m.Prefill = PrefillCheck.IsChecked == true;
            // int.Parse relies on CheckMode having accepted TablesBox at step 1. Counter service
            // stores 0, which Recap and Validate_Click read as counter mode.
            m.NombreTables = TableRadio.IsChecked == true ? int.Parse(TablesBox.Text.Trim()) : 0;
            // The admin fields stay null when no account is needed. Recap uses a null AdminPin to
            // report the admin as unchanged.
            if (NeedsAdmin)
            {
                m.AdminNom = AdminNomBox.Text.Trim();
                m.AdminIdentifiant = AdminIdBox.Text.Trim();
                m.AdminPin = AdminPinBox.Password;
            }
            return m;
        }

        private string Recap()
        {
            var m = Model();
            var a = ActivityCatalog.Find(m.ActivityKey);
            var sb = new StringBuilder();
            // An import is neither a reset nor a blank file, so it is reported as kept.
            sb.AppendLine(IsReset ? Strings.Wizard_RecapBaseReset : SourceViergeRadio.IsChecked == true ? Strings.Wizard_RecapBaseNew : Strings.Wizard_RecapBaseKeep);
            sb.AppendLine(Strings.Wizard_RecapTypePrefix + (m.NombreTables > 0 ? Strings.Wizard_RecapServiceTable : Strings.Wizard_RecapComptoir)
                + (a != null ? " — " + a.DisplayName : string.Empty));
            // Nomenclature counts are listed only when prefill is checked and the activity has at
            // least one family.
            sb.AppendLine(m.Prefill && a != null && a.Familles.Count > 0
                ? Strings.Wizard_RecapNomenclaturePrefix + a.Familles.Count + Strings.Wizard_RecapFamilles + ", " + a.SousFamilleCount
                  + Strings.Wizard_RecapSousFamilles + ", " + a.ProduitCount + Strings.Wizard_RecapProduits
                : Strings.Wizard_RecapNomenclatureNone);
            if (m.NombreTables > 0) sb.AppendLine(Strings.Wizard_RecapTablesPrefix + m.NombreTables + Strings.Wizard_RecapTablesSuffix);
            sb.AppendLine(Strings.Wizard_RecapMode + (ConnecteRadio.IsChecked == true ? Strings.Wizard_Connecte + " — " + UrlBox.Text.Trim() : Strings.Wizard_Monoposte));
            sb.AppendLine(Strings.Wizard_RecapCommerce + m.NomCommerce);
            sb.AppendLine(Strings.Wizard_RecapMatricule + m.MatriculeFiscal);
            sb.AppendLine(Strings.Wizard_RecapAdresse + m.Adresse);
            sb.AppendLine(Strings.Wizard_RecapTelephone + m.Telephone);
            sb.AppendLine(Strings.Wizard_RecapNumeroSerie + m.NumeroSerieCaisse);
            sb.AppendLine(Strings.Wizard_RecapLogo + (m.Logo != null && m.Logo.Length > 0 ? Strings.CommerceInfo_LogoSet : Strings.CommerceInfo_LogoNone));
            sb.Append(m.AdminPin == null ? Strings.Wizard_RecapAdminUnchanged : Strings.Wizard_RecapAdminPrefix + m.AdminNom + " (" + m.AdminIdentifiant + ")");
            return sb.ToString();
        }

        private void Validate_Click(object sender, RoutedEventArgs e)
        {
            var m = Model();
            // The reset runs before Apply; if Apply then fails, the file stays reset and the user
            // stays on the recap.
            if (IsReset)
            {
                var reset = SetupApplier.ReplaceDataFile(null);
                if (!reset.Success)
                {
                    MessageBox.Show(this, Strings.Wizard_ResetFailed + reset.Message, Strings.Wizard_ResetCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            OperationResult result;
            try
            {
                // The operating mode comes from the radio, and the service mode from whether the
                // table count is above 0.
                result = SetupApplier.Apply(m, ConnecteRadio.IsChecked == true ? OperatingMode.Connected : OperatingMode.Monoposte,
                    (UrlBox.Text ?? string.Empty).Trim(), m.NombreTables > 0 ? ServiceMode.Table : ServiceMode.Comptoir);
            }
            catch (Exception ex)
            {
                // An exception becomes a failed result, so both kinds of failure show the same
                // message box.
                result = OperationResult.Fail(ex.Message);
            }
            if (!result.Success)
            {
                MessageBox.Show(this, Strings.Wizard_ConfigFailed + result.Message, Strings.Wizard_Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            Finish();
        }

        private void Finish()
        {
            _finished = true;
            // _finished is set before DialogResult, because setting DialogResult closes the dialog
            // and triggers Window_Closing.
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Close goes through Window_Closing, which may ask for confirmation.
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Hors ShowDialog (capture d'écrans), fermer ne demande rien : la question bloquerait la capture.
            if (_finished || !System.Windows.Interop.ComponentDispatcher.IsThreadModal) return;
            // The window stays open unless the user answers Yes.
            e.Cancel = MessageBox.Show(this, Strings.Wizard_CancelMsg, Strings.Wizard_CancelCaption,
                MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes;
        }

        private void BrowseDb_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog { Title = Strings.Wizard_SelectDbTitle, Filter = Strings.Wizard_SqliteFilter + "|" + Strings.Wizard_AllFilesFilter };
            if (dlg.ShowDialog(this) != true) return;
            _importPath = dlg.FileName;
            ImportFileText.Text = dlg.FileName;
            // Picking a file also selects the import option.
            SourceImportRadio.IsChecked = true;
        }

        private void Service_Changed(object sender, RoutedEventArgs e)
        {
            TablesPanel.IsEnabled = TableRadio.IsChecked == true;
        }

        private void Mode_Changed(object sender, RoutedEventArgs e)
        {
            UrlPanel.IsEnabled = ConnecteRadio.IsChecked == true;
        }

        private void Preview_Changed(object sender, RoutedEventArgs e)
        {
            var a = ActivityCombo.SelectedItem as ActivityItem;
            // Three cases: prefill off, no activity or no families, or counts followed by the
            // family names.
            PreviewText.Text = PrefillCheck.IsChecked != true ? Strings.Wizard_PreviewPrefillOff
                : a == null || a.Familles.Count == 0 ? Strings.Wizard_PreviewNoNomenclature
                : Strings.Wizard_PreviewNomenclaturePrefix + a.Familles.Count + Strings.Wizard_PreviewFamilles + ", " + a.SousFamilleCount
                  + Strings.Wizard_PreviewSousFamilles + ", " + a.ProduitCount + Strings.Wizard_PreviewProduits
                  + Environment.NewLine + Strings.Wizard_PreviewFamillesList + string.Join(", ", a.Familles.Select(f => f.Libelle));
        }

        /// <summary>Reprend la ligne GENERAL_PARAMS du fichier courant (comme les Paramètres).</summary>
        private void LoadCommerce()
        {
            using (var db = AppDbContextFactory.Create())
            {
                var p = db.Set<GENERAL_PARAMS>().AsNoTracking().FirstOrDefault();
                // With no GENERAL_PARAMS row, all commerce fields are loaded empty. Otherwise a
                // blank adresse_complete or telephone falls back to adress or phone.
                if (p == null) CommerceControl.Load(null, null, null, null, null, null, null);
                else CommerceControl.Load(p.business_name, p.matricule_fiscal, p.denomination_sociale,
                    string.IsNullOrWhiteSpace(p.adresse_complete) ? p.adress : p.adresse_complete,
                    string.IsNullOrWhiteSpace(p.telephone) ? p.phone : p.telephone, p.numero_serie_caisse, p.logo);
            }
        }
    }
}
