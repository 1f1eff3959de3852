using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Localization;

namespace Telrilor.Caisse.Desktop.Views.Modales
{
    /// <summary>
    /// Boîte de saisie du montant reçu en espèces.
    /// Clavier PROPRE au composant (chiffres, séparateur décimal, effacer, montants
    /// rapides, « Exact », « Appliquer ») + navigation clavier matérielle.
    ///
    /// Reçu pré-rempli au montant exact dû. L'opérateur ajuste.
    /// </summary>
    public partial class PayCashWindow : Window
    {
        private readonly decimal _resteInitial;

        public decimal MontantSaisi { get; private set; }

        /// <summary>Vrai tant que l'utilisateur n'a pas modifié le montant pré-rempli :
        /// la première touche remplace la valeur au lieu de s'y concaténer.</summary>
        private bool _pristine = true;

        private readonly string _sep;

        /// <summary>
        /// The same three-decimal format is used throughout for amounts due and change.
        /// </summary>
        public PayCashWindow(decimal resteAPayer)
        {
            InitializeComponent();
            _resteInitial = resteAPayer;
            _sep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            DecimalKey.Content = _sep;

            ResteText.Text = resteAPayer.ToString("0.000", CultureInfo.CurrentCulture);
            MontantBox.Text = resteAPayer.ToString("0.000", CultureInfo.CurrentCulture);
            // On suit les modifications y compris par clavier matériel
            // (la majorité des modificatifs passent déjà par les boutons du composant).
            MontantBox.TextChanged += MontantBox_TextChanged;
            // Any physical key press ends the pristine state, so later keypad taps append to the
            // text instead of replacing it.
            MontantBox.PreviewKeyDown += (s, e) => _pristine = false;
            MontantBox.Focus();
            MontantBox.SelectAll();
        }      

        // --------------------------------------------------------------------
        // Clavier numérique à l'écran
        // --------------------------------------------------------------------
        private void Digit_Click(object sender, RoutedEventArgs e)
        {
            string digit = (string)((Button)sender).Tag;
            // The first keypad digit replaces the pre-filled amount. A lone 0 is also replaced so
            // the entry has no leading zero: pressing 5 on "0" gives "5".
            if (_pristine) { MontantBox.Text = ""; _pristine = false; }
            if (MontantBox.Text == "0") MontantBox.Text = "";
            MontantBox.Text += digit;
            MoveCaretEnd();
        }

        private void Decimal_Click(object sender, RoutedEventArgs e)
        {
            // A separator pressed first, or on an empty box, gives "0" plus the separator. A
            // second separator is ignored.
            if (_pristine) { MontantBox.Text = "0"; _pristine = false; }
            if (string.IsNullOrEmpty(MontantBox.Text)) MontantBox.Text = "0";
            if (!MontantBox.Text.Contains(_sep)) MontantBox.Text += _sep;
            MoveCaretEnd();
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            _pristine = false;
            if (MontantBox.Text.Length > 0)
                MontantBox.Text = MontantBox.Text.Substring(0, MontantBox.Text.Length - 1);
            MoveCaretEnd();
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            _pristine = false;
            MontantBox.Text = "";
            MontantBox.Focus();
        }

        private void Exact_Click(object sender, RoutedEventArgs e)
        {
            _pristine = false;
            MontantBox.Text = _resteInitial.ToString("0.000", CultureInfo.CurrentCulture);
            MoveCaretEnd();
        }

        /// <summary>Coupure rapide : cumule la valeur du bouton au montant saisi.</summary>
        private void Denom_Click(object sender, RoutedEventArgs e)
        {
            decimal valeur;
            if (!decimal.TryParse((string)((Button)sender).Tag,
                NumberStyles.Any, CultureInfo.InvariantCulture, out valeur)) return;

            decimal actuel = 0;
            if (!_pristine) ModalHelpers.TryParseDecimal(MontantBox.Text, out actuel);
            _pristine = false;

            decimal total = actuel + valeur;
            // "0.###" drops trailing zeros, so 30 shows as "30" instead of "30.000".
            MontantBox.Text = total.ToString("0.###", CultureInfo.CurrentCulture);
            MoveCaretEnd();
        }

        private void MoveCaretEnd()
        {
            MontantBox.CaretIndex = MontantBox.Text.Length;
        }

        private void MontantBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            decimal saisi;
            // If the text cannot be parsed, for example when it is empty, the full amount due is
            // shown again.
            if (!ModalHelpers.TryParseDecimal(MontantBox.Text, out saisi))
            {
                ResteLabel.Text = Strings.PayCash_RemainderLabel;
                ResteText.Text = _resteInitial.ToString("0.000", CultureInfo.CurrentCulture);
                return;
            }
            // Le libellé du montant est DYNAMIQUE. Si le client paie plus que
            // le reste à payer, il s'agit de la monnaie à rendre ("CHANGE A RENDRE :
            // X") et son montant est rendu explicite, au lieu d'un montant restant
            // comme implicitement négatif.
            if (saisi > _resteInitial)
            {
                ResteLabel.Text = Strings.PayCash_ChangeLabel;
                ResteText.Text = (saisi - _resteInitial).ToString("0.000", CultureInfo.CurrentCulture);
            }
            else
            {
                ResteLabel.Text = Strings.PayCash_RemainderLabel;
                ResteText.Text = (_resteInitial - saisi).ToString("0.000", CultureInfo.CurrentCulture);
            }
        }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            // A zero or negative amount is rejected as well as text that cannot be parsed.
            // MontantSaisi is set only on success.
            if (!ModalHelpers.TryParseDecimal(MontantBox.Text, out decimal montant) || montant <= 0)
            {
                ErrorText.Text = Strings.PayCash_AmountInvalid;
                MontantBox.Focus();
                return;
            }
            MontantSaisi = montant;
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
