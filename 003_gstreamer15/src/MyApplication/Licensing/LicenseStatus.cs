/*
 * Declares the possible outcomes of a license check as an enumeration.
 */
namespace MyApplication.Licensing
{
    public enum LicenseStatus
    {
        Licensed,
        Trial,
        TrialExpired,
        ClockRollback,
        Tampered,
        Error
    }
}
