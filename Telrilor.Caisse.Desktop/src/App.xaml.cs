/*
 * Runs the startup sequence of the till application, one step after another, before any main
 * window exists. It installs window-wide handlers for scaling and right-to-left layout, and error
 * logging. It then makes sure the SQLite database exists, writes a bootstrap log and applies the
 * culture. Next come license checks and onboarding, the first-install wizard, Monoposte seeding,
 * login and a forced PIN change. Each modal step can end the application by calling Shutdown and
 * returning. The shutdown mode stays explicit while these dialogs run and becomes
 * OnMainWindowClose only once the main window is shown.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Caisse.Desktop.Infrastructure.SqliteDev;
using Telrilor.Caisse.Desktop.Infrastructure.SqlitePoc;
using Telrilor.Caisse.Desktop.Localization;
using Telrilor.Caisse.Desktop.Licensing;
using Telrilor.Caisse.Desktop.Views.Auth;
using Telrilor.Caisse.Desktop.Views.Modales;
using Telrilor.Caisse.Desktop.Views.Setup;

namespace Telrilor.Caisse.Desktop
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Runs for every window that finishes loading, except MainWindow, which computes its
            // own scale from its size in UpdateUiScale.
            EventManager.RegisterClassHandler(typeof(Window),
                FrameworkElement.LoadedEvent,
                new RoutedEventHandler((s, ev) =>
                {
                    var w = s as Window;
                    if (w == null || w is MainWindow) return;
                    UiScaler.Enable(w);
                }));

            // Miroir RTL global : applique FlowDirection=RightToLeft a toutes
            // les fenetres lorsque la langue active (LocalizationManager.IsRtl)
            // s'ecrit de droite a gauche.
            EventManager.RegisterClassHandler(typeof(Window),
                FrameworkElement.LoadedEvent,
                new RoutedEventHandler((s, ev) =>
                {
                    var w = s as Window;
                    if (w != null && LocalizationManager.IsRtl) w.FlowDirection = FlowDirection.RightToLeft;
                }));

            // Appends a timestamped entry with the source tag and the full exception text to
            // error.log; a null exception is written as "(null)". Any failure to write is
            // swallowed so that logging can never raise a second error.
            Action<string, Exception> writeErr = (src, ex) =>
            {
                try
                {
                    File.AppendAllText(
                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                     "Telrilor", "Caisse", "error.log"),
                        $"=== {DateTime.Now:yyyy-MM-dd HH:mm:ss} [{src}] ==={Environment.NewLine}{ex?.ToString() ?? "(null)"}{Environment.NewLine}{Environment.NewLine}");
                }
                catch { }
            };

            // Exceptions on the UI thread are logged and shown, then marked handled so the
            // application keeps running instead of terminating.
            DispatcherUnhandledException += (s, args) =>
            {
                writeErr("UI", args.Exception);
                MessageBox.Show(
                    $"{args.Exception.GetType().FullName}\r\n\r\n{args.Exception.Message}\r\n\r\n(Détails complets : %PROGRAMDATA%\\Telrilor\\Caisse\\error.log)",
                    "Erreur d'exécution",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                args.Handled = true;
            };

            // Exceptions from other threads can only be logged here; this handler cannot stop the
            // process from ending.
            AppDomain.CurrentDomain.UnhandledException += (s, args) =>
            {
                writeErr("Domain", args.ExceptionObject as Exception);
            };

            // Bootstrap SQLite : cree la base et son schema si absents.
            SqliteBootstrapResult sqliteBootstrap = SqliteBootstrap.EnsureCreated();

            // Log de demarrage dans %PROGRAMDATA%\Telrilor\Caisse\bootstrap.log
            // a chaque lancement, pour diagnostiquer l'etat de la base.
            System.Collections.Generic.List<string> bootLines = new System.Collections.Generic.List<string>();
            // Lines are gathered in memory and written in a single append once all checks have
            // run.
            bootLines.Add($"=== {DateTime.Now:yyyy-MM-dd HH:mm:ss} ===");
            // On success the log records the message and database path, and only then may the
            // optional smoke tests run; on failure only the message is logged.
            if (sqliteBootstrap.Success)
            {
                string line = "[SQLite] " + sqliteBootstrap.Message + " → " + sqliteBootstrap.DatabasePath;
                bootLines.Add(line);
                // Smoke tests DEV ONLY : activables via App.config AppSettings
                // <add key="RunStartupPocs" value="true"/>.
                if (string.Equals(ConfigurationManager.AppSettings["RunStartupPocs"], "true",
                                  StringComparison.OrdinalIgnoreCase))
                {
                    SqlitePocTest.TestResult result = SqlitePocTest.Run();
                    string pocStatus = result.Success ? "OK" : "ÉCHEC";
                    string smoke = $"[SQLite POC] {pocStatus} ({result.Duration.TotalMilliseconds:0} ms) — {result.Message}";
                    bootLines.Add(smoke);

                    // Smoke DbContext EF6.
                    CaisseSqliteSmokeTest.TestResult dbResult = CaisseSqliteSmokeTest.Run();
                    string dbStatus = dbResult.Success ? "OK" : "ÉCHEC";
                    string smokeDb = $"[CaisseSqliteDbContext] {dbStatus} ({dbResult.Duration.TotalMilliseconds:0} ms) — {dbResult.Message}";
                    bootLines.Add(smokeDb);
                }

                // POC E2E DEV ONLY.
                if (string.Equals(ConfigurationManager.AppSettings["RunStep5bPoc"], "true",
                                  StringComparison.OrdinalIgnoreCase))
                {
                    SaleFlowPocTest.TestResult saleFlow = SaleFlowPocTest.Run();
                    string smokeSaleFlow = $"[POC E2E] {(saleFlow.Success ? "OK" : "ÉCHEC")} ({saleFlow.Duration.TotalMilliseconds:0} ms) — {saleFlow.Message}";
                    bootLines.Add(smokeSaleFlow);
                }
            }
            else
            {
                string line = "[SQLite] Bootstrap KO : " + sqliteBootstrap.Message;
                bootLines.Add(line);
            }
            // A failure to write the bootstrap log is ignored and startup continues.
            try { File.AppendAllLines(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Telrilor", "Caisse", "bootstrap.log"), bootLines); } catch { }

            // Applique la culture choisie (LocalizationManager) AVANT toute UI.
            LocalizationManager.ApplyStartupCulture();

            // Aides de calibration : capture toutes les fenetres puis sort.
            if (e.Args != null && e.Args.Any(a => string.Equals(a, "--capture-screens", StringComparison.OrdinalIgnoreCase)))
            {
                // Explicit shutdown keeps the process alive while capture windows open and close;
                // Shutdown then ends it once capture finishes, even if capture throws.
                ShutdownMode = ShutdownMode.OnExplicitShutdown;
                try { Telrilor.Caisse.Desktop.Common.ScreenCapturer.CaptureAll(); }
                catch (Exception cex) { writeErr("Capture", cex); }
                Shutdown();
                return;
            }

            // No main window exists yet, so the default mode would end the application as soon as
            // the first dialog below closed.
            ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;

            // Licence : refus si pas operationnel.
            try
            {
                // If the license is not operational, the license window is shown and the status
                // read again; the application exits only if it is still not operational.
                if (!LicenseService.Current.GetInfo().IsOperational)
                {
                    new LicenseWindow().ShowDialog();
                    if (!LicenseService.Current.GetInfo().IsOperational)
                    {
                        Shutdown();
                        return;
                    }
                }
            }
            catch (Exception lex) { writeErr("License", lex); }

            // Onboarding : choix de licence AVANT le controle d'expiration
            // (qui depend du mode choisi). Ne s'affiche qu'une fois.
            try
            {
                LicenseService st = LicenseService.Current;
                LicenseInfo stInfo = st.GetInfo();
                // Onboarding is shown only when the mode is configured, the license is not
                // activated and onboarding was not done before. MarkOnboarded runs whatever the
                // dialog returns, so it is never shown twice.
                if (AppMode.IsConfigured
                    && stInfo.Kind == LicenseStatusKind.NotActivated
                    && !st.IsOnboarded)
                {
                    new LicenseChoiceWindow().ShowDialog();
                    st.MarkOnboarded();
                    stInfo = st.GetInfo();
                    if (!stInfo.IsOperational)
                    {
                        Shutdown();
                        return;
                    }
                }

                // Avertissement des 7 derniers jours, apres l'onboarding.
                if (!stInfo.IsPerpetual
                    && stInfo.DaysRemaining > 0
                    && stInfo.DaysRemaining <= 7)
                {
                    // An active license shows the local expiry date as dd/MM/yyyy, or an empty
                    // string when no date is set; any other kind shows the trial message with the
                    // day count only.
                    string msg = stInfo.Kind == LicenseStatusKind.Active
                        ? string.Format(Strings.License_ExpiryAlertActive, stInfo.DaysRemaining,
                            stInfo.ExpiresUtc.HasValue ? stInfo.ExpiresUtc.Value.ToLocalTime().ToString("dd/MM/yyyy") : string.Empty)
                        : string.Format(Strings.License_ExpiryAlertTrial, stInfo.DaysRemaining);
                    MessageBox.Show(msg, Strings.License_ExpiryAlertTitle,
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception oex) { writeErr("License", oex); }

            // Wizard premier install (mode + poste + serveur) si pas encore configure.
            if (!AppMode.IsConfigured)
            {
                SetupWizardWindow wizard = new SetupWizardWindow();
                // A wizard closed with false or null ends the application.
                bool? wresult = wizard.ShowDialog();
                if (!wresult.GetValueOrDefault())
                {
                    Shutdown();
                    return;
                }
            }

            // Monoposte : referentiels minimaux, utilisateurs et roles.
            if (AppMode.IsMonoposte)
            {
                try
                {
                    // Seeding runs under the "system" identity in a context disposed at the end.
                    // Any exception, including one from opening the database, is silently ignored
                    // so startup can go on.
                    using (var ctx = Telrilor.Caisse.Desktop.Infrastructure.AppDbContextFactory.Create())
                    {
                        Telrilor.BusinessLogic.Services.CatalogSeed.EnsureMinimalReferentials(
                            ctx, "system");
                        Telrilor.BusinessLogic.Services.UserSeed.EnsureUsersAndRoles(
                                            ctx, "system");
                        if (Telrilor.Caisse.Desktop.Common.AppServiceMode.IsTable)
                        {
                            // Cree la table compteur par defaut sur ce poste (idempotent).
                            new Telrilor.BusinessLogic.Services.TableService(ctx, new Telrilor.Caisse.Desktop.DesktopCurrentUser())
                                .EnsureCounterTable();
                        }
                    }
                }
                catch
                {
                    // Silencieux : la Monoposte peut etre fraichement installee.
                }
            }

            LoginWindow login = new LoginWindow(false);
            bool? loginResult = login.ShowDialog();
            // Login cancelled or closed (false or null) ends the application.
            if (!loginResult.GetValueOrDefault())
            {
                Shutdown();
                return;
            }

            // When the session requires a new PIN, the user must complete the forced change;
            // cancelling it ends the application.
            if (UserSession.MustChangePin)
            {
                ChangePinWindow changePin = new ChangePinWindow(forced: true);
                bool? changeResult = changePin.ShowDialog();
                if (!changeResult.GetValueOrDefault())
                {
                    Shutdown();
                    return;
                }
            }

            MainWindow main = new MainWindow();
            // The main window is registered and the mode switched only now, so closing it, and no
            // earlier dialog, ends the application.
            MainWindow = main;
            ShutdownMode = System.Windows.ShutdownMode.OnMainWindowClose;
            main.Show();
        }
    }
}
