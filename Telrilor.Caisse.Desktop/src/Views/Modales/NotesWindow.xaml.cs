/*
 * Edits the free-form comment attached to the current ticket and returns it through Comment when
 * the dialog result is true.
 */
using System.Windows;

namespace Telrilor.Caisse.Desktop.Views.Modales
{
    /// <summary>
    /// Saisie d'un commentaire libre associé au ticket en cours.
    /// </summary>
    public partial class NotesWindow : Window
    {
        public string Comment { get; private set; }

        public NotesWindow(string initialComment)
        {
            InitializeComponent();
            CommentBox.Text = initialComment ?? string.Empty;
            CommentBox.Focus();
            CommentBox.SelectAll();
        }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            // Text that is empty or only whitespace becomes null rather than an empty string, so
            // clearing the box removes the comment. Any other text is kept with its surrounding
            // spaces trimmed.
            Comment = string.IsNullOrWhiteSpace(CommentBox.Text) ? null : CommentBox.Text.Trim();
            DialogResult = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
