using System;
using System.Data.Entity;
using System.Linq;
using System.Windows;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Caisse.Desktop.Localization;
using Telrilor.Models;

namespace Telrilor.Caisse.Desktop.Views.Modales
{
    /// <summary>
    /// Modale pour changer son PIN. Vérifie l'ancien PIN avant
    /// d'accepter le nouveau — sécurité de base (sinon n'importe quel
    /// utilisateur connecté pourrait usurper n'importe quel autre).
    ///
    /// Le nouveau PIN est stocké haché (UserService.HashPin) dans AspNetUser.PIN.
    /// </summary>
    public partial class ChangePinWindow : Window
    {
        // true si appelée forcée à l'ouverture (PIN temporaire). Empêche
        // alors l'utilisateur d'annuler / fermer la fenêtre via la croix
        // tant que le PIN n'a pas été effectivement changé. Drapeau
        // have_to_change_pin remis à 0 à la validation.
        private readonly bool _forced;

        public ChangePinWindow(bool forced = false)
        {
            InitializeComponent();
            _forced = forced;
            UserText.Text = string.Format(
                Strings.ChangePin_UserLabel,
                UserSession.DisplayName ?? UserSession.UserName ?? "(?)");
            if (_forced)
            {
                Title = Strings.ChangePin_TitleForced;
                // Désactive le bouton Annuler : pas d'échappatoire sans avoir
                // changé le PIN. Le bouton est masqué plutôt que disabled
                // pour qu'on ne puisse pas non plus cliquer dessus.
                CancelButton.Visibility = System.Windows.Visibility.Collapsed;
                ErrorText.Text = Strings.ChangePin_TemporaireMsg;
            }
            Loaded += (_, __) => { OldPinBox.Focus(); };
        }

        // Bloque la fermeture via la croix / Alt+F4 quand le PIN est forcé
        // mais pas encore changé. Dès que _forced==false ou que DialogResult
        // est positionné (PIN changé), la fermeture passe.
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (_forced && DialogResult != true)
            {
                e.Cancel = true;
                return;
            }
            base.OnClosing(e);
        }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            ErrorText.Text = string.Empty;
            string oldPin = OldPinBox.Password ?? string.Empty;
            string newPin = NewPinBox.Password ?? string.Empty;
            string confirm = ConfirmPinBox.Password ?? string.Empty;

            if (string.IsNullOrEmpty(oldPin))
            {
                ErrorText.Text = Strings.ChangePin_SaisirAncien;
                OldPinBox.Focus();
                return;
            }
            if (string.IsNullOrEmpty(newPin))
            {
                ErrorText.Text = Strings.ChangePin_SaisirNouveau;
                NewPinBox.Focus();
                return;
            }
            if (newPin.Length < 4)
            {
                ErrorText.Text = string.Format(Strings.ChangePin_LongueurMin, 4);
                NewPinBox.Focus();
                return;
            }
            // PIN numérique : cohérent avec la saisie au login clavier numérique.
            if (!newPin.All(char.IsDigit))
            {
                ErrorText.Text = Strings.ChangePin_Numerique;
                NewPinBox.Focus();
                return;
            }
            if (newPin == oldPin)
            {
                ErrorText.Text = Strings.ChangePin_DifferentAncien;
                NewPinBox.Focus();
                return;
            }
            if (newPin != confirm)
            {
                ErrorText.Text = Strings.ChangePin_ConfirmationKO;
                ConfirmPinBox.Focus();
                return;
            }
            if (string.IsNullOrEmpty(UserSession.UserId))
            {
                ErrorText.Text = Strings.ChangePin_SessionInvalide;
                return;
            }

            // SaveChanges est SYNCHRONE : pas de .Wait() dans un handler UI.
            string saveError = null;
            int? affected = null;
            try
            {
                using (var ctx = AppDbContextFactory.Create())
                {
                    string uid = UserSession.UserId;
                    var u = ctx.Set<AspNetUser>().FirstOrDefault(x => x.Id == uid);
                    if (u == null || !UserService.PinMatches(u.PIN, oldPin))
                    {
                        saveError = Strings.ChangePin_AncienIncorrect;
                    }
                    else
                    {
                        u.PIN = UserService.HashPin(newPin);
                        // Si on était en mode "PIN temporaire forcé", on remet
                        // le drapeau à 0 dès que l'utilisateur a choisi son
                        // nouveau PIN.
                        u.have_to_change_pin = false;
                        // Marque les colonnes modifiées pour le change-tracking.
                        ctx.Entry(u).Property(x => x.PIN).IsModified = true;
                        ctx.Entry(u).Property(x => x.have_to_change_pin).IsModified = true;
                        affected = ctx.SaveChanges();
                    }
                }
            }
            catch (Exception ex) { saveError = ex.Message; }

            if (saveError != null)
            {
                ErrorText.Text = saveError;
                // Focus de retour : si l'ancien PIN est faux, on lui redonne le focus
                if (string.Equals(saveError, Strings.ChangePin_AncienIncorrect, System.StringComparison.Ordinal))
                {
                    OldPinBox.Clear();
                    OldPinBox.Focus();
                }
                return;
            }
            if (affected == null || affected <= 0)
            {
                ErrorText.Text = Strings.ChangePin_NonModifie;
                return;
            }

            // Le PIN est sauvegardé — levée du flag forcé côté mémoire.
            UserSession.ClearMustChangePin();

            MessageBox.Show(this,
                Strings.ChangePin_Succes,
                Strings.ChangePin_SuccesTitle,
                MessageBoxButton.OK, MessageBoxImage.Information);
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
