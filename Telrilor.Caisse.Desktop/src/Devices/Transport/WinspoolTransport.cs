/*
 * Sends print data as a raw job through the Windows spooler and reads nothing back from the
 * printer.
 */
namespace Telrilor.Caisse.Desktop.Devices.Transport
{
    /// <summary>RAW job through the Windows spooler. A null name means the default printer.</summary>
    public sealed class WinspoolTransport : IPrinterTransport
    {
        private readonly string _printerName;

        public WinspoolTransport(string printerName) { _printerName = printerName; }

        /// <summary>
        /// Nothing comes back through the spooler, so QueryStatus always reports Unknown.
        /// </summary>
        public bool Bidirectional { get { return false; } }

        /// <summary>
        /// The description shows either the printer name or the default-printer label.
        /// </summary>
        public string Describe() { return "WINSPOOL: " + (_printerName ?? "(par défaut)"); }

        public bool Send(byte[] data, out string error)
        {
            return RawPrinterHelper.SendBytesToPrinter(_printerName, data, out error);
        }

        public PrinterStatus QueryStatus() { return PrinterStatus.Unknown; }

        public void Dispose() { }
    }
}
