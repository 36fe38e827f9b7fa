namespace Pridelio.ActivationTool.Core.Offline.Base
{
    using Pridelio.Shared;

    /// <summary>
    /// Step of an offline flow that hands on to the next step, or completes the flow when it is the last
    /// </summary>
    internal abstract class BaseOfflineProcess : IOfflineProcess
    {
        /// <summary>
        /// Next step
        /// </summary>
        private readonly IOfflineProcess nextProcess;

        /// <summary>
        /// Creates the last step
        /// </summary>
        protected BaseOfflineProcess()
        {
        }

        /// <summary>
        /// Creates a step followed by another
        /// </summary>
        /// <param name="nextProcess">Next step, or null</param>
        protected BaseOfflineProcess(IOfflineProcess nextProcess)
        {
            this.nextProcess = nextProcess;
        }

        /// <summary>
        /// Runs the step
        /// </summary>
        /// <param name="input">Flow data</param>
        public abstract void Execute(OfflineFlowData input);

        /// <summary>
        /// Ends the step: unless cancelled, the next step runs, or the flow completes
        /// </summary>
        /// <param name="input">Flow data</param>
        /// <param name="cancelled">Whether the flow stops here</param>
        protected void FinishFlow(OfflineFlowData input, bool cancelled)
        {
            if (cancelled)
            {
                return;
            }

            if (this.nextProcess != null)
            {
                this.nextProcess.Execute(input);
            }
            else
            {
                this.Complete(input);
            }
        }

        /// <summary>
        /// Ends the flow by handing the result to the application
        /// </summary>
        /// <param name="input">Flow data</param>
        /// <param name="validationResult">Validation result</param>
        protected void FinishFlow(OfflineFlowData input, ValidationResult validationResult)
        {
            input.CommunicationPoint.HandleValidationResult(validationResult);
        }

        /// <summary>
        /// Completes the flow; by default with the generic validation
        /// </summary>
        /// <param name="input">Flow data</param>
        protected virtual void Complete(OfflineFlowData input)
        {
            this.FinishFlow(input, input.ProcessHelper.HandleGenericValidation());
        }
    }
}
