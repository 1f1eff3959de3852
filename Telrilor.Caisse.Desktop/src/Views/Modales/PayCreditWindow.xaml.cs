/*
 * Takes the amount paid against a customer's outstanding credit, starting with the full remainder
 * already filled in. While the user types, the label switches between remainder and change
 * depending on whether the amount exceeds what was owed. Apply_Click then checks the amount and
 * exposes it as MontantSaisi.
 */
using System.Windows;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Localization;

namespace Telrilor.Caisse.Desktop.Views.Modales
{
    /// <summary>
    /// Saisie du montant réglé sur un crédit client.
    /// Affiche en direct le reste à payer / la monnaie rendue.
    /// </summary>
    public partial class PayCreditWindow : Window
    {
        /// <summary>
        /// Amount owed when the dialog opened. Every preview is computed against this value, never
        /// against an earlier entry.
        /// </summary>
        private readonly decimal _resteInitial;

        public decimal MontantSaisi { get; private set; }

        public PayCreditWindow(decimal resteAPayer)
        {
            InitializeComponent();
            _resteInitial = resteAPayer;

            ResteText.Text = resteAPayer.ToString("0.000", System.Globalization.CultureInfo.CurrentCulture);
            MontantBox.Text = resteAPayer.ToString("0.000", System.Globalization.CultureInfo.CurrentCulture);
            // Subscribing after the pre-fill keeps that first assignment from running this
            // handler, since ResteText already shows the full remainder.
            MontantBox.TextChanged += MontantBox_TextChanged;
            MontantBox.Focus();
            MontantBox.SelectAll();
        }

        private void MontantBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // If the text cannot be parsed, the preview falls back to showing the full initial
            // remainder.
            if (!ModalHelpers.TryParseDecimal(MontantBox.Text, out var montant))
            {
                ResteLabel.Text = Strings.PayCredit_RemainderLabel;
                ResteText.Text = _resteInitial.ToString("0.000", System.Globalization.CultureInfo.CurrentCulture);
                return;
            }

            // With 10.000 owed, typing 12 shows change of 2.000, typing 4 shows a remainder of
            // 6.000, and typing exactly 10 shows a remainder of 0.000.
            if (montant > _resteInitial)
            {
                ResteLabel.Text = Strings.PayCredit_ChangeLabel;
                ResteText.Text = (montant - _resteInitial).ToString("0.000", System.Globalization.CultureInfo.CurrentCulture);
            }
            else
            {
                ResteLabel.Text = Strings.PayCredit_RemainderLabel;
                ResteText.Text = (_resteInitial - montant).ToString("0.000", System.Globalization.CultureInfo.CurrentCulture);
            }
        }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            // Overpayment is accepted here. Only amounts that are unparsable, zero or negative are
            // refused.
            if (!ModalHelpers.TryParseDecimal(MontantBox.Text, out var montant) || montant <= 0)
            {
                ErrorText.Text = Strings.PayCredit_AmountInvalid;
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
