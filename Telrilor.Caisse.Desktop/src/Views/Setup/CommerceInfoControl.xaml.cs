using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop.Localization;

namespace Telrilor.Caisse.Desktop.Views.Setup
{
    /// <summary>
    /// Setup wizard step for the identity of the organization: trade name, tax ID,
    /// registered name, address, phone, optional logo, and the cash register's serial number.
    /// </summary>
    public partial class CommerceInfoControl : UserControl
    {
        /// <summary>Loaded/picked logo bytes; null when the commerce has no logo.</summary>
        private byte[] _logo;

        public CommerceInfoControl()
        {
            InitializeComponent();
        }

        /// <summary>Pre-fills the fields from existing commerce data.
        /// Null values are accepted and leave the corresponding field empty.</summary>
        public void Load(
            string nom, string mf, string denomination, string adresse,
            string telephone, string numeroSerie, byte[] logo)
        {
            NomBox.Text = nom;
            MfBox.Text = mf;
            DenomBox.Text = denomination;
            AdresseBox.Text = adresse;
            TelBox.Text = telephone;
            SerieBox.Text = numeroSerie;
            _logo = logo;
            // An empty array shows as no logo, but it is still stored and later passed to the
            // model unchanged.
            LogoStatus.Text = (logo != null && logo.Length > 0)
                ? Strings.CommerceInfo_LogoSet
                : Strings.CommerceInfo_LogoNone;
        }

        /// <summary>Copies the values typed in this step into <paramref name="m"/>;
        /// trims surrounding whitespace but never invents or defaults anything.</summary>
        public void FillModel(SetupModel m)
        {
            // The null guard means every text field reaches the model as a string, empty when
            // blank, never null.
            m.NomCommerce = (NomBox.Text ?? string.Empty).Trim();
            m.MatriculeFiscal = (MfBox.Text ?? string.Empty).Trim();
            m.DenominationSociale = (DenomBox.Text ?? string.Empty).Trim();
            m.Adresse = (AdresseBox.Text ?? string.Empty).Trim();
            m.Telephone = (TelBox.Text ?? string.Empty).Trim();
            m.NumeroSerieCaisse = (SerieBox.Text ?? string.Empty).Trim();
            m.Logo = _logo;
        }

        /// <summary>Returns an error message when a required field is
        /// missing, or null when the step can be completed. Name, tax ID, address and
        /// phone are required; logo and serial number are optional.</summary>
        public string Validate()
        {
            // Whitespace-only input counts as missing, matching the trim in FillModel. Checks run
            // in field order and only the first missing field is reported.
            if (string.IsNullOrWhiteSpace(NomBox.Text))
                return Strings.CommerceInfo_ValidationNom;
            if (string.IsNullOrWhiteSpace(MfBox.Text))
                return Strings.CommerceInfo_ValidationMatricule;
            if (string.IsNullOrWhiteSpace(AdresseBox.Text))
                return Strings.CommerceInfo_ValidationAdresse;
            if (string.IsNullOrWhiteSpace(TelBox.Text))
                return Strings.CommerceInfo_ValidationTelephone;
            return null;
        }

        private void PickLogo_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog
            {
                Title = Strings.CommerceInfo_ChooseLogoTitle,
                Filter = Strings.CommerceInfo_ImageFilter + "|*.png;*.jpg;*.jpeg;*.bmp"
            };
            // ShowDialog returns a nullable bool; anything but true, including cancel, leaves the
            // logo and status unchanged.
            if (dlg.ShowDialog() != true) return;
            try
            {
                // The field changes only after the whole file is read, so a failed read keeps the
                // previous logo while the status reports the failure.
                _logo = File.ReadAllBytes(dlg.FileName);
                LogoStatus.Text = Strings.CommerceInfo_LogoSetPrefix + Path.GetFileName(dlg.FileName) + ")";
            }
            catch
            {
                LogoStatus.Text = Strings.CommerceInfo_LogoReadFail;
            }
        }
    }
}
