namespace Pridelio.ActivationTool.Core.Offline.Processes
{
    using Pridelio.ActivationTool.Core.Offline.Base;
    using Pridelio.ActivationTool.Core.Offline.Base.Enums;

    /// <summary>
    /// Class implements process of generating cancellation request file
    /// </summary>
    internal class CancellationRequestProcess : RequestProcess
    {
        /// <summary>
        /// Creates instance of cancellation request process
        /// </summary>
        public CancellationRequestProcess()
        {
        }

        /// <summary>
        /// Generates cancellation request file
        /// </summary>
        /// <param name="offlineFlowData">Offline flow data</param>
        /// <returns>Request file's data</returns>
        protected override RequestFileData GenerateRequest(OfflineFlowData offlineFlowData)
        {
            // The base call fills the shared fields first. Only the installation ids and SWIDs
            // that the cancellation request carries are added afterwards.
            RequestFileData requestFileData = base.GenerateRequest(offlineFlowData);

            // add parameters for generating request
            requestFileData.InstallationIds = offlineFlowData.InstallationIds;
            requestFileData.SWIDs = offlineFlowData.SWIDs;

            return requestFileData;
        }

        /// <summary>
        /// Completes phase of the offline flow - handles cancellation
        /// </summary>
        /// <param name="offlineFlowData">Offline flow data</param>
        protected override void Complete(OfflineFlowData offlineFlowData)
        {
            // Only the first installation id is cancelled locally. An empty InstallationIds array
            // throws here, before any local file is touched.
            this.FinishFlow(offlineFlowData, offlineFlowData.ProcessHelper.HandleOfflineCancellation(offlineFlowData.InstallationIds[0]));
        }
    }
}
