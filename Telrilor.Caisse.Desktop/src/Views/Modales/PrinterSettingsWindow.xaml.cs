/*
 * Dialog for editing the receipt printer settings. Once the window has loaded, it reads
 * PrinterConfig into radio buttons, combos, the cut check box and the footer box, then builds a
 * text diagnostic. Save, Test and Drawer all call Apply first, which writes every setting to the
 * database as a string through ParametreService. Only if that succeeds do Test and Drawer go on to
 * call ThermalPrinter. The _loaded flag keeps mode-change handling off until the initial load has
 * finished.
 */
using System;
using System.Data.Entity;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Telrilor.BusinessLogic.Results;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Devices;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Caisse.Desktop.Localization;

namespace Telrilor.Caisse.Desktop.Views.Modales
{
    public partial class PrinterSettingsWindow : Window
    {
        /// <summary>
        /// Stays false until LoadFromConfig returns, so radio changes made while loading don't run
        /// UpdatePrinterEnabled early; LoadFromConfig calls it itself at the end.
        /// </summary>
        private bool _loaded;

        public PrinterSettingsWindow()
        {
            InitializeComponent();
            Loaded += (_, __) =>
            {
                LoadFromConfig();
                _loaded = true;
            };
        }

        // ------------------------------------------------------------------
        // Chargement / sauvegarde de la configuration
        // ------------------------------------------------------------------
        private void LoadFromConfig()
        {
            // The installed printer list is filled first, with nothing reselected, so
            // SelectPrinter below can either find the configured name or append it as a missing
            // entry.
            PopulatePrinters(null);

            var cfg = PrinterConfig.Load();
            switch (cfg.Mode)
            {
                case PrinterMode.EscPos: ModeEscPos.IsChecked = true; break;
                case PrinterMode.Document: ModeDocument.IsChecked = true; break;
                case PrinterMode.Preview: ModePreview.IsChecked = true; break;
                case PrinterMode.None: ModeNone.IsChecked = true; break;
                // Any mode value not listed above, including Auto, checks the Auto button.
                default: ModeAuto.IsChecked = true; break;
            }

            SelectPrinter(cfg.TargetPrinter);
            PopulateTicketFormat(cfg);
            UpdatePrinterEnabled();
            RefreshDiagnostic();
        }

        private void PopulateTicketFormat(PrinterConfig cfg)
        {
            WidthCombo.Items.Clear();
            // Tag is the column count that Apply stores as PRINTER_WIDTH. A configured width other
            // than 32, 42 or 48 finds no match and falls back to index 0, i.e. 32.
            WidthCombo.Items.Add(new ComboBoxItem { Content = Strings.PrinterSettings_Width58, Tag = 32 });
            WidthCombo.Items.Add(new ComboBoxItem { Content = Strings.PrinterSettings_Width70, Tag = 42 });
            WidthCombo.Items.Add(new ComboBoxItem { Content = Strings.PrinterSettings_Width80, Tag = 48 });
            SelectByTag(WidthCombo, cfg.Width, 0);

            CopiesCombo.Items.Clear();
            // Offers 1 to 3 copies; a stored value such as 5 matches nothing, so the combo shows
            // 1.
            for (int i = 1; i <= 3; i++)
                CopiesCombo.Items.Add(new ComboBoxItem { Content = i.ToString(), Tag = i });
            SelectByTag(CopiesCombo, cfg.Copies, 0);

            CutCheck.IsChecked = cfg.CutPaper;
            // A null footer is shown as an empty box, which Apply then saves as an empty string.
            FooterBox.Text = cfg.Footer ?? string.Empty;
        }

        /// <summary>
        /// Compares by integer value, not by reference, selects the first matching item and
        /// returns. When nothing matches, fallbackIndex is selected instead.
        /// </summary>
        private static void SelectByTag(ComboBox combo, int tag, int fallbackIndex)
        {
            foreach (ComboBoxItem item in combo.Items)
            {
                if (item.Tag is int && (int)item.Tag == tag)
                {
                    combo.SelectedItem = item;
                    return;
                }
            }
            combo.SelectedIndex = fallbackIndex;
        }

        private int SelectedWidth()
        {
            var item = WidthCombo.SelectedItem as ComboBoxItem;
            // Falls back to 32 when nothing is selected, the same value SelectByTag uses by
            // default.
            return item != null && item.Tag is int ? (int)item.Tag : 32;
        }

        private int SelectedCopies()
        {
            var item = CopiesCombo.SelectedItem as ComboBoxItem;
            // Falls back to 1 copy when nothing is selected.
            return item != null && item.Tag is int ? (int)item.Tag : 1;
        }

