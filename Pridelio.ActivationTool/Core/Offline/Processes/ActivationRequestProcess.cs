/*
 * Request step for offline activation that, on completion, passes HandleOfflineActivation's result
 * as FinishFlow's second argument instead of the false that the base save path uses.
 */
using Pridelio.ActivationTool.Core.Offline.Base;

namespace Pridelio.ActivationTool.Core.Offline.Processes
{
    internal class ActivationRequestProcess : RequestProcess
    {
        public ActivationRequestProcess()
        {
        }

        protected override void Complete(OfflineFlowData input)
        {
            this.FinishFlow(
                input,
                input.ProcessHelper.HandleOfflineActivation());
        }
    }
}
