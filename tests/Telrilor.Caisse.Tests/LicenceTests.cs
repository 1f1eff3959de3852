/*
 * Tests the licence service and online activation. The trial lifecycle is driven through the
 * replaceable LicenseService.Clock. Keys that are malformed or unsigned must be refused whatever
 * their spacing, case or file wrapping. Online activation is checked for a server refusal and for
 * a network failure. LicenseService.Current is static, so each test restores the clock and
 * configuration it changes in a finally block.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Telrilor.Caisse.Desktop.Licensing;
using Xunit;

namespace Telrilor.Caisse.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void Fresh_install_then_trial_then_expiry_and_clock_set_back()
        {
            using var db = TestDb.Create();
            var t0 = new DateTime(2025, 3, 1, 9, 0, 0, DateTimeKind.Utc);
            try
            {
                // Before onboarding the state is NotActivated yet still operational, so a new
                // install can run.
                var svc = LicenseService.Current;
                LicenseService.Clock = () => t0;
                var info = svc.GetInfo();
                Assert.Equal(LicenseStatusKind.NotActivated, info.Kind);
                Assert.True(info.IsOperational);
                Assert.False(svc.IsOnboarded);

                // Onboarding starts the trial, so ten days later the remaining days are TrialDays
                // minus 10.
                svc.MarkOnboarded();
                LicenseService.Clock = () => t0.AddDays(10);
                info = svc.GetInfo();
                Assert.Equal(LicenseStatusKind.Trial, info.Kind);
                Assert.True(info.IsOperational);
                Assert.Equal(LicenseService.TrialDays - 10, info.DaysRemaining);

                // One day past the trial it has expired, and calling MarkOnboarded again at that
                // point must not move the trial start.
                LicenseService.Clock = () => t0.AddDays(LicenseService.TrialDays + 1);
                svc.MarkOnboarded(); // a second onboarding does not restart the trial
                info = svc.GetInfo();
                Assert.Equal(LicenseStatusKind.TrialExpired, info.Kind);
                Assert.False(info.IsOperational);

                // Moving the clock back to day 5, earlier than the time already seen, is reported
                // as Tampered and blocks use.
                LicenseService.Clock = () => t0.AddDays(5);
                info = svc.GetInfo();
                Assert.Equal(LicenseStatusKind.Tampered, info.Kind);
                Assert.False(info.IsOperational);

                // An unreadable licence store does not let the program through.
                Telrilor.Caisse.Desktop.Infrastructure.SqliteBootstrap.DatabasePath = "/proc/no-such-dir/caisse.db";
                // Once the store path points into a missing directory, GetInfo must report a
                // non-operational state.
                Assert.False(svc.GetInfo().IsOperational);
            }
            finally { LicenseService.Clock = () => DateTime.UtcNow; }
        }

        [Fact]
        public void TryActivate_refuses_malformed_and_unverifiable_keys_whatever_their_form()
        {
            using var db = TestDb.Create();
            var svc = LicenseService.Current;
            // 109 Base32 characters: the length of a key (date + signature), signed by nobody.
            string key = "AAAAAAA" + string.Concat(Enumerable.Repeat("TELR2K", 17));
            // The key is cut into 22 groups of five, the last holding 4 characters (109 = 21 × 5 +
            // 4), then joined with dashes and lowercased, to show that the format is normalised
            // before the signature is checked.
            string dashed = string.Join("-", Enumerable.Range(0, 22).Select(i => key.Substring(i * 5, Math.Min(5, key.Length - i * 5)))).ToLowerInvariant();

            // A malformed code and a well-formed but unsigned key must fail with different
            // messages, and the padded, dashed, lowercase form must give the same message as the
            // plain key.
            var malformed = svc.TryActivate("HELLO-WORLD-1");
            var clean = svc.TryActivate(key);
            Assert.False(malformed.Success);
            Assert.False(clean.Success);
            Assert.NotEqual(malformed.Message, clean.Message);
            Assert.Equal(clean.Message, svc.TryActivate(" " + dashed + " ").Message);

            string file = Path.Combine(Path.GetTempPath(), "licence-" + Guid.NewGuid().ToString("N") + ".lic");
            // The dashed key is split over two lines at character 60 and wrapped into a licence
            // file; extracting it back must again give the unsigned-key message.
            File.WriteAllText(file, LicenseFileImport.BuildFileContent(dashed.Substring(0, 60) + "\r\n" + dashed.Substring(60)));
            try { Assert.Equal(clean.Message, svc.TryActivate(LicenseFileImport.ExtractCode(file)).Message); }
            finally { File.Delete(file); }
            // None of the failed attempts may change the state: the install stays NotActivated.
            Assert.Equal(LicenseStatusKind.NotActivated, svc.GetInfo().Kind);
        }

        [Fact]
        public void OnlineActivation_returns_the_stand_in_refusal_or_a_network_error()
        {
            // Binding to port 0 lets the system pick a free port, which is released here and then
            // given to the local server.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string dir = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
            var server = StandInServer.Server.Start("http://127.0.0.1:" + port + "/", dir);
            try
            {
                // The activation URL points at the local server; a reachable server that refuses
                // the order gives Error "order_not_found" and no NetworkError.
                ConfigurationManager.AppSettings["ActivationApiUrl"] = "http://127.0.0.1:" + port + "/";
                var res = OnlineActivation.Activate("CMD-1", LicenseService.Current.InstallCode);
                Assert.False(res.Ok);
                Assert.Null(res.NetworkError);
                Assert.Equal("order_not_found", res.Error);

                // With the server stopped the call cannot connect, so NetworkError carries a
                // message instead.
                server.Stop();
                res = OnlineActivation.Activate("CMD-1", "XXXX");
                Assert.False(res.Ok);
                Assert.False(string.IsNullOrEmpty(res.NetworkError));
            }
            finally
            {
                // The URL setting is cleared, the server closed and its folder deleted, whether or
                // not the asserts pass.
                ConfigurationManager.AppSettings["ActivationApiUrl"] = null;
                server.Close();
                Directory.Delete(dir, true);
            }
        }
    }
}
