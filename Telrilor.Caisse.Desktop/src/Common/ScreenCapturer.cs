/*
 * Renders application windows and several main-screen states to PNG files in a folder on the
 * desktop, with a log of successes and failures written beside them. CaptureAll opens an admin
 * session, seeds reference data, then builds each window from a list of named factories and hands
 * it to Capture, which shows it, waits, saves it through Save and closes every open window. A
 * watchdog timer closes native dialog windows meanwhile so none blocks the run. CaptureMainStates
 * then drives MainWindow's view model through table and counter modes, with Pump letting the
 * dispatcher lay out and render between steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Caisse.Desktop.ViewModels;
using Telrilor.Caisse.Desktop.Views.Auth;
using Telrilor.Caisse.Desktop.Views.Catalog;
using Telrilor.Caisse.Desktop.Views.Dashboard;
using Telrilor.Caisse.Desktop.Views.Journal;
using Telrilor.Caisse.Desktop.Views.Modales;
using Telrilor.Caisse.Desktop.Views.Setup;
using Telrilor.Caisse.Desktop.Views.Users;

namespace Telrilor.Caisse.Desktop.Common
{
    public static class ScreenCapturer
    {
        /// <summary>
        /// Pairs an output file name with a deferred window constructor, so each window is built
        /// only when its turn comes and a throwing constructor is caught for that screen alone.
        /// </summary>
        private sealed class Screen
        {
            public readonly string Name;
            public readonly Func<Window> Factory;
            public Screen(string name, Func<Window> factory)
            {
                Name = name;
                Factory = factory;
            }
        }

        /// <summary>
        /// Multiplies the window's device-independent size in Save; it matches the 144 DPI passed
        /// there (96 × 1.5), so images are sharper rather than wider.
        /// </summary>
        private const double RenderScale = 1.5;
        /// <summary>
        /// Wait between showing a window and saving it, giving the dispatcher time to lay out and
        /// render the content first.
        /// </summary>
        private const int CaptureDelayMs = 1000;

        private const uint WM_CLOSE = 0x0010;
        private const string DialogClassName = "#32770";

        /// <summary>
        /// Watchdog state shared across calls: StartDialogWatchdog resets the counter, the tick
        /// increments it and CaptureAll reports it in the log.
        /// </summary>
        private static DispatcherTimer _dialogWatchdog;
        /// <summary>
        /// Held in a static field so the delegate given to native EnumThreadWindows stays reachable
        /// and is not collected while the timer keeps using it.
        /// </summary>
        private static EnumThreadDelegate _enumDelegate;
        private static int _dialogsDismissed;

        private delegate bool EnumThreadDelegate(IntPtr hWnd, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool EnumThreadWindows(uint dwThreadId, EnumThreadDelegate lpfn, IntPtr lParam);

        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentThreadId();

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        public static void CaptureAll()
        {
            var outDir = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                "Telrilor-Ecrans");
            // CreateDirectory does nothing when the folder exists; files with the same names are
            // then overwritten by File.Create in Save.
            Directory.CreateDirectory(outDir);

            var log = new List<string>
            {
                "=== Capture des écrans Pétales (" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + ") ===",
                "Dossier de sortie : " + outDir
            };

            // Started before any window is built, so a native dialog raised during construction or
            // capture is closed within about 300 ms instead of halting the loop.
            StartDialogWatchdog();

            // Every window below is built under this administrator session; nothing in this method
            // clears it afterwards.
            UserSession.SetCurrent("00000000-0000-0000-0000-000000000000", "admin", "Administrateur (capture)", true, false);

            // A seeding failure is only logged; captures go on with whatever data is already in
            // the database.
            try
            {
                using (var ctx = AppDbContextFactory.Create())
                {
                    CatalogSeed.EnsureMinimalReferentials(ctx, "system");
                    UserSeed.EnsureUsersAndRoles(ctx, "system");
                }
            }
            catch (Exception ex)
            {
                log.Add("[seed] ignoré : " + ex.Message);
            }

            // If MainViewModel fails, sharedVm stays null: the settings factory then returns null,
            // logged as a failure, and the shortcut window falls back to its parameterless
            // constructor.
            MainViewModel sharedVm = null;
            try { sharedVm = new MainViewModel(); }
            catch (Exception ex) { log.Add("[vm] MainViewModel KO : " + ex.Message); }

            // Fixed sample values for the edit windows whose constructors need an argument.
            var sampleUser = new UserListItem
            {
                Id = "u1",
                UserName = "caissier",
                NomComplet = "Jean Caissier",
                Email = "jean@demo.example",
                Fonction = "Caissier",
                IsAdmin = false,
                RoleLabel = "Caissier",
                IsActive = true
            };
            var sampleLigne = new LigneVenteViewModel();

            // Names start with a two-digit index so the PNG files sort in this order; factories
            // run only inside the loop's try block.
            var screens = new List<Screen>
            {
                new Screen("01_Login", () => new LoginWindow(false)),
                new Screen("02_MainWindow", () => new MainWindow()),
                new Screen("03_Dashboard", () => new DashboardWindow()),
                new Screen("04_GestionCatalogue", () => new CatalogManagementWindow()),
                new Screen("05_EditionProduit", () => new ProduitEditWindow(null, false)),
                new Screen("06_PlanDeSalle", () => new TablePlanWindow()),
                new Screen("07_Journaux", () => new JournalHistoryWindow()),
                new Screen("08_GestionUsers", () => new UserManagementWindow()),
                new Screen("09_EditionUser", () => new UserEditWindow(sampleUser)),
                new Screen("10_ResetPin", () => new ResetPinWindow("Jean Caissier")),
                new Screen("11_Parametres", () => sharedVm == null ? null : new SettingsWindow(sharedVm)),
                new Screen("12_Licence", () => new LicenseWindow()),
                new Screen("13_ChoixLicence", () => new LicenseChoiceWindow()),
                new Screen("14_AssistantConfig", () => new SetupWizardWindow()),
                new Screen("15_ParamImpression", () => new PrinterSettingsWindow()),
                new Screen("16_ControleAdmin", () => new AdminCheckWindow("Capture d'écran")),
                new Screen("17_ChangementPin", () => new ChangePinWindow(false)),
                new Screen("18_Annulation", () => new AnnulationWindow()),
                new Screen("19_Notes", () => new NotesWindow(string.Empty)),
                new Screen("20_Couleur", () => new ColorPickerWindow(null)),
                new Screen("21_ConfigRaccourcis", () => sharedVm != null ? new ConfigShortcutWindow(sharedVm) : new ConfigShortcutWindow()),
                new Screen("22_Forfait", () => new ForfaitWindow()),
                new Screen("23_RemiseGlobale", () => new RemiseGlobaleWindow()),
                new Screen("24_EditionPrix", () => new PriceEditWindow("Café", 2.50m)),
                new Screen("25_EditionLigne", () => new EditLigneWindow(sampleLigne)),
                new Screen("26_PaiementEspeces", () => new PayCashWindow(25.00m)),
                new Screen("27_PaiementCheque", () => new PayCheckWindow(25.00m)),
                new Screen("28_PaiementCarte", () => new PayCarteWindow(25.00m)),
                new Screen("29_PaiementCoupon", () => new PayCouponWindow(25.00m)),
                new Screen("30_PaiementCredit", () => new PayCreditWindow(25.00m)),
                new Screen("31_OuvertureSession", () => new OuvertureSessionWindow(1, "admin")),
                new Screen("32_ClotureSession", () => new ClotureSessionWindow(1, "admin", true)),
                new Screen("33_VentesEnAttente", () => new StandByListWindow(1)),
                new Screen("34_ListeJournee", () => new FrmListeWindow(1, 1, isAdminLimit: true)),
                new Screen("35_Clients", () => new FrmClientsWindow()),
                new Screen("36_AjoutClient", () => new FrmAddClientWindow()),
                new Screen("37_ApercuTicket", () => new TicketPreviewWindow("Aperçu ticket",
                    "TELRILOR\r\n--------------------\r\n1 x Café        2,50\r\n--------------------\r\nTOTAL          2,50 EUR")),
            };

            // These counters cover only the listed windows; main-screen state captures are logged
            // but not counted.
            int ok = 0, fail = 0;
            foreach (var s in screens)
            {
                Window w = null;
                try
                {
                    w = s.Factory();
                }
                catch (Exception ex)
                {
                    fail++;
                    log.Add("[KO] " + s.Name + " — construction : " + Short(ex));
                    continue;
                }

                // A null factory result counts as a failure, as with the settings screen when
                // sharedVm is null.
                if (w == null)
                {
                    fail++;
                    log.Add("[KO] " + s.Name + " — fabrique retournée nulle (dépendance absente).");
                    continue;
                }

                var path = Path.Combine(outDir, s.Name + ".png");
                try
                {
                    // Capture closes all open windows before returning, so each screen starts with
                    // nothing left over from the previous one.
                    Capture(w, path);
                    ok++;
                    log.Add("[OK] " + s.Name + ".png");
                }
                catch (Exception ex)
                {
                    fail++;
                    log.Add("[KO] " + s.Name + " — capture : " + Short(ex));
                }
            }

            // Runs after the window loop; any exception escaping the state flows is logged and
            // does not stop the log from being written.
            try
            {
                CaptureMainStates(outDir, log);
            }
            catch (Exception ex)
            {
                log.Add("[KO] états écran principal : " + Short(ex));
            }

            // Stopped before the summary so the dismissed-dialog count is final.
            StopDialogWatchdog();
            if (_dialogsDismissed > 0)
                log.Add("[watchdog] " + _dialogsDismissed + " boîte(s) de dialogue native(s) refermée(s) automatiquement.");

            log.Add("Terminé : " + ok + " capturé(s), " + fail + " échec(s) sur " + screens.Count +
                    " fenêtres + états écran principal.");

            // Writing the log is best effort; an I/O error is swallowed.
            try { File.WriteAllLines(Path.Combine(outDir, "_capture.log"), log); } catch { }
        }

        private static void CaptureMainStates(string outDir, List<string> log)
        {
            // Saved first so the finally block restores the persisted service mode even if a flow
            // throws.
            var savedMode = AppServiceMode.Current;
            try
            {
                // Persisted before the flow creates its own new MainWindow, so each window is
                // built after its mode has been stored.
                AppServiceMode.Persist(ServiceMode.Table);
                CaptureTableFlow(outDir, log);

                AppServiceMode.Persist(ServiceMode.Comptoir);
                CaptureComptoirFlow(outDir, log);
            }
            finally
            {
                AppServiceMode.Persist(savedMode);
            }
        }

        private static void CaptureTableFlow(string outDir, List<string> log)
        {
            var w = new MainWindow
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ShowInTaskbar = false
            };
            w.Show();
            // Gives the new window about 1.4 s of dispatcher time before its view model is read.
            Pump(1400);

            var vm = w.DataContext as MainViewModel;
            // On an unexpected DataContext the window is still closed so it does not linger over
            // later captures.
            if (vm == null) { log.Add("[KO] table : DataContext inattendu"); CloseSafe(w); return; }

            // Without an open day, table selection and cart filling are skipped entirely; only
            // this log line records it.
            if (!vm.IsJourOuvert)
                log.Add("[!] table : aucune session ouverte — table/panier non capturés (MessageBox évitée).");

            // Prefers a table whose label starts with "Table", otherwise the first one; null when
            // the plan holds no tables.
            var table = vm.Tables.FirstOrDefault(t => t.Libelle != null && t.Libelle.StartsWith("Table"))
                        ?? vm.Tables.FirstOrDefault();

            if (vm.IsJourOuvert && table != null)
            {
                vm.SelectTableCommand.Execute(table);
                Pump(700);

                // Each mode change is followed by a short pump so the panel redraws before
                // SaveSafe renders it.
                vm.CurrentMode = MainViewModel.ProductPanelMode.Groupes;
                Pump(300);
                SaveSafe(w, System.IO.Path.Combine(outDir, "02a_Table_Commande_Groupes.png"), log);

                // Count 3 gives four AddItem calls, since AddSampleItems adds the first product
                // twice.
                AddSampleItems(vm, 3);
                Pump(500);
                SaveSafe(w, System.IO.Path.Combine(outDir, "02b_Table_Commande_Panier.png"), log);

                vm.CurrentMode = MainViewModel.ProductPanelMode.Raccourcis;
                Pump(400);
                SaveSafe(w, System.IO.Path.Combine(outDir, "02c_Table_Raccourcis.png"), log);

                vm.CurrentMode = MainViewModel.ProductPanelMode.Recherche;
                Pump(400);
                SaveSafe(w, System.IO.Path.Combine(outDir, "02d_Table_Recherche.png"), log);
            }
            else if (table == null)
            {
                log.Add("[!] table : aucune table dans le plan de salle.");
            }

            // The pump after closing lets the close be processed before the next flow opens its
            // own MainWindow.
            CloseSafe(w);
            Pump(150);
        }

        /// <summary>
        /// Unlike the table flow, the group and shortcut panels are captured even without an open
        /// day; only the cart needs one.
        /// </summary>
        private static void CaptureComptoirFlow(string outDir, List<string> log)
        {
            var w = new MainWindow
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ShowInTaskbar = false
            };
            w.Show();
            Pump(1400);

            var vm = w.DataContext as MainViewModel;
            if (vm == null) { log.Add("[KO] comptoir : DataContext inattendu"); CloseSafe(w); return; }

            vm.CurrentMode = MainViewModel.ProductPanelMode.Groupes;
            Pump(300);
            SaveSafe(w, System.IO.Path.Combine(outDir, "02e_Comptoir_Groupes.png"), log);

            if (vm.IsJourOuvert)
            {
                AddSampleItems(vm, 4);
                Pump(500);
                SaveSafe(w, System.IO.Path.Combine(outDir, "02f_Comptoir_Panier.png"), log);
            }
            else
            {
                log.Add("[!] comptoir : aucune session ouverte — panier non rempli.");
            }

            vm.CurrentMode = MainViewModel.ProductPanelMode.Raccourcis;
            Pump(400);
            SaveSafe(w, System.IO.Path.Combine(outDir, "02g_Comptoir_Raccourcis.png"), log);

            CloseSafe(w);
            Pump(150);
        }

        /// <summary>Ajoute les premiers produits du catalogue au panier pour capturer un état non vide.</summary>
        private static void AddSampleItems(MainViewModel vm, int count)
        {
            // A null or empty catalog adds nothing, not even the duplicate.
            if (vm.AllProducts == null || vm.AllProducts.Count == 0) return;
            ProductViewModel first = null;
            int n = 0;
            // With count 3 and products A, B, C, D this adds A, B, C and then A again; with fewer
            // products than count, all of them are added.
            foreach (var p in vm.AllProducts)
            {
                if (n >= count) break;
                if (first == null) first = p;
                vm.AddItemCommand.Execute(p.Id);
                n++;
            }
            // Un doublon met en évidence la quantité > 1 dans le panier.
            if (first != null) vm.AddItemCommand.Execute(first.Id);
        }

        /// <summary>
        /// Runs a nested dispatcher loop for about ms milliseconds, so layout, bindings and
        /// rendering proceed while the caller waits synchronously on the UI thread.
        /// </summary>
        private static void Pump(int ms)
        {
            var frame = new DispatcherFrame();
            // Background priority means the tick is handled only after pending higher-priority
            // work such as layout and rendering.
            var timer = new DispatcherTimer(DispatcherPriority.Background)
            {
                Interval = TimeSpan.FromMilliseconds(ms)
            };
            timer.Tick += (s, e) => { timer.Stop(); frame.Continue = false; };
            timer.Start();
            // Returns once the tick sets Continue to false.
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Saves without closing, unlike Capture, so one window can be captured in several states;
        /// an error is logged and the flow continues.
        /// </summary>
        private static void SaveSafe(Window w, string path, List<string> log)
        {
            try
            {
                w.UpdateLayout();
                Save(w, path);
                log.Add("[OK] " + System.IO.Path.GetFileName(path));
            }
            catch (Exception ex)
            {
                log.Add("[KO] " + System.IO.Path.GetFileName(path) + " — " + Short(ex));
            }
        }

        private static void CloseSafe(Window w)
        {
            // Errors while closing are ignored so one failing window does not end the flow.
            try { w.Close(); } catch { }
        }

        /// <summary>
        /// Every 300 ms enumerates the top-level windows of the current thread and sends WM_CLOSE
        /// to each whose class name equals DialogClassName; the callback returns true so
        /// enumeration continues past a match.
        /// </summary>
        private static void StartDialogWatchdog()
        {
            _dialogsDismissed = 0;
            _enumDelegate = (hWnd, lParam) =>
            {
                // A 64-character buffer; longer class names are cut short and cannot match
                // DialogClassName.
                var sb = new StringBuilder(64);
                GetClassName(hWnd, sb, sb.Capacity);
                if (sb.ToString() == DialogClassName)
                {
                    SendMessage(hWnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                    _dialogsDismissed++;
                }
                return true;
            };

            // Send priority lets the tick run ahead of other queued work, including while nested
            // frames from Pump or Capture are running.
            _dialogWatchdog = new DispatcherTimer(DispatcherPriority.Send)
            {
                Interval = TimeSpan.FromMilliseconds(300)
            };
            _dialogWatchdog.Tick += (s, e) =>
            {
                try { EnumThreadWindows(GetCurrentThreadId(), _enumDelegate, IntPtr.Zero); }
                catch { }
            };
            _dialogWatchdog.Start();
        }

        private static void StopDialogWatchdog()
        {
            // The null check lets this run safely even if the watchdog was never started.
            if (_dialogWatchdog != null) { _dialogWatchdog.Stop(); _dialogWatchdog = null; }
            _enumDelegate = null;
        }

        /// <summary>
        /// Shows the window and starts a timer; after CaptureDelayMs the tick saves the image and,
        /// in finally, closes every open window whether or not the save worked. Closing w raises
        /// Closed, which ends the nested frame and returns control here.
        /// </summary>
        private static void Capture(Window w, string path)
        {
            w.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            w.ShowInTaskbar = false;
            w.Topmost = false;

            var frame = new DispatcherFrame();

            // This handler is the only way PushFrame below returns, so it relies on the tick or
            // the window itself closing w.
            w.Closed += (s, e) => frame.Continue = false;

            var timer = new DispatcherTimer(DispatcherPriority.Normal)
            {
                Interval = TimeSpan.FromMilliseconds(CaptureDelayMs)
            };
            bool saved = false;
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                try
                {
                    w.UpdateLayout();
                    Save(w, path);
                    saved = true;
                }
                finally
                {
                    // ToList copies the window collection first, because closing windows changes
                    // Application.Current.Windows during the loop.
                    foreach (Window open in Application.Current.Windows.Cast<Window>().ToList())
                    {
                        try { open.Close(); } catch { }
                    }
                }
            };

            w.Show();
            timer.Start();
            Dispatcher.PushFrame(frame);
            // A window that closed itself before the delay stops its timer here, so no stale tick
            // closes the next screen, and counts as a failed capture.
            timer.Stop();
            // A tick that never saved leaves saved false, which CaptureAll records as a capture
            // failure.
            if (!saved) throw new InvalidOperationException("fenêtre fermée avant la capture.");
        }

        /// <summary>
        /// For a 1024 × 768 window, scale 1.5 gives a 1536 × 1152 bitmap at 144 DPI; Math.Ceiling
        /// rounds fractional sizes up so no edge pixel is lost.
        /// </summary>
        private static void Save(Window w, string path)
        {
            double width = w.ActualWidth;
            double height = w.ActualHeight;
            // A window with no measured size yet falls back to 1280 × 800, which yields a 1920 ×
            // 1200 image.
            if (width <= 0 || height <= 0) { width = 1280; height = 800; }

            double scale = RenderScale;
            var rtb = new RenderTargetBitmap(
                (int)Math.Ceiling(width * scale),
                (int)Math.Ceiling(height * scale),
                144, 144,
                PixelFormats.Pbgra32);
            rtb.Render(w);

            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(rtb));
            using (var fs = File.Create(path))
                encoder.Save(fs);
        }

        /// <summary>
        /// Only the exception type name and message are kept, without stack trace, so each log
        /// entry stays short.
        /// </summary>
        private static string Short(Exception ex)
        {
            return ex.GetType().Name + ": " + ex.Message;
        }
    }
}
