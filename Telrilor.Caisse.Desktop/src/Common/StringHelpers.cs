/*
 * Matches search text while ignoring case and accents, by stripping combining marks and
 * upper-casing both sides before a plain substring test.
 */
using System.Globalization;
using System.Text;

namespace Telrilor.Caisse.Desktop.Common
{
    public static class StringHelpers
    {
        /// <summary>"Hélène" contient "helene" ; un texte null ne contient rien.</summary>
        public static bool ContainsCaseAndAccentInsensitive(string text, string token)
        {
            if (text == null) return false;
            // An empty or null token matches any non-null text.
            if (string.IsNullOrEmpty(token)) return true;
            return RemoveAccents(text).ToUpperInvariant().Contains(RemoveAccents(token).ToUpperInvariant());
        }

        private static string RemoveAccents(string s)
        {
            var sb = new StringBuilder(s.Length);
            // FormD splits é into e plus a combining accent, and dropping the non-spacing marks
            // keeps only the base letters.
            foreach (char c in s.Normalize(NormalizationForm.FormD))
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark) sb.Append(c);
            return sb.ToString().Normalize(NormalizationForm.FormC);
        }
    }
}
