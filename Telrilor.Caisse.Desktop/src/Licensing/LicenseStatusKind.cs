/*
 * Enumerates six licence states, covering trial, activation, expiry and tampering.
 */
namespace Telrilor.Caisse.Desktop.Licensing
{
    public enum LicenseStatusKind
    {
        Trial,
        TrialExpired,
        Active,
        Expired,
        NotActivated,
        Tampered
    }
}
