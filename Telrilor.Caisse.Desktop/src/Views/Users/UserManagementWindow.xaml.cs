/*
 * A window for managing user accounts loads the account list through a service built per call and
 * filters it in memory as the search text changes. The grid selection enables the row actions.
 * Creating, editing and PIN reset each open a modal dialog that only checks input and hands back a
 * model or a PIN. The window then runs the matching service call through Execute, which opens a
 * new database context and either shows the failure message or reloads the list and shows a
 * success message. Deactivating asks for confirmation; activating does not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Caisse.Desktop.Localization;
using StringsRes = Telrilor.Caisse.Desktop.Localization.Strings;

namespace Telrilor.Caisse.Desktop.Views.Users
{
    /// <summary>
    ///     Ecran de gestion des comptes utilisateur. Liste
    ///     filtrable + actions Nouveau / Modifier / Reinitialiser le PIN / Activer-Desactiver.
    ///     Les regles metier et leurs messages viennent du service <see cref="UserService"/> partage ;
    ///     la vue se borne a porter les interactions. Chaque
    ///     operation ouvre son propre contexte EF (AppDbContextFactory.Create()).
    /// </summary>
    public partial class UserManagementWindow : Window
    {
        /// <summary>Ligne du tableau : formatte le <see cref="UserListItem"/> pour l'affichage.</summary>
        public class UserRowVM
        {
            /// <summary>
            /// Keeps the original item so Edit can pass it to the edit dialog and read IsAdmin,
            /// which the row does not expose.
            /// </summary>
            public UserListItem Source { get; }
            public UserRowVM(UserListItem s) { Source = s; }
            public string Id { get { return Source.Id; } }
            public string UserName { get { return Source.UserName; } }
            public string NomComplet { get { return Source.NomComplet; } }
            public string RoleLabel { get { return Source.RoleLabel; } }
            public bool IsActive { get { return Source.IsActive; } }
            public string EtatLabel
            {
                // Computed on each read from Source.IsActive, so the label always matches the flag
                // it wraps.
                get { return Source.IsActive ? StringsRes.UserMgmt_StateActive : StringsRes.UserMgmt_StateInactive; }
            }
        }

        /// <summary>
        /// Unfiltered rows from the last Reload; ApplyFilter builds the grid contents from this
        /// list, so typing a search never queries the database. It is replaced on each reload,
        /// never changed in place.
        /// </summary>
        private List<UserRowVM> _all = new List<UserRowVM>();

        public UserManagementWindow()
        {
            InitializeComponent();
            // The first load runs on Loaded; ShowInactive_Changed ignores events raised before
            // IsLoaded, so startup fetches the list here only.
            Loaded += (_, __) => { Reload(); SearchBox.Focus(); };
        }

        private void Reload()
        {
            StatusText.Text = string.Empty;
            // IsChecked is a nullable bool, so the indeterminate state counts as unchecked.
            bool includeInactive = ShowInactiveCheck.IsChecked == true;
            List<UserRowVM> list = null;
            string err = null;
            // A failure in context creation or in the query is caught, and its message is kept to
            // show after the context is disposed.
            try
            {
                using (var ctx = AppDbContextFactory.Create())
                {
                    var service = new UserService(ctx, new DesktopCurrentUser(), AppMode.IsConnected);
                    // ToList enumerates the result while the context is still open, before the
                    // using block disposes it.
                    list = service.ListUsers(includeInactive).Select(u => new UserRowVM(u)).ToList();
                }
            }
            catch (Exception ex)
            {
                err = ex.Message;
            }

            if (err != null)
            {
                StatusText.Text = StringsRes.UserMgmt_LoadError + err;
                // On failure the grid is emptied rather than left showing stale rows.
                _all = new List<UserRowVM>();
            }
            else
            {
                _all = list ?? new List<UserRowVM>();
            }
            // Runs on both paths, so the current search text is applied again and the button
            // states are refreshed.
            ApplyFilter();
        }

        /// <summary>Filtre client en memoire (drapeau accent-insensible) sur nom complet + identifiant.</summary>
        private void ApplyFilter()
        {
            var token = SearchBox.Text;
            // An empty or whitespace token shows every row (the _all list itself). Otherwise a row
            // is kept when either NomComplet or UserName matches the token through the helper.
            var filtered = string.IsNullOrWhiteSpace(token)
                ? _all
                : _all.Where(u => StringHelpers.ContainsCaseAndAccentInsensitive(u.NomComplet, token)
                               || StringHelpers.ContainsCaseAndAccentInsensitive(u.UserName, token)).ToList();
            // The visible set may no longer contain the selected row, so the buttons are refreshed
            // after each rebind.
            UsersGrid.ItemsSource = filtered;
            UpdateButtons();
        }

        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e) => ApplyFilter();

        private void ShowInactive_Changed(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded) return;
            Reload();
        }

        /// <summary>
        /// Null when nothing is selected, which every action handler checks before acting.
        /// </summary>
        private UserRowVM Selected { get { return UsersGrid.SelectedItem as UserRowVM; } }

        private void UsersGrid_SelectionChanged(object sender, SelectionChangedEventArgs e) => UpdateButtons();

        private void UpdateButtons()
        {
            var u = Selected;
            bool has = u != null;
            EditButton.IsEnabled = has;
            ResetPinButton.IsEnabled = has;
            ToggleActiveButton.IsEnabled = has;
            // With no selection the button shows the Activate text while disabled; otherwise it
            // offers the opposite of the row's current state.
            ToggleActiveButton.Content = has && u.IsActive ? StringsRes.UserMgmt_Deactivate : StringsRes.UserMgmt_Activate;
        }

        private void New_Click(object sender, RoutedEventArgs e)
        {
            // A null source puts the dialog in create mode, where a PIN is required.
            var dlg = new UserEditWindow(null) { Owner = this };
            // ShowDialog returns a nullable bool; a cancel or a plain close gives false or null
            // and nothing is saved.
            if (dlg.ShowDialog() != true) return;
            var model = dlg.Result;
            Execute(svc => svc.CreateUser(model, true), StringsRes.UserMgmt_AccountCreated);
        }

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            var row = Selected;
            if (row == null) return;
            var dlg = new UserEditWindow(row.Source) { Owner = this };
            if (dlg.ShowDialog() != true) return;
            var model = dlg.Result;
            // Changement de role effectif = l'ancien role differe de celui choisi.
            bool roleChanged = (row.Source.IsAdmin && model.Role != AppRole.Administrateur)
                            || (!row.Source.IsAdmin && model.Role == AppRole.Administrateur);
            // Both service calls share one context inside a single Execute, and the first failure
            // is returned at once. Example: a source with IsAdmin true and a chosen role of
            // Chocolatier gives roleChanged true, so SetRole runs after UpdateUser; admin to admin
            // skips it.
            Execute(svc =>
            {
                var profile = svc.UpdateUser(model);
                // A failed result goes back to Execute, which shows its Message unchanged.
                if (!profile.Success) return profile;
                if (roleChanged)
                {
                    var roleResult = svc.SetRole(model.Id, model.Role);
                    if (!roleResult.Success) return roleResult;
                }
                // This message is never shown: on success Execute replaces it with
                // successMessage.
                return Telrilor.BusinessLogic.Results.OperationResult.Ok("ok");
            }, StringsRes.UserMgmt_AccountUpdated);
        }

        private void ResetPin_Click(object sender, RoutedEventArgs e)
        {
            var sel = Selected;
            if (sel == null) return;
            // The display name is only shown in the dialog; a null name is replaced there by a
            // fallback label.
            var dlg = new ResetPinWindow(sel.NomComplet) { Owner = this };
            if (dlg.ShowDialog() != true) return;
            var newPin = dlg.NewPin;
            // Uses the row captured before the dialog opened, not a fresh read of Selected.
            Execute(svc => svc.ResetPin(sel.Id, newPin), StringsRes.UserMgmt_PinReset);
        }

        private void ToggleActive_Click(object sender, RoutedEventArgs e)
        {
            var sel = Selected;
            if (sel == null) return;
            // target is the state the account will get. Example: an active row gives target false,
            // which triggers the confirmation prompt below.
            bool target = !sel.IsActive;
            if (!target)
            {
                var confirm = MessageBox.Show(this,
                    StringsRes.UserMgmt_ConfirmDeactivatePrefix + sel.NomComplet + StringsRes.UserMgmt_ConfirmDeactivateSuffix,
                    StringsRes.UserMgmt_ConfirmDeactivateCaption, MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (confirm != MessageBoxResult.Yes) return;
            }
            // The success message is picked from target, so it names the state that was applied.
            Execute(svc => svc.SetActive(sel.Id, target),
                         target ? StringsRes.UserMgmt_AccountActivated : StringsRes.UserMgmt_AccountDeactivated);
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult only works when the window was opened with ShowDialog; on a
            // window opened with Show it throws InvalidOperationException.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Execute une operation du service dans son propre contexte puis recharge la liste
        /// et affiche le statut. Les messages renvoyes par le service sont affiches tels
        /// quels. Chaque clic = un contexte ouvert+ferme, jamais d'etat conserve entre deux.
        /// </summary>
        private void Execute(
            Func<UserService, Telrilor.BusinessLogic.Results.OperationResult> action,
            string successMessage)
        {
            // Clears any status left by the previous action before the new one runs.
            StatusText.Text = string.Empty;
            Telrilor.BusinessLogic.Results.OperationResult outcome = null;
            string exceptionMessage = null;
            try
            {
                using (var ctx = AppDbContextFactory.Create())
                {
                    var service = new UserService(ctx, new DesktopCurrentUser(), AppMode.IsConnected);
                    // The action runs inside the using block, so all of its service calls use this
                    // one context, and it is disposed when the action returns.
                    outcome = action(service);
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown by context creation or by the action itself are both caught
                // here.
                exceptionMessage = ex.Message;
            }

            if (exceptionMessage != null)
            {
                StatusText.Text = StringsRes.UserMgmt_Error + exceptionMessage;
                return;
            }
            // A null outcome is not treated as a failure and falls through to the success path.
            if (outcome != null && !outcome.Success)
            {
                StatusText.Text = outcome.Message;
                return;
            }
            // Queries again through a new context, so the grid shows the state after the change.
            Reload();
            // This must follow Reload, because Reload clears StatusText first; in the
            // reverse order the success message would be erased at once.
            StatusText.Text = successMessage;
        }
    }

    /// <summary>
    /// Dialogue de creation / modification d'un compte. <paramref name="source"/> = null en
    /// creation (le PIN initial d'au moins 4 chiffres est alors obligatoire et confirme) ; en
    /// modification, le PIN n'est pas demande. Aucune requete : le
    /// resultat est renvoye via <see cref="Result"/>, l'ecran appelant execute l'operation.
    /// </summary>
    public partial class UserEditWindow : Window
    {
        /// <summary>
        /// Same value as the constant in ResetPinWindow; both must change together to keep create
        /// and reset rules the same.
        /// </summary>
        private const int MinPinLength = 4;

        /// <summary>
        /// Stays null until Apply_Click passes validation; callers read it only after ShowDialog
        /// returns true.
        /// </summary>
        public UserEditModel Result { get; private set; }
        private readonly bool _isCreate;
        /// <summary>
        /// Null in create mode, and copied into the model's Id.
        /// </summary>
        private readonly string _id;

        public UserEditWindow(UserListItem source)
        {
            InitializeComponent();
            _isCreate = source == null;
            _id = source?.Id;

            if (_isCreate)
            {
                Title = StringsRes.UserEdit_HeadingNew;
                TitleText.Text = StringsRes.UserEdit_HeadingNew;
                // Index 0 maps to Chocolatier and 1 to Administrateur, the same mapping
                // Apply_Click uses, so the combo item order must match.
                RoleCombo.SelectedIndex = 0;
            }
            else
            {
                Title = StringsRes.UserEdit_HeadingEdit;
                TitleText.Text = StringsRes.UserEdit_HeadingEdit;
                NomCompletBox.Text = source.NomComplet;
                UserNameBox.Text = source.UserName;
                EmailBox.Text = source.Email;
                FonctionBox.Text = source.Fonction;
                RoleCombo.SelectedIndex = source.IsAdmin ? 1 : 0;
                // PIN fields are hidden in edit mode, and Apply_Click skips the PIN checks there,
                // so Pin stays null.
                PinLabel.Visibility = Visibility.Collapsed;
                PinBox.Visibility = Visibility.Collapsed;
                PinConfirmLabel.Visibility = Visibility.Collapsed;
                PinConfirmBox.Visibility = Visibility.Collapsed;
                HintText.Text = StringsRes.UserEdit_HintEdit;
            }
            Loaded += (_, __) => NomCompletBox.Focus();
        }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            ErrorText.Text = string.Empty;
            // The ?? guards against a null Text; trimming stops a name of spaces only from
            // passing.
            var nomComplet = (NomCompletBox.Text ?? string.Empty).Trim();
            var userName = (UserNameBox.Text ?? string.Empty).Trim();

            // Checks run in order, and the first one that fails shows its message, moves focus to
            // the field and stops.
            if (string.IsNullOrWhiteSpace(nomComplet))
            {
                ErrorText.Text = StringsRes.UserEdit_NomCompletRequired;
                NomCompletBox.Focus();
                return;
            }
            if (string.IsNullOrWhiteSpace(userName))
            {
                ErrorText.Text = StringsRes.UserEdit_IdentifiantRequired;
                UserNameBox.Focus();
                return;
            }

            var role = RoleCombo.SelectedIndex == 1 ? AppRole.Administrateur : AppRole.Chocolatier;
            string pin = null;
            if (_isCreate)
            {
                pin = PinBox.Password ?? string.Empty;
                var confirm = PinConfirmBox.Password ?? string.Empty;
                // Order is length, then digits, then confirmation. Example: "123" fails on length,
                // and "12a4" passes length but fails the digit check. char.IsDigit also accepts
                // Unicode decimal digits outside 0-9.
                if (pin.Length < MinPinLength)
                {
                    ErrorText.Text = StringsRes.UserEdit_PinMinPrefix + MinPinLength + StringsRes.UserEdit_PinMinSuffix;
                    PinBox.Focus();
                    return;
                }
                if (!pin.All(char.IsDigit))
                {
                    ErrorText.Text = StringsRes.UserEdit_PinNumericOnly;
                    PinBox.Focus();
                    return;
                }
                if (pin != confirm)
                {
                    ErrorText.Text = StringsRes.UserEdit_PinMismatch;
                    PinConfirmBox.Focus();
                    return;
                }
            }

            // Email and Fonction are passed as typed, without the trimming applied to the name
            // fields.
            Result = new UserEditModel
            {
                Id = _id,
                UserName = userName,
                NomComplet = nomComplet,
                Email = EmailBox.Text,
                Fonction = FonctionBox.Text,
                Role = role,
                Pin = pin
            };
            // Setting DialogResult to true closes the dialog and makes the caller's ShowDialog
            // return true.
            DialogResult = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // A false result tells the caller to skip the service call.
            DialogResult = false;
            Close();
        }
    }

    /// <summary>
    /// Dialogue de reinitialisation du PIN d'un compte. Le nouveau PIN saisi est renvoye via
    /// <see cref="NewPin"/> a l'ecran appelant (qui appelle UserService.ResetPin).
    /// </summary>
    public partial class ResetPinWindow : Window
    {
        private const int MinPinLength = 4;

        public string NewPin { get; private set; }

        public ResetPinWindow(string targetDisplayName)
        {
            InitializeComponent();
            // A null display name is replaced by a localized fallback label.
            UserText.Text = StringsRes.ResetPin_AccountPrefix + (targetDisplayName ?? StringsRes.ResetPin_UnknownAccount);
            Loaded += (_, __) => NewPinBox.Focus();
        }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            ErrorText.Text = string.Empty;
            // Same rules as PIN entry at creation: at least MinPinLength characters, digits only,
            // and matching confirmation.
            var pin = NewPinBox.Password ?? string.Empty;
            var confirm = ConfirmBox.Password ?? string.Empty;
            if (pin.Length < MinPinLength)
            {
                ErrorText.Text = StringsRes.ResetPin_PinMinPrefix + MinPinLength + StringsRes.ResetPin_PinMinSuffix;
                NewPinBox.Focus();
                return;
            }
            if (!pin.All(char.IsDigit))
            {
                ErrorText.Text = StringsRes.ResetPin_PinNumericOnly;
                NewPinBox.Focus();
                return;
            }
            if (pin != confirm)
            {
                ErrorText.Text = StringsRes.ResetPin_Mismatch;
                ConfirmBox.Focus();
                return;
            }
            // NewPin is set only after all checks pass, so the caller never gets a PIN that failed
            // validation.
            NewPin = pin;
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
