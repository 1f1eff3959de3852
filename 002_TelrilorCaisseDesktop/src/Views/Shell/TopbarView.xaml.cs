using System.Configuration;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Infrastructure.SqliteDev;
using Telrilor.Caisse.Desktop.Localization;
using Telrilor.Caisse.Desktop.Views.Modales;

namespace Telrilor.Caisse.Desktop.Views.Shell
{
    public partial class TopbarView : UserControl
    {
        public TopbarView()
        {
            InitializeComponent();
        }

        private void ChangePin_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new ChangePinWindow(false) { Owner = Window.GetWindow(this) };
            dlg.ShowDialog();
        }

        private void PrinterSettings_Click(object sender, RoutedEventArgs e)
        {
            // Printer setup opens only for an admin in Monoposte mode. Everyone else gets a
            // message, and its text depends on AppMode.IsConnected.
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
            // Any answer but Yes, including closing the box, cancels before anything is read or
            // copied.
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

            Mouse.OverrideCursor = Cursors.Wait;
            SqlServerToSqliteCopy.CopyResult res;
            // The finally clears the wait cursor even if RunFullCopy throws, so the cursor never
            // stays stuck. The exception still propagates.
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
                // Each table gets one line: the name left-aligned in 22 characters, then the row
                // count right-aligned in 6 with group separators. For example, 1234 shows as "
                // 1,234" under an English culture.
                string detail = string.Join("\n",
                    res.RowsPerTable.Select(kv => $"  {kv.Key,-22} {kv.Value,6:N0}"));
                MessageBox.Show(owner, res.Message + "\n\n" + Strings.Topbar_SeedDetailPrefix + "\n" + detail,
                    Strings.Topbar_SeedOkCaption, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show(owner, Strings.Topbar_SeedFailPrefix + res.Message,
                    Strings.Topbar_SeedFailCaption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
