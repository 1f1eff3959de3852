/*
 * Drives the top bar from the MainViewModel in its DataContext and from static session, theme and
 * store state. Refresh recomputes every button state and label. It runs on load, on each theme
 * change, and after each dialog that can change session or user state. The click handlers mostly
 * open modal dialogs owned by the hosting window, then resynchronize the journal and the bar.
 * Settings and logout can end the application, and a developer action copies the SQL Server
 * database into SQLite.
 */
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Caisse.Desktop.Infrastructure.SqliteDev;
using Telrilor.Caisse.Desktop.Localization;
using Telrilor.Caisse.Desktop.ViewModels;
using Telrilor.Caisse.Desktop.Views.Auth;
using Telrilor.Caisse.Desktop.Views.Dashboard;
using Telrilor.Caisse.Desktop.Views.Journal;
using Telrilor.Caisse.Desktop.Views.Modales;
using Telrilor.Caisse.Desktop.Views.Setup;

namespace Telrilor.Caisse.Desktop.Views.Shell
{
    public partial class TopbarView : UserControl
    {
        public TopbarView()
        {
            InitializeComponent();
            // The first Refresh waits for Loaded because DataContext, and so Vm, may not be set
            // yet at construction.
            Loaded += (_, __) => Refresh();
            ThemeManager.ThemeChanged += Refresh;
        }

        /// <summary>
        /// Null whenever the DataContext is not a MainViewModel; every handler that needs it checks
        /// for that first.
        /// </summary>
        private MainViewModel Vm { get { return DataContext as MainViewModel; } }

        /// <summary>État de la session, utilisateur, thème et impression automatique.</summary>
        private void Refresh()
        {
            var vm = Vm;
            // With no view model, ouvert is false and the opening button is disabled too, so every
            // session button stays off until a view model is present.
            bool ouvert = vm != null && vm.IsJourOuvert;
            SessionText.Text = ouvert ? Strings.Topbar_EnCours : string.Empty;
            OuvertureButton.IsEnabled = vm != null && !ouvert;
            ClotureButton.IsEnabled = ouvert;
            SalesListButton.IsEnabled = ouvert;
            // Falls back to the login name when no display name is set.
            UserMenu.Header = UserSession.DisplayName ?? UserSession.UserName;
            // The glyph shows the theme the button switches to: a sun while dark, a moon while
            // light.
            ThemeButton.Content = ThemeManager.IsDark ? "☀" : "☾";
            ThemeButton.ToolTip = ThemeManager.IsDark ? Strings.Topbar_ThemeLightTooltip : Strings.Topbar_ThemeDarkTooltip;
            // The toggle state is read from CaisseStore.ImpressionAuto, given the current
            // PrintOnPay setting, rather than from the setting alone.
            AutoPrintToggle.IsChecked = vm != null && CaisseStore.ImpressionAuto(vm.Settings.PrintOnPay);
        }

        private void Ouverture_Click(object sender, RoutedEventArgs e)
        {
            var vm = Vm;
            if (vm == null) return;
            var dlg = new OuvertureSessionWindow(vm.CaisseId, UserSession.UserName) { Owner = Window.GetWindow(this) };
            // The catalog reloads only when the dialog is confirmed and actually yields a journal
            // id. The journal refresh and Refresh below run even after a cancel, so the bar always
            // resyncs.
            if (dlg.ShowDialog() == true && dlg.OpenedJournalId.HasValue) vm.ReloadCatalog();
            vm.RefreshJournal();
            Refresh();
        }

        private void Cloture_Click(object sender, RoutedEventArgs e)
        {
            var vm = Vm;
            if (vm == null || !vm.JournalId.HasValue) return;
            // The dialog result is ignored, and the journal and bar are refreshed whether or not
            // the session was closed.
            new ClotureSessionWindow(vm.JournalId.Value, UserSession.UserName, UserSession.IsAdmin) { Owner = Window.GetWindow(this) }.ShowDialog();
            vm.RefreshJournal();
            Refresh();
        }

        private void SalesList_Click(object sender, RoutedEventArgs e)
        {
            var vm = Vm;
            if (vm == null || !vm.JournalId.HasValue) return;
            // Non-admins get the limited list: isAdminLimit is the negation of IsAdmin.
            new FrmListeWindow(vm.JournalId.Value, vm.CaisseId, isAdminLimit: !UserSession.IsAdmin) { Owner = Window.GetWindow(this) }.ShowDialog();
        }

        private void Dashboard_Click(object sender, RoutedEventArgs e)
        {
            new DashboardWindow { Owner = Window.GetWindow(this) }.ShowDialog();
        }

        private void Journaux_Click(object sender, RoutedEventArgs e)
        {
            new JournalHistoryWindow { Owner = Window.GetWindow(this) }.ShowDialog();
        }

