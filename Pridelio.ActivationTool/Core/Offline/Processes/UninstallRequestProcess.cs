namespace Pridelio.ActivationTool.Core.Offline.Processes
{
    using Pridelio.ActivationTool.Core.Offline.Base;
    using Pridelio.ActivationTool.Core.Offline.Base.Enums;

    /// <summary>
    /// Class represents process to create request file for uninstallation
    /// </summary>
    internal class UninstallRequestProcess : RequestProcess
    {
        /// <summary>
        /// Creates instance of process
        /// </summary>
        public UninstallRequestProcess()
        {
        }

        /// <summary>
        /// Generates uninstallation request file
        /// </summary>
        /// <param name="offlineFlowData">Offline flow data</param>
        /// <returns>Request file's data</returns>
        protected override RequestFileData GenerateRequest(OfflineFlowData offlineFlowData)
        {
            // The base call fills the shared fields first. This request then lists every
            // installation on the machine, not only those of the given SWIDs.
            RequestFileData requestFileData = base.GenerateRequest(offlineFlowData);

            // add parameters for generating request
            requestFileData.InstallationIds = offlineFlowData.AllInstallations.ToArray();
            requestFileData.SWIDs = offlineFlowData.SWIDs;

            return requestFileData;
        }

        /// <summary>
        /// Completes phase of the offline flow - handles uninstallation
        /// </summary>
        /// <param name="offlineFlowData">Offline flow data</param>
        protected override void Complete(OfflineFlowData offlineFlowData)
        {
            // Local removal is filtered by SWIDs, while the request above carried all
            // installations. The two sets differ when other products are installed.
            this.FinishFlow(offlineFlowData, offlineFlowData.ProcessHelper.HandleOfflineUninstallation(offlineFlowData.SWIDs));
        }
    }
}
