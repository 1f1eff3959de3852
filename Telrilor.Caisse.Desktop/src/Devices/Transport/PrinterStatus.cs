/*
 * Wraps a status kind in an immutable object, with one shared instance for an unknown status.
 */
namespace Telrilor.Caisse.Desktop.Devices.Transport
{
    /// <summary>What IPrinterTransport.QueryStatus reads back from the printer.</summary>
    public sealed class PrinterStatus
    {
        public static readonly PrinterStatus Unknown = new PrinterStatus(PrinterStatusKind.Unknown);

        public PrinterStatus(PrinterStatusKind kind) { Kind = kind; }

        public PrinterStatusKind Kind { get; private set; }
    }
}
