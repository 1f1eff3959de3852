/*
 * Asks for a discount percentage applied to the whole basket and exposes it as RemisePct once the
 * dialog returns true.
 */
using System.Windows;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Localization;

namespace Telrilor.Caisse.Desktop.Views.Modales
{
    /// <summary>
    /// Saisie d'un pourcentage de remise appliqué globalement sur le panier.
    /// </summary>
    public partial class RemiseGlobaleWindow : Window
    {
        public decimal RemisePct { get; private set; }

        public RemiseGlobaleWindow()
        {
            InitializeComponent();
            RemiseBox.Text = "0";
            RemiseBox.Focus();
            RemiseBox.SelectAll();
        }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            // The accepted range is 0 to 100 inclusive, so the default "0" can be applied
            // unchanged. Unparsable text, or a value such as "-1" or "150", keeps the dialog open
            // with an error and focus back on the box.
            if (!ModalHelpers.TryParseDecimal(RemiseBox.Text, out var pct) || pct < 0 || pct > 100)
            {
                ErrorText.Text = Strings.RemiseGlobale_Invalid;
                RemiseBox.Focus();
                return;
            }

            RemisePct = pct;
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
