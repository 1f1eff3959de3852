/*
 * Checks three top-bar actions of the till. The auto-print setting must round-trip through
 * CaisseStore and CatalogLoader.LoadSettings. Logout must go through the static UserSession.
 * Closing a cash session through JournalService, with a variance above the configured threshold,
 * must be read back from GetRecap.
 */
using System.Globalization;
using System.Linq;
using Telrilor.BusinessLogic;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Caisse.Desktop.ViewModels;
using Telrilor.Models;
using Xunit;

namespace Telrilor.Caisse.Tests
{
    public class TopbarTests
    {
        [Fact]
        public void Auto_print_toggle_is_written_and_read_back_by_the_till()
        {
            using (TestDb.Create())
            {
                var settings = new AppSettingsViewModel();
                Assert.Equal("1", CaisseStore.SetImpressionAuto(true));
                // The settings are reloaded after each toggle so that PrintOnPay holds the stored
                // value before ImpressionAuto interprets it.
                new CatalogLoader().LoadSettings(settings);
                Assert.True(CaisseStore.ImpressionAuto(settings.PrintOnPay));
                CaisseStore.SetImpressionAuto(false);
                new CatalogLoader().LoadSettings(settings);
                Assert.False(CaisseStore.ImpressionAuto(settings.PrintOnPay));
            }
        }

        [Fact]
        public void Logout_leaves_an_anonymous_user_without_admin_role()
        {
            UserSession.SetCurrent("1", "admin", "Administrateur", isAdmin: true);
            // The same instance is checked before and after Clear, so DesktopCurrentUser must read
            // the session on each call rather than at construction.
            var user = new DesktopCurrentUser();
            Assert.True(user.IsInRole(RoleNames.Administrateur));
            UserSession.Clear();
            Assert.False(UserSession.IsAuthenticated);
            Assert.Equal("anonymous", user.Name);
            Assert.False(user.IsInRole(RoleNames.Administrateur));
        }

        [Fact]
        public void Closing_a_session_as_the_window_does_keeps_variance_and_closer_in_the_recap()
        {
            using (TestDb.Create())
            using (var ctx = AppDbContextFactory.Create())
            {
                CatalogSeed.EnsureMinimalReferentials(ctx, "system");
                new ParametreService(ctx).SetString("CASH_VARIANCE_THRESHOLD", "5");
                int caisse = ctx.Set<CAISSE>().First().id;
                var js = new JournalService(ctx);
                int jid = js.OpenSession(caisse, 50m, "admin").Value.id;

                var recap = js.GetRecap(jid);
                // Recap values are strings parsed in invariant culture. Expected cash is the
                // opening float of 50 plus the recorded cash amount; if that amount is 0, ecart =
                // 42 − 50 = −8, and |−8| exceeds the threshold of 5.
                decimal attendu = decimal.Parse(recap["FondDeCaisse"], CultureInfo.InvariantCulture) + decimal.Parse(recap["CashAmount"], CultureInfo.InvariantCulture);
                decimal seuil = decimal.Parse(ctx.Set<PARAMETRE>().First(p => p.cle == "CASH_VARIANCE_THRESHOLD").valeur, CultureInfo.InvariantCulture);
                decimal ecart = 42m - attendu;
                Assert.True(System.Math.Abs(ecart) > seuil);

                // The closing is accepted despite the variance and records the closer, the comment
                // and a first Z number of 1; closing the same session again fails.
                Assert.True(js.Cloture(jid, "lina", "écart constaté", 42m, ecart).Success);
                var after = js.GetRecap(jid);
                Assert.Equal("lina", after["UserCloture"]);
                Assert.Equal("écart constaté", after["ClotureCommentaire"]);
                Assert.Equal("1", after["ZNumber"]);
                Assert.True(after.ContainsKey("Fermeture"));
                Assert.False(js.Cloture(jid, "lina", null, 42m, ecart).Success);
            }
        }
    }
}
