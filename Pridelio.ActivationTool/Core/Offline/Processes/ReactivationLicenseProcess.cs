namespace Pridelio.ActivationTool.Core.Offline.Processes
{
    using Pridelio.ActivationTool.Core.Offline.Base;
    using Pridelio.Shared;

    /// <summary>
    /// Class implements process of installing reactivation license
    /// </summary>
    internal class ReactivationLicenseProcess : ActivationLicenseProcess
    {
        /// <summary>
        /// Creates instance of reactivation license process
        /// </summary>
        /// <param name="offlineProcess">Reference to offline process</param>
        public ReactivationLicenseProcess(IOfflineProcess offlineProcess)
            : base(offlineProcess)
        {
        }

        /// <summary>
        /// Handles license
        /// </summary>
        /// <param name="offlineFlowData">Offline flow data</param>
        /// <param name="license">License</param>
        /// <returns>Validation result</returns>
        protected override ValidationResult ProcessLicence(OfflineFlowData offlineFlowData, string license)
        {
            // The reactivation process reuses the whole activation licence flow and changes only
            // the process type. The result is then reported as a reactivation, not an activation.
            return this.ProcessLicence(offlineFlowData, license, LicenseProcessType.Reactivation);
        }
    }
}
