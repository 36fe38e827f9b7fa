/*
 * Checks text the user typed as an installation number against the installations known to the
 * flow's installation helper. An accepted number is written into the flow data's InstallationIds
 * for later steps. A rejected one gets a modal message box over the owner form.
 */
using Pridelio.ActivationTool.Core.Offline.Base;
using Pridelio.ActivationTool.Views;
using System;
using System.Globalization;
using System.Windows.Forms;

namespace Pridelio.ActivationTool.Core.Offline.Processes
{
    internal class AskInstallationIdProcess : UserInputProcess
    {
        public AskInstallationIdProcess(string tipText) : base(tipText)
        {
        }

        public AskInstallationIdProcess(string tipText, IOfflineProcess nextProcess) : base(tipText, nextProcess)
        {
        }

        /// <summary>
        /// Accepts only an integer matching a known installation; parse failure, unknown id and
        /// lookup errors all show the same message and return false.
        /// </summary>
        protected override bool UpdateInput(
            OfflineFlowData input,
            string text)
        {
            int id;
            // NumberStyles.Integer allows surrounding whitespace and a leading sign, so " 42 "
            // parses to 42 while "4.2" or "" fails. The null provider means the current culture is
            // used.
            if (Int32.TryParse(text, NumberStyles.Integer, null, out id))
            {
                try
                {
                    var all = input.InstallationHelper.GetAll();
                    // The lookup searches only the list just fetched by GetAll, so the id must
                    // match an installation present at this moment.
                    var installation = input.InstallationHelper.GetOneById(all, id);

                    if (installation != null)
                    {
                        // Only one installation number is stored, replacing any earlier value.
                        input.InstallationIds = new int[1];
                        input.InstallationIds[0] = id;

                        return true;
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.LogError("Cannot validate Installation ID", ex);
                }
            }

            ShowMessage(input.UiOwner, Properties.Resources.InstallationIdValidationMessageText);

            return false;
        }

        protected void ShowMessage(Form owner, string message)
        {
            // The dialog is modal to the owner and centred over it; the using block disposes it
            // once it closes.
            using (var dlg = new CustomMessageBox(message)
            {
                StartPosition = FormStartPosition.CenterParent
            })
            {
                dlg.ShowDialog(owner);
            }
        }
    }
}
