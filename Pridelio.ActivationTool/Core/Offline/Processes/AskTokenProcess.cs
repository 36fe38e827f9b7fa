/*
 * Token prompt that stores the entered text in the flow data only when validation accepts it.
 */
using Pridelio.ActivationTool.Core.Offline.Base;

namespace Pridelio.ActivationTool.Core.Offline.Processes
{
    internal class AskTokenProcess : UserInputProcess
    {
        public AskTokenProcess(string tipText) : base(tipText)
        {
        }

        public AskTokenProcess(string tipText, IOfflineProcess nextProcess) : base(tipText, nextProcess)
        { 
        }

        protected override bool UpdateInput(
            OfflineFlowData input,
            string text)
        {
            bool result = input.Validation.IsTokenValid(text);

            if (result)
            {
                input.Token = text;
            }

            // Returning false makes UserInputProcess show the prompt again, leaving any earlier
            // Token untouched.
            return result;
        }
    }
}
