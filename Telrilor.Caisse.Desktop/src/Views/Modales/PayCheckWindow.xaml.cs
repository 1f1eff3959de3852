/*
 * Records one cheque payment toward a sale: the amount, a required cheque number and bank, and an
 * optional holder name. The amount box is prefilled with the remaining total and updates a
 * remainder-or-change display on every edit. Apply_Click checks the amount and the required
 * fields, then stores the trimmed values in the read-only properties. These are meaningful only
 * when DialogResult is true; a cancel leaves them at 0 and null.
 */
using System;
using System.Globalization;
using System.Windows;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Localization;

namespace Telrilor.Caisse.Desktop.Views.Modales
{
    /// <summary>
    /// Modale de saisie d'un paiement mixte par chèque.
    /// </summary>
    public partial class PayCheckWindow : Window
    {
        /// <summary>
        /// The remaining amount given at construction. It is the fixed reference for every live
        /// remainder or change calculation.
        /// </summary>
        private readonly decimal _resteInitial;

        /// <summary>Montant saisi (positif, lecture seule).</summary>
        public decimal MontantSaisi { get; private set; }

        /// <summary>Numéro du chèque (lecture seule).</summary>
        public string NumCheque { get; private set; }

        /// <summary>Banque émettrice (lecture seule).</summary>
        public string Banque { get; private set; }

        /// <summary>Titulaire du chèque (lecture seule, peut être null).</summary>
        public string Titulaire { get; private set; }

        public PayCheckWindow(decimal resteAPayer)
        {
            InitializeComponent();

            _resteInitial = resteAPayer;
            ResteText.Text = resteAPayer.ToString("0.000", CultureInfo.CurrentCulture);
            MontantBox.Text = resteAPayer.ToString("0.000", CultureInfo.CurrentCulture);
            // Subscribing after the prefill means the initial text assignment does not trigger the
            // handler.
            MontantBox.TextChanged += MontantBox_TextChanged;

            NumChequeBox.Focus();
        }

        private void MontantBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            decimal saisi;
            if (!ModalHelpers.TryParseDecimal(MontantBox.Text, out saisi))
            {
                ResteLabel.Text = Strings.PayCheck_RemainderLabel;
                ResteText.Text = _resteInitial.ToString("0.000", CultureInfo.CurrentCulture);
                return;
            }

            // An exact amount goes to the else branch: with a remainder of 30.000, typing 30 shows
            // the remainder label with 0.000.
            if (saisi > _resteInitial)
            {
                ResteLabel.Text = Strings.PayCheck_ChangeLabel;
                ResteText.Text = (saisi - _resteInitial).ToString("0.000", CultureInfo.CurrentCulture);
            }
            else
            {
                ResteLabel.Text = Strings.PayCheck_RemainderLabel;
                ResteText.Text = (_resteInitial - saisi).ToString("0.000", CultureInfo.CurrentCulture);
            }
        }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            decimal montant;
            // A zero, negative or unparsable amount is rejected. An amount larger than the
            // remainder is allowed.
            if (!ModalHelpers.TryParseDecimal(MontantBox.Text, out montant) || montant <= 0m)
            {
                ErrorText.Text = Strings.PayCheck_AmountInvalid;
                MontantBox.Focus();
                return;
            }

            // The required fields are checked number first, then bank. The first blank one
            // receives the error and focus.
            if (string.IsNullOrWhiteSpace(NumChequeBox.Text))
            {
                ErrorText.Text = Strings.PayCheck_NumberRequired;
                NumChequeBox.Focus();
                return;
            }

            if (string.IsNullOrWhiteSpace(BanqueBox.Text))
            {
                ErrorText.Text = Strings.PayCheck_BankRequired;
                BanqueBox.Focus();
                return;
            }

            MontantSaisi = montant;
            NumCheque = NumChequeBox.Text.Trim();
            Banque = BanqueBox.Text.Trim();
            // The holder is optional: whitespace-only input is stored as null.
            Titulaire = string.IsNullOrWhiteSpace(TitulaireBox.Text) ? null : TitulaireBox.Text.Trim();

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
