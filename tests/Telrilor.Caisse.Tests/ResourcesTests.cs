/*
 * Tests the localized strings exposed as static string properties of Strings. Each string must
 * have its own French text. Format strings must take exactly as many arguments as their callers
 * pass. Every language offered besides French must load at startup and keep the French
 * placeholders. Prefix and suffix fragments must keep their separator at the joining end. Keys
 * finds the properties by reflection, so new strings are checked without being listed.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Localization;
using Xunit;

namespace Telrilor.Caisse.Tests
{
    public class ResourcesTests
    {
        // Format keys and the number of arguments their callers pass to string.Format.
        private static readonly Dictionary<string, int> FormatCallers = new Dictionary<string, int>
        {
            ["Annulation_AdminReasonAnnulation"] = 1, ["Annulation_AdminReasonModification"] = 1, ["Annulation_AucuneVenteCode"] = 1,
            ["Annulation_BodyAnnulation"] = 2, ["Annulation_BodyModification"] = 2, ["Annulation_ConfirmAnnulationTotale"] = 4,
            ["Annulation_ConfirmModification"] = 5, ["Annulation_QteDepasse"] = 3, ["Annulation_QteInvalide"] = 2,
            ["Annulation_QteNulle"] = 1, ["Annulation_VenteHeaderFormat"] = 2, ["Annulation_VenteIntrouvable"] = 1,
            ["Annulation_VenteSubFormat"] = 4, ["ChangePin_LongueurMin"] = 1, ["ChangePin_UserLabel"] = 1,
            ["Cloture_HeaderFormat"] = 3, ["Cloture_StandByWarnFormat"] = 1, ["ConfigShortcut_NRaccourcis"] = 1,
            ["ConfigShortcut_NResultats"] = 1, ["License_ExpiryAlertActive"] = 2, ["License_ExpiryAlertTrial"] = 1,
            ["Ouverture_ContextFormat"] = 2, ["Ouverture_LastSessionFormat"] = 4, ["Ticket_TestCopiesFormat"] = 1,
            ["Ticket_TestCutFormat"] = 1, ["Ticket_TestWidthFormat"] = 1, ["Ticket_ZCheckFormat"] = 1,
            ["Ticket_ZCouponFormat"] = 1, ["Ticket_ZCreditFormat"] = 1,
        };

        /// <summary>
        /// Only public static properties of type string are included; methods such as Strings.Get
        /// are not.
        /// </summary>
        private static IEnumerable<PropertyInfo> Keys() =>
            typeof(Strings).GetProperties(BindingFlags.Public | BindingFlags.Static).Where(p => p.PropertyType == typeof(string));

        [Fact]
        public void Every_string_has_a_text_of_its_own()
        {
            // Every string is read under French culture. A value equal to its own property name
            // counts as missing, because an unknown key comes back as the key itself, as the last
            // assert shows with Clé_inconnue.
            CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("fr");
            var missing = Keys().Where(p => string.IsNullOrWhiteSpace((string)p.GetValue(null)) || (string)p.GetValue(null) == p.Name).Select(p => p.Name).ToList();
            Assert.Empty(missing);
            Assert.Equal("Clé_inconnue", Strings.Get("Clé_inconnue"));
        }

        [Fact]
        public void Format_keys_take_the_arguments_their_callers_pass()
        {
            foreach (var p in Keys())
            {
                string text = (string)p.GetValue(null);
                // Collects the distinct argument indexes, including those with an alignment or
                // format such as {0:N2}. A count equal to the expected number, with every index
                // below it, means exactly 0 to n-1 are used; for example Annulation_QteDepasse
                // with 3 must use {0}, {1} and {2}. Keys missing from FormatCallers are skipped.
                var indexes = Regex.Matches(text, @"\{(\d+)[^}]*\}").Select(m => int.Parse(m.Groups[1].Value)).Distinct().ToList();
                int expected;
                if (!FormatCallers.TryGetValue(p.Name, out expected)) continue;
                Assert.True(indexes.Count == expected && indexes.All(i => i < expected), p.Name + ": " + text);
                // Formatting with n sample arguments throws FormatException on malformed braces,
                // which fails the test.
                string.Format(text, Enumerable.Range(0, expected).Select(i => (object)("<" + i + ">")).ToArray());
            }
            // A direct check that the trial alert inserts its argument, here 7, into the output.
            Assert.Contains("7", string.Format(Strings.License_ExpiryAlertTrial, 7));
        }

        [Fact]
        public void Each_language_that_Settings_offers_is_translated_with_the_French_placeholders()
        {
            // Placeholders are compared as a sorted list, so a translation may reorder them but
            // must keep each one, duplicates and format specifiers included.
            string Placeholders(string text) => string.Join(" ", Regex.Matches(text, @"\{[^{}]*\}").Select(m => m.Value).OrderBy(v => v));
            var saved = CultureInfo.CurrentUICulture;
            using (TestDb.Create())
            {
                try
                {
                    // The French texts are captured first; then each other supported code is
                    // persisted and applied the way the next startup would apply it.
                    LocalizationManager.Apply(LocalizationManager.DefaultLang);
                    var french = Keys().ToDictionary(p => p.Name, p => (string)p.GetValue(null));
                    foreach (var code in LocalizationManager.SupportedCodes.Where(c => c != LocalizationManager.DefaultLang))
                    {
                        // As Settings saves the choice and the next start applies it.
                        LocalizationManager.Persist(code);
                        LocalizationManager.ApplyStartupCulture();
                        // A different Common_Cancel shows that the language's resources really
                        // loaded and did not fall back to French.
                        Assert.NotEqual(french["Common_Cancel"], Strings.Common_Cancel);
                        foreach (var p in Keys())
                            Assert.True(Placeholders(french[p.Name]) == Placeholders((string)p.GetValue(null)), code + " " + p.Name);
                    }
                }
                finally { CultureInfo.CurrentUICulture = saved; }
            }
        }

        [Fact]
        public void Prefix_and_suffix_fragments_keep_their_spaces()
        {
            // Only names ending in Prefix or Suffix are checked, at their last or first character
            // respectively; an empty fragment would make the indexing throw and fail the test.
            foreach (var p in Keys())
            {
                string text = (string)p.GetValue(null);
                // Joined to a value with no separator of their own: no letter or digit at the join.
                if (p.Name.EndsWith("Prefix")) Assert.False(char.IsLetterOrDigit(text[text.Length - 1]), p.Name);
                if (p.Name.EndsWith("Suffix")) Assert.False(char.IsLetterOrDigit(text[0]), p.Name);
            }
        }
    }
}
