/*
 * Holds the signed-in user's identity and flags in process-wide static properties. SetCurrent
 * fills them after login, Clear empties them, and IsAuthenticated depends only on UserName being
 * non-empty.
 */
namespace Telrilor.Caisse.Desktop.Common
{
    public static class UserSession
    {
        public static string UserId { get; private set; }
        public static string UserName { get; private set; }
        public static string DisplayName { get; private set; }
        public static bool IsAdmin { get; private set; }
        public static bool MustChangePin { get; private set; }

        public static bool IsAuthenticated { get { return !string.IsNullOrEmpty(UserName); } }

        public static void SetCurrent(string id, string userName, string displayName, bool isAdmin, bool mustChangePin = false)
        {
            UserId = id;
            UserName = userName;
            // A blank display name falls back to the user name; for example ("7", "caisse1", " ")
            // shows "caisse1".
            DisplayName = string.IsNullOrWhiteSpace(displayName) ? userName : displayName;
            IsAdmin = isAdmin;
            MustChangePin = mustChangePin;
        }

        /// <summary>
        /// Only resets the flag and keeps every other property.
        /// </summary>
        public static void ClearMustChangePin() { MustChangePin = false; }

        public static void Clear()
        {
            UserId = null;
            UserName = null;
            DisplayName = null;
            IsAdmin = false;
            MustChangePin = false;
        }
    }
}
