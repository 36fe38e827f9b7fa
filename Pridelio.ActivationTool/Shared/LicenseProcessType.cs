namespace Pridelio.Shared
{
    /// <summary>
    /// Kind of licence process that a validation result reports
    /// </summary>
    public enum LicenseProcessType
    {
        Activation,
        Reactivation,
        SilentActivation,
        Updation,
        Binding,
        Cancellation,
        Uninstall,
        Validation
    }
}
