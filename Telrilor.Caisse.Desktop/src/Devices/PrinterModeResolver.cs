using System;

namespace Telrilor.Caisse.Desktop.Devices
{
    /// <summary>
    /// Résolution du mode d'impression depuis l'environnement (App.config
    /// + auto-détection de l'imprimante cible).
    /// </summary>
    public static class PrinterModeResolver
    {
        public static bool TryParseMode(string raw, out PrinterMode mode)
        {
            mode = PrinterMode.Auto;
            if (string.IsNullOrWhiteSpace(raw)) return false;
            // Parsing ignores case; a numeric string that Enum.TryParse accepts may give a value
            // outside the named modes.
            return Enum.TryParse(raw.Trim(), true, out mode);
        }

        /// <summary>
        /// Imprimante virtuelle capable de visualiser le ticket mais pas de l'imprimer.
        /// </summary>
        public static bool IsVirtualPrinter(string printerName)
        {
            // A blank name is not virtual, so callers must handle the missing printer themselves.
            if (string.IsNullOrWhiteSpace(printerName)) return false;
            // The markers are uppercase and compared ordinally, so the name is uppercased first;
            // for example "Microsoft Print to PDF" matches.
            var upper = printerName.ToUpperInvariant();
            foreach (var marker in VirtualPrinterMarkers)
                if (upper.IndexOf(marker, StringComparison.Ordinal) >= 0)
                    return true;
            return false;
        }

        private static readonly string[] VirtualPrinterMarkers =
        {
            "PDF", "XPS", "ONENOTE", "FAX", "MICROSOFT PRINT", "DOCUMENT WRITER"
        };
    }
}
