namespace Pridelio.ActivationTool.Core.Offline.Base
{
    /// <summary>
    /// One step of an offline flow
    /// </summary>
    internal interface IOfflineProcess
    {
        /// <summary>
        /// Runs the step
        /// </summary>
        /// <param name="input">Flow data</param>
        void Execute(OfflineFlowData input);
    }
}
