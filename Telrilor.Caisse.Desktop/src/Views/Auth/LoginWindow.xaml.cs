/*
 * Lets an operator pick an active user from a searchable list of cards and enter a PIN, then
 * checks it against the database and starts the user session. When the window loads, ReloadUsers
 * reads users and their roles, folds them into one UserRow per user in _allUsers, and ApplyFilter
 * binds the rows that match the search text. Clicking a card sets _selectedUser and marks that row
 * alone as selected; the keypad buttons edit PinBox. Apply_Click reads the selected user again by
 * Id, compares the PIN, and on success calls UserSession.SetCurrent and closes with DialogResult
 * true. In lock mode Cancel is hidden and every other way of closing is refused.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Entity;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telrilor.BusinessLogic;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Caisse.Desktop.Localization;
using Telrilor.Models;

namespace Telrilor.Caisse.Desktop.Views.Auth
{
  public partial class LoginWindow : Window
  {
    /// <summary>
    /// One card per user. Only IsSelected raises PropertyChanged, so the other properties are meant
    /// to be set once, when the row is built.
    /// </summary>
    public class UserRow : INotifyPropertyChanged
    {
      private bool _isSelected;

      public string Id { get; set; }
      public string UserName { get; set; }
      /// <summary>Display name shown to the operator. Falls back to UserName if blank.</summary>
      public string NomComplet { get; set; }
      public string RoleLabel { get; set; }
      public bool IsAdmin { get; set; }

      public bool IsSelected
      {
        get { return _isSelected; }
        set
        {
          // UserCard_Click sets this on every row for each click, so the guard keeps unchanged
          // rows from raising a notice.
          if (_isSelected == value) return;
          _isSelected = value;
          if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs("IsSelected"));
        }
      }

      public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>True for the inactivity-lock modal: Cancel is hidden and the window cannot be closed without logging in.</summary>
    private readonly bool _isLockMode;

    /// <summary>
    /// Full unfiltered list. ApplyFilter binds either this same instance or a filtered copy of it.
    /// </summary>
    private List<UserRow> _allUsers = new List<UserRow>();
    private UserRow _selectedUser;

    public LoginWindow(bool isLockMode = false)
    {
      InitializeComponent();
      _isLockMode = isLockMode;
      if (_isLockMode)
      {
        Title = Strings.Login_LockTitle;
        TitleText.Text = Strings.Login_LockHeading;
        CancelButton.Visibility = Visibility.Collapsed;
      }
      else
      {
        Title = Strings.Login_Title;
        TitleText.Text = Strings.Login_Heading;
        CancelButton.Visibility = Visibility.Visible;
      }
      // Users are reloaded and the search box gets focus each time Loaded fires.
      Loaded += (_, __) =>
      {
        ReloadUsers();
        SearchBox.Focus();
      };
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      // Only a successful Apply_Click sets DialogResult to true, so in lock mode closing from the
      // title bar or by keyboard is cancelled.
      if (_isLockMode && DialogResult != true)
      {
        e.Cancel = true; // don't allow close in lockmode
        return;
      }
      base.OnClosing(e);
    }

    private void ReloadUsers()
    {
      ErrorText.Text = string.Empty;
      List<UserRow> loaded = null;
      string loadFault = null;
      try
      {
        using (var db = AppDbContextFactory.Create())
        {
          // The LEFT JOINs give one row per user and role pair, or a single row with a null
          // RoleName for a user with no role. Status = 0 is the same filter Apply_Click uses.
          var raw = db.Database
            .SqlQuery<UserRowRaw>(@"
                            SELECT u.Id, u.UserName, u.NomComplet, r.Name AS RoleName
                            FROM AspNetUsers u
                            LEFT JOIN AspNetUserRoles ur ON ur.UserId = u.Id
                            LEFT JOIN AspNetRoles r ON r.Id = ur.RoleId
                            WHERE u.Status = 0
                            ORDER BY u.NomComplet, u.UserName")
            .ToList();

          // Grouping by Id merges a user's role rows. For example, rows with roles "B" and "A"
          // give RoleLabel "A, B", while a single null-role row gives Login_RoleNone and IsAdmin
          // false.
          loaded = raw
            .GroupBy(r => r.Id)
            .Select(g =>
            {
              var first = g.First();
              var roleNames = g
                .Where(x => !string.IsNullOrWhiteSpace(x.RoleName))
                .Select(x => x.RoleName)
                .Distinct()
                .OrderBy(n => n)
                .ToList();
              return new UserRow
              {
                Id = first.Id,
                UserName = first.UserName,
                NomComplet = string.IsNullOrWhiteSpace(first.NomComplet) ? first.UserName : first.NomComplet,
                RoleLabel = roleNames.Count == 0 ? Strings.Login_RoleNone : string.Join(", ", roleNames),
                IsAdmin = roleNames.Any(RoleNames.IsAdminRole)
              };
            })
            .OrderBy(u => u.NomComplet, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(u => u.UserName, StringComparer.CurrentCultureIgnoreCase)
            .ToList();
        }
      }
      catch (Exception ex)
      {
        // Only the message is kept. The list is cleared below so no stale cards stay clickable.
        loadFault = ex.Message;
      }

      if (loadFault != null)
      {
        ErrorText.Text = Strings.Login_ErrLoadUsers + loadFault;
        _allUsers = new List<UserRow>();
        UserCards.ItemsSource = null;
        // EmptyText stays hidden on failure, so the error shows instead of the no-match text.
        EmptyText.Visibility = Visibility.Collapsed;
        return;
      }

      _allUsers = loaded ?? new List<UserRow>();
      ApplyFilter();
    }

    /// <summary>
    /// SqlQuery maps columns to properties by name, which is why the query aliases r.Name as
    /// RoleName.
    /// </summary>
    private class UserRowRaw
    {
      public string Id { get; set; }
      public string UserName { get; set; }
      public string NomComplet { get; set; }
      public string RoleName { get; set; }
    }

    private void ApplyFilter()
    {
      string token = SearchBox.Text;
      // Filtrage accent- et casse-insensible côté client.
      List<UserRow> filtered;
      // A blank or whitespace-only search shows every loaded user.
      if (string.IsNullOrWhiteSpace(token))
        filtered = _allUsers;
      else
        filtered = _allUsers
          .Where(u => StringHelpers.ContainsCaseAndAccentInsensitive(u.NomComplet, token)
                   || StringHelpers.ContainsCaseAndAccentInsensitive(u.UserName, token))
          .ToList();
      UserCards.ItemsSource = filtered;
      EmptyText.Visibility = filtered.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
    }

    private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
    {
      ApplyFilter();
    }

    /// <summary>
    /// The card's DataContext is its UserRow, and any sender that is not a Button carrying a
    /// UserRow is ignored. Selection is tracked by object reference, so only one row is marked at a
    /// time.
    /// </summary>
    private void UserCard_Click(object sender, RoutedEventArgs e)
    {
      var btn = sender as Button;
      var row = btn != null ? btn.DataContext as UserRow : null;
      if (row == null) return;

      foreach (var other in _allUsers)
        other.IsSelected = ReferenceEquals(other, row);
      _selectedUser = row;
      UpdateSelectionLabel();
      PinBox.Focus();
    }

    private void UpdateSelectionLabel()
    {
      // NomComplet already holds UserName when it was blank at load, so the ?? fallback applies
      // only to a null value.
      SelectionLabel.Text = _selectedUser == null
        ? Strings.Login_SelectionNone
        : Strings.Login_SelectionPrefix + (_selectedUser.NomComplet ?? _selectedUser.UserName);
    }

    private void Digit_Click(object sender, RoutedEventArgs e)
    {
      var btn = sender as Button;
      if (btn == null) return;
      // Each keypad button carries its digit as a string Tag; a button without one adds nothing.
      string digit = btn.Tag as string;
      if (string.IsNullOrEmpty(digit)) return;
      PinBox.Password = (PinBox.Password ?? string.Empty) + digit;
      PinBox.Focus();
    }

    private void Erase_Click(object sender, RoutedEventArgs e)
    {
      string current = PinBox.Password ?? string.Empty;
      if (current.Length == 0) return;
      // Removes the last character only; an empty PIN is left as is.
      PinBox.Password = current.Substring(0, current.Length - 1);
      PinBox.Focus();
    }

    private void Apply_Click(object sender, RoutedEventArgs e)
    {
      ErrorText.Text = string.Empty;
      if (_selectedUser == null)
      {
        ErrorText.Text = Strings.Login_ErrSelectUser;
        SearchBox.Focus();
        return;
      }

      string pin = PinBox.Password ?? string.Empty;
      if (string.IsNullOrEmpty(pin))
      {
        ErrorText.Text = Strings.Login_ErrPinRequired;
        PinBox.Focus();
        return;
      }

      AuthResult auth = null;
      string sqlFault = null;
      try
      {
        using (var db = AppDbContextFactory.Create())
        {
          var roles = db.Set<AspNetUserRole>();
          var roleDefs = db.Set<AspNetRole>();
          string adminName = "Administrateur";
          string legacyAdmin = "Admin";

          // Re-reading by Id with Status 0 rejects a user deactivated since the list was loaded.
          // Here IsAdmin is computed in the query against the role names "Administrateur" or
          // "Admin".
          auth = db.Set<AspNetUser>()
            .Where(u => u.Id == _selectedUser.Id && u.Status == 0)
            .Select(u => new AuthResult
            {
              Id = u.Id,
              Pin = u.PIN,
              UserName = u.UserName,
              NomComplet = u.NomComplet,
              HaveToChangePin = u.have_to_change_pin,
              IsAdmin = roles.Any(ur => ur.UserId == u.Id &&
                                        roleDefs.Any(r => r.Id == ur.RoleId &&
                                                          (r.Name == adminName || r.Name == legacyAdmin)))
            })
            .FirstOrDefault();
          // PinMatches compares the stored PIN with the entry. A mismatch clears auth, so a
          // missing user and a wrong PIN end in the same message.
          if (auth != null && !UserService.PinMatches(auth.Pin, pin)) auth = null;
        }
      }
      catch (Exception ex)
      {
        sqlFault = ex.Message;
      }

      // A database or query error is shown with its message, and the PIN entry is kept.
      if (sqlFault != null)
      {
        ErrorText.Text = Strings.Login_ErrVerify + sqlFault;
        return;
      }

      if (auth == null)
      {
        ErrorText.Text = Strings.Login_ErrPinInvalid;
        // After a rejected PIN the entry is cleared so the operator starts again.
        PinBox.Password = string.Empty;
        PinBox.Focus();
        return;
      }

      // The session's display name falls back to UserName when NomComplet is blank.
      UserSession.SetCurrent(
        auth.Id,
        auth.UserName,
        string.IsNullOrWhiteSpace(auth.NomComplet) ? auth.UserName : auth.NomComplet,
        auth.IsAdmin,
        auth.HaveToChangePin);
      // DialogResult must be set before Close so that OnClosing lets a lock-mode window close.
      DialogResult = true;
      Close();
    }

    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
      // In lock mode this handler does nothing, even though the button is already hidden.
      if (_isLockMode) return;
      DialogResult = false;
      Close();
    }

    /// <summary>
    /// The query projects into this class so the stored PIN is compared in memory, outside the
    /// query.
    /// </summary>
    private class AuthResult
    {
      public string Id { get; set; }
      public string Pin { get; set; }
      public string UserName { get; set; }
      public string NomComplet { get; set; }
      public bool IsAdmin { get; set; }
      public bool HaveToChangePin { get; set; }
    }
  }
}
