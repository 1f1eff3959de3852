/*
 * Records one card payment toward a sale: the amount, an optional card company, a required card
 * number and an optional transaction number. The amount box starts at the remaining total, and
 * each edit recomputes either what is still owed or the change due. Apply_Click validates the
 * inputs and copies the trimmed values into the read-only properties. The caller should read these
 * only after DialogResult is true; after a cancel they keep their defaults of 0 and null.
 */
using System;
using System.Globalization;
using System.Windows;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Localization;

namespace Telrilor.Caisse.Desktop.Views.Modales
{
    /// <summary>
    /// Modale de saisie d'un paiement mixte par carte bancaire.
    /// </summary>
    public partial class PayCarteWindow : Window
    {
        /// <summary>
        /// The remaining amount passed in at construction. Every live recalculation is measured
        /// from this value, not from the previous entry.
        /// </summary>
        private readonly decimal _resteInitial;

        /// <summary>Montant saisi (positif, lecture seule).</summary>
        public decimal MontantSaisi { get; private set; }

        /// <summary>Compagnie de la carte (lecture seule, peut être null).</summary>
        public string Compagnie { get; private set; }

        /// <summary>Numéro de carte (lecture seule).</summary>
        public string NumCarte { get; private set; }

        /// <summary>Numéro de transaction (lecture seule, peut être null).</summary>
        public string NumTransaction { get; private set; }

        public PayCarteWindow(decimal resteAPayer)
        {
            InitializeComponent();

            _resteInitial = resteAPayer;
            ResteText.Text = resteAPayer.ToString("0.000", CultureInfo.CurrentCulture);
            MontantBox.Text = resteAPayer.ToString("0.000", CultureInfo.CurrentCulture);
            // The handler is attached after the prefill, so setting the initial text does not run
            // it.
            MontantBox.TextChanged += MontantBox_TextChanged;

            CompagnieBox.Focus();
        }

        private void MontantBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            decimal saisi;
            // Unparsable text falls back to showing the full initial remainder.
            if (!ModalHelpers.TryParseDecimal(MontantBox.Text, out saisi))
            {
                ResteLabel.Text = Strings.PayCarte_RemainderLabel;
                ResteText.Text = _resteInitial.ToString("0.000", CultureInfo.CurrentCulture);
                return;
            }

            // With a remainder of 12.500, typing 20 shows the change label with 7.500, and typing
            // 5 shows the remainder label with 7.500.
            if (saisi > _resteInitial)
            {
                ResteLabel.Text = Strings.PayCarte_ChangeLabel;
                ResteText.Text = (saisi - _resteInitial).ToString("0.000", CultureInfo.CurrentCulture);
            }
            else
            {
                ResteLabel.Text = Strings.PayCarte_RemainderLabel;
                ResteText.Text = (_resteInitial - saisi).ToString("0.000", CultureInfo.CurrentCulture);
            }
        }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            decimal montant;
            // The amount only has to be positive. No upper bound is checked, so an amount above
            // the remainder is accepted.
            if (!ModalHelpers.TryParseDecimal(MontantBox.Text, out montant) || montant <= 0m)
            {
                ErrorText.Text = Strings.PayCarte_AmountInvalid;
                MontantBox.Focus();
                return;
            }

            if (string.IsNullOrWhiteSpace(NumCarteBox.Text))
            {
                ErrorText.Text = Strings.PayCarte_CardNumberRequired;
                NumCarteBox.Focus();
                return;
            }

            MontantSaisi = montant;
            // Blank optional fields become null rather than empty strings.
            Compagnie = string.IsNullOrWhiteSpace(CompagnieBox.Text) ? null : CompagnieBox.Text.Trim();
            NumCarte = NumCarteBox.Text.Trim();
            NumTransaction = string.IsNullOrWhiteSpace(NumTransactionBox.Text) ? null : NumTransactionBox.Text.Trim();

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
