/*
 * Prompts for text with a tip, repeating the prompt until UpdateInput accepts the entry, then
 * finishes the flow. Subclasses such as AskTokenProcess validate and store the text by overriding
 * UpdateInput.
 */
using Pridelio.ActivationTool.Core.Offline.Base;
using Pridelio.ActivationTool.Views;
using System;
using System.Windows.Forms;

namespace Pridelio.ActivationTool.Core.Offline.Base
{
    internal class UserInputProcess : BaseOfflineProcess
    {
        /// <summary>
        /// Hint shown in the input dialog on every prompt.
        /// </summary>
        private readonly string _tipText;

        public UserInputProcess(string tipText)
        {
            _tipText = tipText;
        }

        public UserInputProcess(string tipText, IOfflineProcess nextProcess) : base(nextProcess)
        {
            _tipText = tipText;
        }

        public override void Execute(OfflineFlowData input)
        {
            bool exit;

            do
            {
                exit = true;

                TextInputDialog.RequestText(
                    input.UiOwner,
                    _tipText,
                    false,
                    text =>
                    {
                        if (UpdateInput(input, text))
                        {
                            FinishFlow(input, false);
                        }
                        else
                        {
                            // A rejected entry keeps the loop running, so the same dialog is shown
                            // again.
                            exit = false;
                        }
                    },
                    null);
            } while (!exit);
        }

        protected virtual bool UpdateInput(OfflineFlowData input, String text)
        {
            // The default accepts any text, including empty text, without touching the flow data.
            return true;
        }
    }
}
