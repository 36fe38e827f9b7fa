/*
 * Builds a request from the flow data, then keeps showing a save dialog until the request is
 * written as an encrypted XML file, after which the flow finishes; cancelling ends the process.
 * Subclasses can change the request contents by overriding GenerateRequest.
 */
using Pridelio.ActivationTool.Properties;
using Pridelio.Shared;
using Pridelio.ActivationTool.Views;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Pridelio.ActivationTool.Core.Offline.Base
{
    internal class RequestProcess : BaseOfflineProcess
    {
        public RequestProcess()
        {
        }

        public RequestProcess(IOfflineProcess nextProcess) : base(nextProcess)
        {
        }

        public override void Execute(OfflineFlowData input)
        {
            RequestFileData requestFileData = GenerateRequest(input);

            bool exit;

            do
            {
                // Reset on each pass; only a failed save clears it, so the dialog repeats until a
                // file is written or the user cancels.
                exit = true;

                SaveRequestDialog.Show(
                    input.UiOwner,
                    Resources.SaveRequestMessageText,
                    fileName =>
                        {
                            if (SaveRequest(input.XmlRsaManager, fileName, requestFileData))
                            {
                                FinishFlow(input, false);
                            }
                            else
                            {
                                exit = false;
                            }
                        },
                    p =>
                        {
                            // The exit code is the numeric value of Keys.Escape.
                            Environment.Exit((int)Keys.Escape);
                            Process.GetCurrentProcess().Kill();
                        });
            } while (!exit);
        }

        protected virtual RequestFileData GenerateRequest(OfflineFlowData input)
        {
            return new RequestFileData
            {
                ClientMachineId = input.ClientMachineId,
                ProcessType = input.ProcessType,
                Token = input.Token,
                SWIDs = input.SWIDs
            };
        }

        protected bool SaveRequest(XmlRsaManager rsa, string fullPath, RequestFileData request)
        {
            bool result = false;

            try
            {
                // The request is serialized before the file is opened, so a serialization failure
                // leaves no file behind.
                XmlDocument doc = SerializationHelper.SerializeToXML(request);

                // CreateNew refuses an existing file: the IOException is caught below, SaveRequest
                // returns false, and Execute shows the dialog again rather than overwriting.
                using (FileStream output = new FileStream(fullPath, FileMode.CreateNew, FileAccess.Write))
                {
                    rsa.Encrypt(doc, output);
                }

                result = true;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(Resources.ErrorSaveRequest, ex);
            }

            return result;
        }

        /// <summary>
        /// Produces a name such as Activation(&lt;yyyyMMdd local date&gt;)-&lt;machine
        /// name&gt;-Activation.rqs when the process type is Activation.
        /// </summary>
        protected String GetFullPath(String directoryPath, LicenseProcessType processType)
        {
            return Path.Combine(
                directoryPath,
                String.Format("Activation({0})-{1}-{2}.rqs", DateTime.Now.ToString("yyyyMMdd"), Environment.MachineName, processType));
        }
    }
}
