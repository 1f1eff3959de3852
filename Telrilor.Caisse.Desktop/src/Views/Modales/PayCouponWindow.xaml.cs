/*
 * Records one coupon payment toward a sale, with its amount and a required coupon number. The
 * amount box starts at the remaining total, and each edit shows either the amount still owed or
 * the change, both measured from that starting total. On Apply, a positive amount and a non-blank
 * coupon number are required before MontantSaisi and NumCoupon are set and the window closes with
 * true.
 */
using System;
using System.Globalization;
using System.Windows;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Localization;

namespace Telrilor.Caisse.Desktop.Views.Modales
{
    /// <summary>
    /// Modale mixte « Coupon » : saisie du montant et du numéro de coupon.
    /// </summary>
    public partial class PayCouponWindow : Window
    {
        /// <summary>
        /// The remainder captured at construction. The live display always subtracts from this
        /// value.
        /// </summary>
        private readonly decimal _resteInitial;

        /// <summary>Montant saisi (positif, lecture seule).</summary>
        public decimal MontantSaisi { get; private set; }

        /// <summary>Numéro de coupon (lecture seule).</summary>
        public string NumCoupon { get; private set; }

        public PayCouponWindow(decimal resteAPayer)
        {
            InitializeComponent();

            _resteInitial = resteAPayer;
            ResteText.Text = resteAPayer.ToString("0.000", CultureInfo.CurrentCulture);
            MontantBox.Text = resteAPayer.ToString("0.000", CultureInfo.CurrentCulture);
            // Attached only after the prefill, so the initial assignment does not fire the
            // handler.
            MontantBox.TextChanged += MontantBox_TextChanged;

            NumCouponBox.Focus();
        }

        private void MontantBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            decimal saisi;
            // Text such as "abc" resets the display to the remainder label and the untouched
            // initial amount.
            if (!ModalHelpers.TryParseDecimal(MontantBox.Text, out saisi))
            {
                ResteLabel.Text = Strings.PayCoupon_RemainderLabel;
                ResteText.Text = _resteInitial.ToString("0.000", CultureInfo.CurrentCulture);
                return;
            }

            // With a remainder of 8.000, typing 10 shows the change label with 2.000.
            if (saisi > _resteInitial)
            {
                ResteLabel.Text = Strings.PayCoupon_ChangeLabel;
                ResteText.Text = (saisi - _resteInitial).ToString("0.000", CultureInfo.CurrentCulture);
            }
            else
            {
                ResteLabel.Text = Strings.PayCoupon_RemainderLabel;
                ResteText.Text = (_resteInitial - saisi).ToString("0.000", CultureInfo.CurrentCulture);
            }
        }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            decimal montant;
            // Zero, negative and unparsable amounts are rejected; there is no upper limit.
            if (!ModalHelpers.TryParseDecimal(MontantBox.Text, out montant) || montant <= 0m)
            {
                ErrorText.Text = Strings.PayCoupon_AmountInvalid;
                MontantBox.Focus();
                return;
            }

            if (string.IsNullOrWhiteSpace(NumCouponBox.Text))
            {
                ErrorText.Text = Strings.PayCoupon_NumberRequired;
                NumCouponBox.Focus();
                return;
            }

            MontantSaisi = montant;
            // The coupon number is stored trimmed.
            NumCoupon = NumCouponBox.Text.Trim();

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
