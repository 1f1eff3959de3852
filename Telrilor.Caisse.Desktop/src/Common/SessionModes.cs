/*
 * Declares the enumerations for the visual theme, the station's operating mode and the service
 * mode.
 */
namespace Telrilor.Caisse.Desktop.Common
{
    public enum AppTheme
    {
        Light,
        Dark
    }

    public enum OperatingMode
    {
        Monoposte,
        Connected
    }

    public enum ServiceMode
    {
        Comptoir,
        Table
    }
}
