/*
 * Collects a label, a price and a VAT percentage for a free-form item. The caller should read
 * Libelle, Prix and TvaPct only after the dialog returns true, because Apply_Click sets them
 * together and only once all three checks pass.
 */
using System.Windows;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Localization;

namespace Telrilor.Caisse.Desktop.Views.Modales
{
    /// <summary>
    /// Crée un article « forfait » (libellé, prix et TVA libres).
    /// </summary>
    public partial class ForfaitWindow : Window
    {
        /// <summary>
        /// Trimmed, non-empty label; stays null when the dialog is cancelled.
        /// </summary>
        public string Libelle { get; private set; }
        public decimal Prix { get; private set; }
        public decimal TvaPct { get; private set; }

        public ForfaitWindow()
        {
            InitializeComponent();
            // These defaults only pre-fill the boxes. The price of "0" is refused on apply, so the
            // user must type an amount.
            LibelleBox.Text = Strings.Forfait_DefaultItem;
            MontantBox.Text = "0";
            TvaBox.Text = "0";
            MontantBox.Focus();
            MontantBox.SelectAll();
        }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            var libelle = (LibelleBox.Text ?? string.Empty).Trim();
            if (string.IsNullOrEmpty(libelle))
            {
                ErrorText.Text = Strings.Forfait_LabelRequired;
                LibelleBox.Focus();
                return;
            }

            // Price must be strictly positive: "0" or "-5" shows the error and keeps the dialog
            // open.
            if (!ModalHelpers.TryParseDecimal(MontantBox.Text, out var prix) || prix <= 0)
            {
                ErrorText.Text = Strings.Forfait_AmountInvalid;
                MontantBox.Focus();
                return;
            }

            // VAT accepts 0 to 100 inclusive, so "0" and "100" pass while "101" or "-1" is
            // refused.
            if (!ModalHelpers.TryParseDecimal(TvaBox.Text, out var tva) || tva < 0 || tva > 100)
            {
                ErrorText.Text = Strings.Forfait_VatInvalid;
                TvaBox.Focus();
                return;
            }

            Libelle = libelle;
            Prix = prix;
            TvaPct = tva;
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