        private void PopulatePrinters(string selectName)
        {
            PrinterCombo.Items.Clear();
            // The default-printer entry has a null Tag, so choosing it makes SelectedPrinterName
            // return null, and Apply stores an empty PRINTER_TARGET.
            PrinterCombo.Items.Add(new ComboBoxItem
            {
                Content = Strings.PrinterSettings_DefaultPrinter,
                Tag = null
            });

            foreach (var name in RawPrinterHelper.GetInstalledPrinters())
            {
                PrinterCombo.Items.Add(new ComboBoxItem { Content = name, Tag = name });
            }
            // Resets to the default entry before the optional reselection below, so a blank name
            // leaves the default selected.
            PrinterCombo.SelectedIndex = 0;

            if (!string.IsNullOrWhiteSpace(selectName))
                SelectPrinter(selectName);
        }

        private void SelectPrinter(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                PrinterCombo.SelectedIndex = 0;
                return;
            }

            foreach (ComboBoxItem item in PrinterCombo.Items)
            {
                // Case-insensitive match on the bare name; the default entry's null Tag never
                // equals a non-blank name.
                if (string.Equals(item.Tag as string, name, StringComparison.OrdinalIgnoreCase))
                {
                    PrinterCombo.SelectedItem = item;
                    return;
                }
            }

            // Imprimante configurée mais non détectée : on l'ajoute pour ne pas la perdre
            var missing = new ComboBoxItem
            {
                Content = name + Strings.PrinterSettings_NotInstalledSuffix,
                Tag = name
            };
            // The "not installed" suffix goes only into Content; Tag keeps the bare name, so
            // saving writes the configured name back unchanged.
            PrinterCombo.Items.Add(missing);
            PrinterCombo.SelectedItem = missing;
        }

        private string SelectedPrinterName()
        {
            var item = PrinterCombo.SelectedItem as ComboBoxItem;
            return item == null ? null : item.Tag as string;
        }

        private PrinterMode SelectedMode()
        {
            // Checked in this order, and the first checked button wins; if none is checked, the
            // mode is Auto.
            if (ModeEscPos.IsChecked == true) return PrinterMode.EscPos;
            if (ModeDocument.IsChecked == true) return PrinterMode.Document;
            if (ModePreview.IsChecked == true) return PrinterMode.Preview;
            if (ModeNone.IsChecked == true) return PrinterMode.None;
            return PrinterMode.Auto;
        }

        private void Mode_Changed(object sender, RoutedEventArgs e)
        {
            if (!_loaded) return;
            UpdatePrinterEnabled();
        }

        private void UpdatePrinterEnabled()
        {
            // The printer choice matters only in EscPos, Document and Auto modes. In Preview or
            // None the combo is disabled, but Apply still saves its current value.
            PrinterCombo.IsEnabled = SelectedMode() == PrinterMode.EscPos
                                  || SelectedMode() == PrinterMode.Document
                                  || SelectedMode() == PrinterMode.Auto;
        }

        private void RefreshPrinters_Click(object sender, RoutedEventArgs e)
        {
            // The current selection is taken before the list is cleared, so the refresh keeps it.
            // A printer that has disappeared is re-added by SelectPrinter with the not-installed
            // suffix.
            var current = SelectedPrinterName();
            PopulatePrinters(current);
            RefreshDiagnostic();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            string error;
            if (Apply(out error))
            {
                // WPF throws when DialogResult is set on a window not opened with ShowDialog;
                // swallowing that still lets Close run.
                try { DialogResult = true; } catch { /* hôte non modal */ }
                Close();
            }
            else
            {
                // On failure the window stays open and the error from Apply is appended to the
                // message.
                StatusText.Text = Strings.PrinterSettings_SaveFailed + error;
            }
        }

        private void Test_Click(object sender, RoutedEventArgs e)
        {
            string error;
            // Settings are saved before testing; if saving fails, nothing is sent to the printer.
            if (!Apply(out error))
            {
                StatusText.Text = Strings.PrinterSettings_SaveFailed + error;
                return;
            }

            // The summary is rebuilt after the save, since RefreshDiagnostic calls
            // PrinterConfig.Load again.
            RefreshDiagnostic();
            string details;
            // On failure, details holds text that is appended to the failure message.
            bool ok = ThermalPrinter.TestPrint(null, out details);
            StatusText.Text = ok ? Strings.PrinterSettings_TestSent
                                 : Strings.PrinterSettings_TestFailed + details;
        }

        private void Drawer_Click(object sender, RoutedEventArgs e)
        {
            string error;
            if (!Apply(out error))
            {
                StatusText.Text = Strings.PrinterSettings_SaveFailed + error;
                return;
            }

            string details;
            // Same pattern as Test_Click: save, then send the drawer-open command with a null
            // first argument.
            bool ok = ThermalPrinter.OpenCashDrawer(null, out details);
            StatusText.Text = ok ? Strings.PrinterSettings_DrawerSent
                                 : Strings.PrinterSettings_DrawerFailed + details;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Any exception raised while closing is ignored.
            try { Close(); } catch { }
        }

