namespace Pridelio.ActivationTool.Core.Offline.Processes
{
    using Pridelio.ActivationTool.Core.Offline.Base;
    using Pridelio.ActivationTool.Core.Offline.Base.Enums;

    /// <summary>
    /// Class implements process of generating reactivation request file
    /// </summary>
    internal class ReactivationRequestProcess : RequestProcess
    {
        /// <summary>
        /// Creates instance of reactivation request process
        /// </summary>
        public ReactivationRequestProcess()
        {
        }

        /// <summary>
        /// Completes phase of the offline flow - handles reactivation
        /// </summary>
        /// <param name="offlineFlowData">Offline flow data</param>
        protected override void Complete(OfflineFlowData offlineFlowData)
        {
            // No installation id is passed. The helper only lists the licences that are still
            // valid and reports error 5/509 for this step.
            this.FinishFlow(offlineFlowData, offlineFlowData.ProcessHelper.HandleOfflineReactivation());
        }
    }
}
