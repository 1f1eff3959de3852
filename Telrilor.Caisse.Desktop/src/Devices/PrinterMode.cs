/*
 * Lists the printer output modes a setting can select.
 */
namespace Telrilor.Caisse.Desktop.Devices
{
    public enum PrinterMode
    {
        EscPos,
        Preview,
        None,
        Document,
        Auto
    }
}