        /// <summary>Applique les réglages saisis dans l'UI et persiste la configuration en base.</summary>
        private bool Apply(out string error)
        {
            error = null;
            try
            {
                // Each save opens its own context and disposes it at the end. The keys are written
                // in a fixed order, and the method returns at the first failed result; it does no
                // rollback of keys written before that.
                using (var db = AppDbContextFactory.Create())
                {
                    var service = new ParametreService(db);

                    // The mode is stored by its enum name, e.g. "EscPos".
                    var rMode = service.SetString("PRINTER_MODE", SelectedMode().ToString());
                    if (!rMode.Success) { error = rMode.Message; return false; }

                    // The default-printer entry yields null, which is stored as an empty string.
                    var rTarget = service.SetString("PRINTER_TARGET", SelectedPrinterName() ?? "");
                    if (!rTarget.Success) { error = rTarget.Message; return false; }

                    var rWidth = service.SetString("PRINTER_WIDTH", SelectedWidth().ToString());
                    if (!rWidth.Success) { error = rWidth.Message; return false; }

                    var rCopies = service.SetString("PRINTER_COPIES", SelectedCopies().ToString());
                    if (!rCopies.Success) { error = rCopies.Message; return false; }

                    // Stored as lowercase "true" or "false"; an unset check box counts as false.
                    var rCut = service.SetString("PRINTER_CUT", CutCheck.IsChecked == true ? "true" : "false");
                    if (!rCut.Success) { error = rCut.Message; return false; }

                    // Surrounding whitespace is trimmed, and a null text is treated as empty.
                    var rFooter = service.SetString("PRINTER_FOOTER", (FooterBox.Text ?? string.Empty).Trim());
                    if (!rFooter.Success) { error = rFooter.Message; return false; }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown while creating the context, becomes the
                // error text and a false result.
                error = ex.Message;
                return false;
            }
        }

        /// <summary>Affiche un récapitulatif de la configuration résolue et des imprimantes installées.</summary>
        private void RefreshDiagnostic()
        {
            // The whole summary is built inside the try; any exception replaces it with the
            // unavailable message plus the exception text.
            try
            {
                var cfg = PrinterConfig.Load();
                var sb = new StringBuilder();
                sb.AppendLine(Strings.PrinterSettings_DiagModeDeclared + cfg.Mode);
                sb.AppendLine(Strings.PrinterSettings_DiagModeEffective + cfg.EffectiveMode());
                sb.AppendLine(Strings.PrinterSettings_DiagTargetPrinter + cfg.EffectiveTargetName());
                sb.AppendLine(Strings.PrinterSettings_DiagDefaultPrinter + (RawPrinterHelper.GetDefaultPrinterName() ?? Strings.PrinterSettings_DiagNone));
                sb.AppendLine(Strings.PrinterSettings_DiagTransport + cfg.Transport + (cfg.DumpToFile ? Strings.PrinterSettings_DiagDumpFile : ""));
                // The dump file path is listed when dumping is on or the transport is File, so the
                // operator can locate the output.
                if (cfg.DumpToFile || cfg.Transport == Devices.Transport.PrinterTransportKind.File) sb.AppendLine("  " + Devices.Transport.FileTransport.DumpPath);
                sb.AppendLine(Strings.PrinterSettings_DiagWidth + cfg.Width + Strings.PrinterSettings_DiagColumns);
                sb.AppendLine(Strings.PrinterSettings_DiagCopies + cfg.Copies);
                sb.AppendLine(Strings.PrinterSettings_DiagCut + (cfg.CutPaper ? Strings.PrinterSettings_DiagYes : Strings.PrinterSettings_DiagNo));
                sb.AppendLine();
                sb.AppendLine(Strings.PrinterSettings_DiagInstalledPrinters);
                var printers = RawPrinterHelper.GetInstalledPrinters();
                // An empty list shows a single "no printers" line instead of an empty section.
                if (printers.Count == 0)
                {
                    sb.AppendLine(Strings.PrinterSettings_DiagNoPrinters);
                }
                else
                {
                    // Each installed printer is listed, with a marker on those that
                    // PrinterModeResolver treats as virtual.
                    foreach (var p in printers)
                        sb.AppendLine("  - " + p + (PrinterModeResolver.IsVirtualPrinter(p) ? Strings.PrinterSettings_DiagVirtual : ""));
                }

                DiagBox.Text = sb.ToString();
            }
            catch (Exception ex)
            {
                DiagBox.Text = Strings.PrinterSettings_DiagUnavailable + ex.Message;
            }
        }
    }
}
