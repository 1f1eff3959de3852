/*
 * Drives licence activation for a till without a valid licence through three routes that all end
 * in ApplyCode: an order number sent to the online activation service on a pool thread, a key read
 * from a chosen file, or a key typed into a box that is reformatted as it changes. ApplyCode hands
 * the key to LicenseService.Current.TryActivate and shows the outcome through ShowResult. On
 * success it calls Refresh to reload the install code, status and QR image. LicenseChoiceWindow is
 * the start-up choice between evaluation and activation; it opens LicenseWindow modally and then
 * closes itself with a true result once the licence status reads Active.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Telrilor.Caisse.Desktop.Views.Setup
{
    /// <summary>
    /// Activation de la licence (caisse installée sans licence valide) :
    ///  - ① en ligne : n° de commande → la caisse sollicite l'API et reçoit automatiquement la clé,
    ///  - ② par fichier : un fichier licence envoyé par email (ou sauvé depuis un QR),
    ///  - ③ clé manuelle : transcription de la clé avec masque automatique des tirets.
    /// Un QR code "code d'installation" est affiché pour ouvrir la page d'activation depuis un téléphone.
    /// </summary>
    public partial class LicenseWindow : Window
    {
        // Garde de réentrance du masque pendant le reformatage du texte.
        private bool _maskGuard;

        /// <summary>
        /// Contact labels are filled once here; licence data is read by Refresh on Loaded and again
        /// after each successful activation.
        /// </summary>
        public LicenseWindow()
        {
            InitializeComponent();
            SupportLabel.Text = Licensing.LicensingContact.SupportLabel;
            PhoneText.Text = Localization.Strings.License_PhonePrefix + Licensing.LicensingContact.Phone;
            EmailText.Text = Localization.Strings.License_EmailPrefix + Licensing.LicensingContact.Email;
            QrText.Text = Licensing.LicensingContact.QrInstruction;
            ActivationHintText.Text = Licensing.LicensingContact.ActivationHint;
            Loaded += (_, __) => Refresh();
        }

        private void Refresh()
        {
            // The install code is assigned first, so it can stay visible even when the status or
            // QR step throws; any exception puts its message after the localized unavailable
            // prefix in the status line.
            try
            {
                var svc = Licensing.LicenseService.Current;
                InstallCodeBox.Text = svc.InstallCode;
                StatusText.Text = svc.GetInfo().StatusText;
                QrImage.Source = Common.QrView.ActivationImage(svc.InstallCode, 5);
            }
            catch (Exception ex)
            {
                StatusText.Text = Localization.Strings.License_StatusUnavailable + ex.Message;
            }
        }

        /// <summary>
        /// The kind maps to a brush pair: "ok" gives olive text and border, "error" terra, and any
        /// other value such as "info" gives ink text with the line brush as border. A null or empty
        /// message hides the box, but the brushes are still changed.
        /// </summary>
        private void ShowResult(string message, string kind)
        {
            string brushKey = kind == "ok" ? "TelrilorOliveBrush" : (kind == "error" ? "TelrilorTerraBrush" : "TelrilorInkBrush");
            string borderKey = kind == "ok" ? "TelrilorOliveBrush" : (kind == "error" ? "TelrilorTerraBrush" : "TelrilorLineBrush");
            ResultText.Foreground = (System.Windows.Media.Brush)FindResource(brushKey);
            ResultBox.BorderBrush = (System.Windows.Media.Brush)FindResource(borderKey);
            ResultText.Text = message ?? "";
            ResultBox.Visibility = string.IsNullOrEmpty(message) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>Tente l'activation d'une clé et restitue le résultat.</summary>
        private void ApplyCode(string code)
        {
            // TryActivate decides validity; its Message is shown either way, and only success
            // triggers Refresh so the status and QR reflect the new licence.
            var result = Licensing.LicenseService.Current.TryActivate(code);
            ShowResult(result.Message, result.Success ? "ok" : "error");
            if (result.Success)
            {
                Refresh();
            }
        }

        // ① Activation en ligne : la CAISSE interroge l'API hors thread UI.
        private void Online_Click(object sender, RoutedEventArgs e)
        {
            // Null text counts as empty, and surrounding spaces are trimmed before the emptiness
            // check.
            string order = (OrderRefBox.Text ?? "").Trim();
            if (order.Length == 0)
            {
                ShowResult("Saisissez d'abord votre n° de commande (reçu par email).", "error");
                return;
            }

            // The install code is read here on the UI thread and captured by the worker, so the
            // background thread only uses this value and the order string.
            string install = Licensing.LicenseService.Current.InstallCode;
            // The button stays disabled until the dispatched callback's finally block, which
            // blocks a second request while one is pending.
            OnlineButton.IsEnabled = false;
            ShowResult("Activation en ligne en cours…", "info");
            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                Licensing.OnlineActivationResult res;
                try
                {
                    res = Licensing.OnlineActivation.Activate(order, install);
                }
                catch (Exception ex)
                {
                    // Any exception from the online call becomes a result carrying only
                    // NetworkError, so the UI callback always receives a non-null result.
                    res = new Licensing.OnlineActivationResult { NetworkError = ex.Message };
                }
                // BeginInvoke queues the handling back onto the window's dispatcher, because the
                // controls may only be changed from the UI thread.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        // Checks run in order: a successful reply with a code goes to ApplyCode,
                        // otherwise a network error wins over a server error code. Example: Ok
                        // true with an empty Code and no NetworkError falls to the mapped-error
                        // branch.
                        if (res.Ok && !string.IsNullOrEmpty(res.Code))
                        {
                            ApplyCode(res.Code);
                        }
                        else if (!string.IsNullOrEmpty(res.NetworkError))
                        {
                            ShowResult("Pas de connexion Internet depuis la caisse. Partagez la connexion de votre téléphone, ou utilisez l'option ② (fichier) ou ③ (code).", "error");
                        }
                        else
                        {
                            ShowResult(OnlineErrorMessage(res.Error), "error");
                        }
                    }
                    finally
                    {
                        OnlineButton.IsEnabled = true;
                    }
                }));
            });
        }

        /// <summary>
        /// Null or unrecognised codes get the generic fallback that points to the file and manual
        /// options.
        /// </summary>
        private static string OnlineErrorMessage(string error)
        {
            switch (error)
            {
                case "order_not_found":
                    return "N° de commande introuvable. Vérifiez la référence reçue dans votre email d'achat.";
                case "order_not_paid":
                    return "Le paiement de cette commande n'est pas encore confirmé. Réessayez un peu plus tard.";
                case "already_activated_other_device":
                    return "Cette licence est déjà activée sur un autre poste (1 licence = 1 poste). Contactez le support.";
                case "activation_unavailable":
                    return "Service d'activation momentanément indisponible. Réessayez dans quelques minutes.";
                case "invalid_input":
                    return "Vérifiez votre n° de commande.";
                default:
                    return "Échec de l'activation en ligne. Réessayez, ou utilisez l'option ② (fichier) ou ③ (code).";
            }
        }

        // ② Import d'un fichier licence (ou .plic sauvé depuis un QR).
        private void Import_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                Title = "Importer un fichier licence",
                Filter = "Fichier licence (*.txt;*.lic;*.plic)|*.txt;*.lic;*.plic|Tous les fichiers (*.*)|*.*",
                CheckFileExists = true
            };
            // ShowDialog returns bool?, so both cancel (false) and null leave without touching the
            // result area.
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            // A null or empty code from the extractor is reported here instead of being passed to
            // TryActivate.
            string code = Licensing.LicenseFileImport.ExtractCode(dialog.FileName);
            if (string.IsNullOrEmpty(code))
            {
                ShowResult("Fichier illisible ou vide : il ne contient pas de clé d'activation.", "error");
                return;
            }
            ApplyCode(code);
        }

        // ③ Clé tapée / collée.
        private void Activate_Click(object sender, RoutedEventArgs e)
        {
            // The key is taken as the mask left it, dashes included, and only trimmed.
            string code = (ActivationBox.Text ?? "").Trim();
            if (code.Length == 0)
            {
                ShowResult(Localization.Strings.License_EnterCode, "error");
                return;
            }

            // The button is restored in finally even when ApplyCode throws; the exception itself
            // is not caught here.
            ActivateButton.IsEnabled = false;
            try
            {
                ApplyCode(code);
            }
            finally
            {
                ActivateButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Formatage de la clé en direct : majuscules, caractères alphanumériques uniquement, tiret automatique
        /// tous les 5 caractères. Collage d'une clé brute concaténée, avec ou sans tirets, accepté.
        /// </summary>
        private void ActivationBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Setting Text below raises TextChanged again; the guard makes that nested call return
            // at once.
            if (_maskGuard)
            {
                return;
            }
            string raw = ActivationBox.Text ?? "";

            var sb = new System.Text.StringBuilder();
            // Uppercasing first lets lowercase letters pass the A–Z filter; dashes, spaces,
            // symbols and non-ASCII letters are dropped.
            string upper = raw.ToUpperInvariant();
            for (int i = 0; i < upper.Length; i++)
            {
                char c = upper[i];
                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z'))
                {
                    sb.Append(c);
                }
            }

            var formatted = new System.Text.StringBuilder();
            string clean = sb.ToString();
            for (int i = 0; i < clean.Length; i++)
            {
                // A dash goes before every fifth character after the first group, never at the
                // start or end. Example: typing "abcd-efgh1" gives clean "ABCDEFGH1" (9
                // characters) and result "ABCDE-FGH1".
                if (i > 0 && i % 5 == 0)
                {
                    formatted.Append('-');
                }
                formatted.Append(clean[i]);
            }

            string result = formatted.ToString();
            // Text is rewritten only when it differs, so text already in canonical form ends the
            // cycle; the caret jumps to the end, even for an edit made in the middle.
            if (result != raw)
            {
                _maskGuard = true;
                ActivationBox.Text = result;
                ActivationBox.CaretIndex = result.Length;
                _maskGuard = false;
            }
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A null install code copies an empty string; the confirmation shows only after
                // SetText returns without throwing.
                Clipboard.SetText(InstallCodeBox.Text ?? "");
                ShowResult(Localization.Strings.License_CodeCopied, "info");
            }
            catch
            {
                // Presse-papiers indisponible : le code reste sélectionnable manuellement.
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // The owner's ShowDialog receives true whatever the activation outcome.
            DialogResult = true;
            Close();
        }
    }

    /// <summary>
    /// Choix au démarrage quand aucune licence valide n'est présente :
    /// fonctionner en évaluation ou saisir un code d'activation.
    /// </summary>
    public partial class LicenseChoiceWindow : Window
    {
        public LicenseChoiceWindow()
        {
            InitializeComponent();
            ActivationHint.Text = Licensing.LicensingContact.ActivationUrlLabel + " " + Licensing.LicensingContact.ActivationUrl;
            Loaded += (_, __) => Refresh();
        }

        /// <summary>
        /// Unlike LicenseWindow.Refresh, a failure shows the bare exception message with no prefix.
        /// </summary>
        private void Refresh()
        {
            try { StatusText.Text = Licensing.LicenseService.Current.GetInfo().StatusText; }
            catch (Exception ex) { StatusText.Text = ex.Message; }
        }

        /// <summary>
        /// Eval and a successful activation both close with true, so the dialog result alone does
        /// not tell the caller which path was taken.
        /// </summary>
        private void Eval_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void Code_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The licence window runs modally, so the status check below happens only after it
                // closes; an error creating or showing it is reported in a message box and the
                // check still runs.
                var win = new LicenseWindow { Owner = this };
                win.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Si une clé valide a été posée, inutile de laisser le choix.
            try
            {
                // After the licence window closes, an Active status ends this choice window with a
                // true result, skipping the evaluation prompt.
                if (Licensing.LicenseService.Current.GetInfo().Kind == Licensing.LicenseStatusKind.Active)
                {
                    DialogResult = true;
                    Close();
                    return;
                }
            }
            catch
            {
            }
            // Reached when the status is not Active or could not be read; the choice stays open
            // with refreshed status text.
            Refresh();
        }
    }
}
