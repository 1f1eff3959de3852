using System;
using System.Windows;

namespace Telrilor.Caisse.Desktop.Views.Modales
{
    /// <summary>
    /// Ticket preview window — presents a ticket text built by the caller. No printer
    /// contact, no ESC/POS interpretation. Read-only, monospace, scrollable, with Fermer
    /// (and the window close button, same as any other).
    /// </summary>
    public partial class TicketPreviewWindow : Window
    {
        public TicketPreviewWindow(string title, string content)
        {
            InitializeComponent();
            // A blank title keeps the default title and header from the XAML.
            if (!string.IsNullOrWhiteSpace(title))
            {
                Title = title;
                HeaderText.Text = title;
            }
            // Null content is shown as an empty box rather than failing.
            ContentBox.Text = content ?? string.Empty;
        }

        /// <summary>
        /// Opens the preview modally on the UI thread, owned by the main window when that one
        /// is loaded. Never throws — a preview failure must never block an actual payment or
        /// cash-drawer opening.
        /// </summary>
        public static void ShowPreview(string title, string content)
        {
            try
            {
                var app = Application.Current;
                // Without a running application or dispatcher, nothing is shown and nothing is
                // thrown.
                if (app == null || app.Dispatcher == null) return;
                // Invoke is synchronous, so the caller waits until the preview is closed.
                app.Dispatcher.Invoke(() =>
                {
                    var w = new TicketPreviewWindow(title, content);
                    var main = app.MainWindow;
                    // The main window is used as owner only once it is loaded. The reference check
                    // stops the window from owning itself.
                    if (main != null && !ReferenceEquals(main, w) && main.IsLoaded)
                    {
                        // If setting the owner fails, the preview is still shown, just without an
                        // owner.
                        try { w.Owner = main; } catch { }
                    }
                    w.ShowDialog();
                });
            }
            catch
            {
                // Un aperçu impossible ne doit jamais bloquer la suite (paiement ou ouverture
                // de tiroir-caisse).
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Close errors are ignored so that closing the preview can never throw back into the
            // caller.
            try { Close(); } catch { }
        }
    }
}
