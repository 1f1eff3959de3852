/*
 * Lets the cashier change the quantity, unit price and discount percentage of one sale line, or
 * ask for its deletion. The constructor copies the line's values into the text boxes using the
 * current culture. Apply_Click parses them back with TryParseDecimal, checks their ranges and
 * writes them to the view model only when all three pass. The caller reads DialogResult and
 * DeleteRequested once the window closes.
 */
using System;
using System.Globalization;
using System.Windows;
using Telrilor.Caisse.Desktop.Localization;
using Telrilor.Caisse.Desktop.ViewModels;

namespace Telrilor.Caisse.Desktop.Views.Modales
{
    /// <summary>
    /// Modale d'édition d'une ligne du panier de vente.
    /// </summary>
    public partial class EditLigneWindow : Window
    {
        private readonly LigneVenteViewModel _ligne;

        /// <summary>
        /// Only Delete_Click sets this. Deletion also closes with DialogResult true, so callers
        /// must check this flag to tell a deletion from an applied edit; the line itself is left
        /// unchanged.
        /// </summary>
        public bool DeleteRequested { get; private set; }

        public EditLigneWindow(LigneVenteViewModel ligne)
        {
            InitializeComponent();
            _ligne = ligne;

            // With a null line the fields stay empty, and Apply simply closes with false.
            if (_ligne != null)
            {
                LibelleText.Text = _ligne.Libelle;
                NumeroText.Text = _ligne.Numero.ToString(CultureInfo.CurrentCulture);
                QuantiteBox.Text = _ligne.Quantite.ToString("0.###", CultureInfo.CurrentCulture);
                PrixBox.Text = _ligne.Prix.ToString("0.000", CultureInfo.CurrentCulture);
                RemiseBox.Text = _ligne.RemisePct.ToString("0.###", CultureInfo.CurrentCulture);
            }

            QuantiteBox.Focus();
            QuantiteBox.SelectAll();
        }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            if (_ligne == null)
            {
                DialogResult = false;
                Close();
                return;
            }

            // Fields are checked in order: quantity, then price, then discount. The first invalid
            // one gets the error and focus, and nothing has been written to the line yet.
            decimal quantite;
            if (!TryParseDecimal(QuantiteBox.Text, out quantite) || quantite <= 0m)
            {
                ErrorText.Text = Strings.EditLigne_QuantiteInvalide;
                QuantiteBox.Focus();
                return;
            }

            decimal prix;
            if (!TryParseDecimal(PrixBox.Text, out prix) || prix < 0m)
            {
                ErrorText.Text = Strings.EditLigne_PrixInvalide;
                PrixBox.Focus();
                return;
            }

            decimal remise;
            // Both discount bounds are inclusive: 0 and 100 pass, while 100.5 fails.
            if (!TryParseDecimal(RemiseBox.Text, out remise) || remise < 0m || remise > 100m)
            {
                ErrorText.Text = Strings.EditLigne_RemiseInvalide;
                RemiseBox.Focus();
                return;
            }

            _ligne.Quantite = quantite;
            _ligne.Prix = prix;
            _ligne.RemisePct = remise;

            DialogResult = true;
            Close();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            DeleteRequested = true;
            DialogResult = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Accepts a comma or a dot as the decimal separator: "2,5" becomes "2.5" and parses as 2.5
        /// under the invariant culture. Blank or whitespace input returns false with value 0.
        /// </summary>
        private static bool TryParseDecimal(string raw, out decimal value)
        {
            if (string.IsNullOrWhiteSpace(raw))
            {
                value = 0m;
                return false;
            }

            string normalized = raw.Trim().Replace(',', '.');
            return decimal.TryParse(normalized, NumberStyles.Number,
                CultureInfo.InvariantCulture, out value);
        }
    }
}
