using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Localization;

namespace Telrilor.Caisse.Desktop.Views.Modales
{
    /// <summary>
    /// Modale tactile pour modifier un prix de vente.
    /// Pavé numérique.
    ///
    /// Séparateur décimal : celui de la culture courante (virgule en FR/TN).
    /// Le bouton décimal s'adapte (lit la culture à l'ouverture).
    /// </summary>
    public partial class PriceEditWindow : Window
    {
        public decimal NewPrix { get; private set; }
        private readonly string _sep;
        private bool _pristine = true;

        public PriceEditWindow(string libelle, decimal currentPrix)
        {
            InitializeComponent();

            // Lit le séparateur décimal de la culture courante (FR/TN : ",")
            _sep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            DecimalKey.Content = _sep;

            ProduitText.Text = libelle;
            // Affichage avec au plus 3 décimales au format de la culture (virgule FR/TN).
            PrixBox.Text = currentPrix.ToString("0.###", CultureInfo.CurrentCulture);

            // Marque "pas pristine" dès qu'un touche est pressée (clavier physique).
            PrixBox.PreviewKeyDown += (s, e) => { _pristine = false; };

            Loaded += (s, e) =>
            {
                PrixBox.Focus();
                PrixBox.SelectAll();
            };
        }

        private void Digit_Click(object sender, RoutedEventArgs e)
        {
            var tag = (string)((Button)sender).Tag;
            if (_pristine) { PrixBox.Text = ""; _pristine = false; }
            if (PrixBox.Text == "0") PrixBox.Text = "";
            PrixBox.Text += tag;
            MoveEnd();
        }

        private void Decimal_Click(object sender, RoutedEventArgs e)
        {
            if (_pristine) { PrixBox.Text = "0"; _pristine = false; }
            if (string.IsNullOrEmpty(PrixBox.Text)) PrixBox.Text = "0";
            if (!PrixBox.Text.Contains(_sep)) PrixBox.Text += _sep;
            MoveEnd();
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            _pristine = false;
            if (PrixBox.Text.Length > 0)
                PrixBox.Text = PrixBox.Text.Substring(0, PrixBox.Text.Length - 1);
            MoveEnd();
        }

        private void MoveEnd()
        {
            PrixBox.CaretIndex = PrixBox.Text.Length;
        }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            if (!Common.ModalHelpers.TryParseDecimal(PrixBox.Text, out decimal p) || p <= 0)
            {
                ErrorText.Text = Strings.PriceEdit_Invalid;
                PrixBox.Focus();
                return;
            }
            NewPrix = Math.Round(p, 3);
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
