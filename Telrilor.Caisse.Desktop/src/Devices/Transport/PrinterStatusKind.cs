/*
 * Lists the printer states a transport's status query can report.
 */
namespace Telrilor.Caisse.Desktop.Devices.Transport
{
    public enum PrinterStatusKind
    {
        Unknown,
        Online,
        Offline,
        PaperOut,
        PaperNearEnd,
        CoverOpen,
        Error
    }
}
