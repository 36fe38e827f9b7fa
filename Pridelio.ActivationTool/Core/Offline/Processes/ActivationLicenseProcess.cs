/*
 * Asks the user for a license file, imports it and finishes the flow, asking again until the
 * import succeeds; dismissing the prompt through the second callback exits the application. Import
 * parses the license, registers its installation and then collects the remaining valid licenses.
 */
using Pridelio.ActivationTool.Core.Offline.Base;
using Pridelio.ActivationTool.Properties;
using Pridelio.Shared;
using Pridelio.ActivationTool.Views;
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Pridelio.ActivationTool.Core.Offline.Processes
{
    internal class ActivationLicenseProcess : BaseOfflineProcess
    {
        public ActivationLicenseProcess(IOfflineProcess nextProcess) : base(nextProcess)
        {
        }

        public override void Execute(OfflineFlowData input)
        {
            bool retry;

            do
            {
                // Only a failed import sets retry; the cancel callback exits the application
                // instead.
                retry = false;

                MessageDialog.ShowMessage(
                           input.UiOwner,
                           Resources.AskLicenseMessageText,
                           false,
                           p =>
                           {
                               // A cancelled file dialog yields a null path, which makes
                               // File.ReadAllText throw inside ProcessLicence; the error is
                               // logged, null is returned and the message is shown again.
                               if (ProcessLicence(input, AskLicenseFile(input)) != null)
                               {
                                   FinishFlow(input, false);
                               }
                               else
                               {
                                   retry = true;
                               }
                           },
                           p => Application.Exit(),
                           null);
            } while (retry);
        }

        /// <summary>
        /// This two-argument overload fixes the process type to Activation; subclasses can reuse
        /// the three-argument form with another type.
        /// </summary>
        protected virtual ValidationResult ProcessLicence(OfflineFlowData input, string filePath)
        {
            return ProcessLicence(input, filePath, LicenseProcessType.Activation);
        }

        protected virtual ValidationResult ProcessLicence(OfflineFlowData input, string filePath, LicenseProcessType processType)
        {
            ValidationResult validationResult = null;
            try
            {
                ValidationResult result = new ValidationResult
                {
                    ProcessType = processType
                };

                XmlDocument licenseDoc = input.LicenseHelper.ParseToValidXmlLicense(File.ReadAllText(filePath));
                int installationId = input.LicenseHelper.GetInstallationId(licenseDoc);
                result.InstallationID = installationId;

                input.ProcessHelper.SaveOrUpdateLicenseAndRegisterInstallation(licenseDoc, installationId);

                result.Licenses = input.LicenseHelper.GetValidXmlLicensePathesAndRemoveInvalidInstallations();
                // The result is published only after every step succeeds; if a later step throws
                // after the license is saved, the caller still gets null and asks again.
                validationResult = result;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(Resources.ErrorSaveLicense, ex);
            }

            return validationResult;
        }

        protected String AskLicenseFile(OfflineFlowData input)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                // RestoreDirectory restores the working directory after the dialog closes.
                ofd.RestoreDirectory = true;

                if (ofd.ShowDialog(input.UiOwner) == DialogResult.OK)
                {
                    return ofd.FileName;
                }
            }

            return null;
        }
    }
}