        private void Parametrage_Click(object sender, RoutedEventArgs e)
        {
            var vm = Vm;
            if (vm == null) return;
            var dlg = new SettingsWindow(vm) { Owner = Window.GetWindow(this) };
            dlg.ShowDialog();
            if (dlg.RestartRequested)
            {
                // The new instance is started from the entry assembly's path before shutdown. The
                // return skips Refresh on a closing app.
                Process.Start(System.Reflection.Assembly.GetEntryAssembly().Location);
                Application.Current.Shutdown();
                return;
            }
            Refresh();
        }

        private void Theme_Click(object sender, RoutedEventArgs e)
        {
            // Refresh is not called here; the bar relies on the ThemeChanged subscription made in
            // the constructor.
            ThemeManager.Toggle();
        }

        private void AutoPrint_Click(object sender, RoutedEventArgs e)
        {
            var vm = Vm;
            if (vm == null) return;
            // An indeterminate checkbox (null IsChecked) counts as off. PrintOnPay receives the
            // value SetImpressionAuto returns, not the checkbox value directly.
            vm.Settings.PrintOnPay = CaisseStore.SetImpressionAuto(AutoPrintToggle.IsChecked == true);
        }

        private void Lock_Click(object sender, RoutedEventArgs e)
        {
            // The unlock dialog's result is ignored; Refresh then picks up any change of user.
            new LoginWindow(true) { Owner = Window.GetWindow(this) }.ShowDialog();
            Refresh();
        }

        /// <summary>Déconnexion : la session est vidée, puis une nouvelle connexion est demandée.</summary>
        private void Logout_Click(object sender, RoutedEventArgs e)
        {
            // The session is cleared before the login prompt, so no previous user's identity
            // remains if the app shuts down.
            UserSession.Clear();
            var owner = Window.GetWindow(this);
            // Shutdown happens if login is not confirmed. It also happens if the new user must
            // change their PIN and the forced dialog is not confirmed. The PIN dialog opens only
            // when MustChangePin is true, because || and && short-circuit.
            if (new LoginWindow(false) { Owner = owner }.ShowDialog() != true
                || (UserSession.MustChangePin && new ChangePinWindow(forced: true) { Owner = owner }.ShowDialog() != true))
            {
                Application.Current.Shutdown();
                return;
            }
            Refresh();
        }

        private void ChangePin_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new ChangePinWindow(false) { Owner = Window.GetWindow(this) };
            dlg.ShowDialog();
        }

        private void PrinterSettings_Click(object sender, RoutedEventArgs e)
        {
            // Only an admin in monoposte mode reaches the settings window. In connected mode,
            // anyone gets the web message. A non-admin who is not in connected mode gets the admin
            // message.
            if (!UserSession.IsAdmin || !AppMode.IsMonoposte)
            {
                string msg = AppMode.IsConnected
                    ? Strings.Topbar_PrinterConfigWebMsg
                    : Strings.Topbar_PrinterConfigAdminMsg;
                MessageBox.Show(Window.GetWindow(this), msg,
                    Strings.Topbar_PrinterConfigCaption, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            var win = new PrinterSettingsWindow { Owner = Window.GetWindow(this) };
            win.ShowDialog();
        }

        private void SeedSqlite_Click(object sender, RoutedEventArgs e)
        {
            var owner = Window.GetWindow(this);
            if (MessageBox.Show(owner,
                    Strings.Topbar_SeedConfirmMsg,
                    Strings.Topbar_SeedCaption, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                return;

            // A missing or blank db_telrilor_raw entry stops here, before the copy starts.
            var raw = ConfigurationManager.ConnectionStrings["db_telrilor_raw"];
            if (raw == null || string.IsNullOrWhiteSpace(raw.ConnectionString))
            {
                MessageBox.Show(owner, "Connection string 'db_telrilor_raw' introuvable dans App.config.",
                    Strings.Topbar_SeedCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The finally restores the cursor even if RunFullCopy throws; the exception still
            // propagates.
            Mouse.OverrideCursor = Cursors.Wait;
            SqlServerToSqliteCopy.CopyResult res;
            try
            {
                res = SqlServerToSqliteCopy.RunFullCopy(raw.ConnectionString, null);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

            if (res.Success)
            {
                string detail = string.Join("\n",
                    res.RowsPerTable.Select(kv => $"  {kv.Key,-22} {kv.Value,6:N0}"));
                MessageBox.Show(owner, res.Message + "\n\n" + Strings.Topbar_SeedDetailPrefix + "\n" + detail,
                    Strings.Topbar_SeedOkCaption, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                // On failure, only the copy's message follows the prefix; no per-table detail is
                // shown.
                MessageBox.Show(owner, Strings.Topbar_SeedFailPrefix + res.Message,
                    Strings.Topbar_SeedFailCaption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
