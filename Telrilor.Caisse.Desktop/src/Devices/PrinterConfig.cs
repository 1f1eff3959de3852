using System;
using System.Collections.Generic;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop.Devices.Transport;
using Telrilor.Caisse.Desktop.Infrastructure;

namespace Telrilor.Caisse.Desktop.Devices
{
    /// <summary>
    /// Configuration de l'imprimante, résolution par priorité :
    ///   1. mode (Preview | EscPos | Auto → prend en compte l'imprimante configurée) ;
    ///   2. imprimante cible (nom d'imprimante Windows) ;
    ///   3. transport (WINSPOOL | FILE) ;
    ///   4. paramètres imprimeur (largeur, pied de ticket, coupe, duplicata).
    ///
    /// Valeurs par défaut = ticket 32 colonnes sur imprimante par défaut Windows.
    /// Tout peut être surchargé via les paramètres de l'instance partagée
    /// (PARAMETRE) sous la catégorie IMPRESSION.
    /// </summary>
    public sealed class PrinterConfig
    {
        // Clés de la table PARAMETRE (catégorie IMPRESSION)
        public const string KEY_MODE = "PRINTER_MODE";
        public const string KEY_TARGET = "PRINTER_TARGET";
        public const string KEY_TRANSPORT = "PRINTER_TRANSPORT";
        public const string KEY_WIDTH = "PRINTER_WIDTH";
        public const string KEY_FOOTER = "PRINTER_FOOTER";
        public const string KEY_COPIES = "PRINTER_COPIES";
        public const string KEY_CUT = "PRINTER_CUT";

        // Clés de compatibilité App.config (appSettings) — ciblent un poste.
        private const string CFG_MODE = "PrinterMode";
        private const string CFG_TARGET = "PrinterName";
        private const string CFG_DUMP = "PrinterDumpToFile";

        public PrinterMode Mode { get; set; } = PrinterMode.Auto;
        public string TargetPrinter { get; set; }
        public PrinterTransportKind Transport { get; set; }
        public bool DumpToFile { get; set; }  // force le transport FILE

        public int Width { get; set; } = 32;
        public string Footer { get; set; } = "Merci de votre visite";
        public int Copies { get; set; } = 1;
        public bool CutPaper { get; set; } = true;

        /// <summary>
        /// App.config wins over the database for mode and printer name, and each rejected or
        /// missing value keeps its default.
        /// </summary>
        public static PrinterConfig Load()
        {
            var c = new PrinterConfig();

            // Paramètres de l'instance (table PARAMETRE).
            Dictionary<string, string> db = null;
            // Any failure while reading the database, not only a missing local file, leaves db
            // null, so only App.config and the defaults apply.
            try
            {
                using (var context = AppDbContextFactory.Create())
                    db = new ParametreService(context).LoadAll();
            }
            catch { db = null; /* base locale absente -> on passe sur App.config */ }

            // 1. Mode d'impression (App.config > base)
            PrinterMode mode;
            if (PrinterModeResolver.TryParseMode(ReadAppSetting(CFG_MODE), out mode))
                c.Mode = mode;
            else if (db != null && PrinterModeResolver.TryParseMode(GetDb(db, KEY_MODE), out mode))
                c.Mode = mode;

            // 2. Imprimante cible (App.config > base, sinon défaut Windows)
            var target = ReadAppSetting(CFG_TARGET);
            if (string.IsNullOrWhiteSpace(target) && db != null)
                target = GetDb(db, KEY_TARGET);
            // A blank name is stored as null, which later means the Windows default printer.
            c.TargetPrinter = string.IsNullOrWhiteSpace(target) ? null : target.Trim();

            // 3. Transport
            PrinterTransportKind transport;
            // Transport comes only from the database; an unknown value leaves it at the enum
            // default.
            if (db != null && Enum.TryParse(GetDb(db, KEY_TRANSPORT), true, out transport))
                c.Transport = transport;
            // Only the exact text "true" in any case turns on the dump; DumpToFile is never reset
            // to false here.
            if (string.Equals(ReadAppSetting(CFG_DUMP), "true", StringComparison.OrdinalIgnoreCase))
                c.DumpToFile = true;

            // 4. Format
            if (db != null)
            {
                // Values outside 24 to 64 are ignored rather than clamped, so 80 keeps the default
                // 32.
                int w; if (int.TryParse(GetDb(db, KEY_WIDTH), out w) && w >= 24 && w <= 64) c.Width = w;
                // Copies outside 1 to 3 are ignored, so 0 or 5 keep the default of 1.
                int cp; if (int.TryParse(GetDb(db, KEY_COPIES), out cp) && cp >= 1 && cp <= 3) c.Copies = cp;
                var cut = GetDb(db, KEY_CUT);
                // Any non-blank value other than "true" disables the cut, so "yes" gives false.
                if (!string.IsNullOrWhiteSpace(cut)) c.CutPaper = string.Equals(cut, "true", StringComparison.OrdinalIgnoreCase);
                var footer = GetDb(db, KEY_FOOTER);
                // An empty footer is accepted and replaces the default; only a missing key keeps
                // it.
                if (footer != null) c.Footer = footer;
            }
            return c;
        }

        /// <summary>Mode effectif après résolution Auto (aperçu si imprimante virtuelle ou absente, ESC/POS sinon).</summary>
        public PrinterMode EffectiveMode()
        {
            // An explicit mode is returned as is, even when no printer exists.
            if (Mode != PrinterMode.Auto) return Mode;
            string name = TargetPrinter;
            if (string.IsNullOrWhiteSpace(name))
            {
                // A failing lookup of the default printer is treated as no printer, which gives
                // Preview.
                try { name = RawPrinterHelper.GetDefaultPrinterName(); } catch { name = null; }
            }
            if (string.IsNullOrWhiteSpace(name)) return PrinterMode.Preview;
            return PrinterModeResolver.IsVirtualPrinter(name) ? PrinterMode.Preview : PrinterMode.EscPos;
        }

        public IPrinterTransport CreateTransport()
        {
            // The dump flag takes priority over the configured transport.
            if (DumpToFile || Transport == PrinterTransportKind.File)
                return new FileTransport();
            // A null TargetPrinter is passed on unchanged.
            return new WinspoolTransport(TargetPrinter);
        }

        public string EffectiveTargetName()
        {
            if (!string.IsNullOrWhiteSpace(TargetPrinter)) return TargetPrinter;
            // Used for display only: it returns a readable placeholder instead of null or an
            // exception.
            try { return RawPrinterHelper.GetDefaultPrinterName() ?? "(aucune imprimante par défaut)"; }
            catch { return "(inconnue)"; }
        }

        private static string ReadAppSetting(string key)
        {
            // A configuration read error is treated like a missing key.
            try { return System.Configuration.ConfigurationManager.AppSettings[key]; }
            catch { return null; }
        }

        private static string GetDb(Dictionary<string, string> db, string key)
        {
            if (db == null) return null;
            string v;
            return db.TryGetValue(key, out v) ? v : null;
        }
    }
}
