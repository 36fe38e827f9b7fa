namespace Pridelio.ActivationTool.Core
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Windows.Forms;

    using Pridelio.ActivationTool.Core.Offline.Base;
    using Pridelio.ActivationTool.Core.Offline.Processes;
    using Pridelio.ActivationTool.Properties;
    using Pridelio.ActivationTool.Views;
    using Pridelio.Shared;

    /// <summary>
    /// Runs the licence processes for an application window: online through the licence server,
    /// offline through request files, and hands every result to the application
    /// </summary>
    public class ActivationAction
    {
        /// <summary>
        /// Owner of the dialogs
        /// </summary>
        private readonly Form uiOwner;

        /// <summary>
        /// Receiver of the results
        /// </summary>
        private readonly IApplicationSharedAction communicationPoint;

        /// <summary>
        /// Service
        /// </summary>
        private readonly ServiceHelper serviceHelper;

        /// <summary>
        /// Client machine id
        /// </summary>
        private readonly ClientMachineIdHelper clientMachineIdHelper = new ClientMachineIdHelper();

        /// <summary>
        /// Installation
        /// </summary>
        private readonly InstallationHelper installationHelper;

        /// <summary>
        /// Vendor's key
        /// </summary>
        private readonly XmlRsaManager xmlRsaManager;

        /// <summary>
        /// License
        /// </summary>
        private readonly LicenseHelper licenseHelper;

        /// <summary>
        /// Processes
        /// </summary>
        private readonly ProcessesHelper processesHelper;

        /// <summary>
        /// Creates the action with the helpers, set up from the program's settings
        /// </summary>
        /// <param name="uiOwner">Owner of the dialogs</param>
        /// <param name="communicationPoint">Receiver of the results</param>
        public ActivationAction(Form uiOwner, IApplicationSharedAction communicationPoint)
        {
            ConfigurationHelper configurationHelper = new ConfigurationHelper(ConfigurationManager.AppSettings);
            this.uiOwner = uiOwner;
            this.communicationPoint = communicationPoint;
            this.serviceHelper = new ServiceHelper(configurationHelper);
            this.installationHelper = new InstallationHelper(configurationHelper);
            this.xmlRsaManager = new XmlRsaManager(configurationHelper.VendorPublicKey);
            this.licenseHelper = new LicenseHelper(configurationHelper, this.installationHelper, this.clientMachineIdHelper, this.xmlRsaManager);
            this.processesHelper = new ProcessesHelper(this.serviceHelper, this.clientMachineIdHelper, this.installationHelper, this.licenseHelper, configurationHelper);
        }

        /// <summary>
        /// Activates with a token
        /// </summary>
        /// <param name="swIds">SWIDs</param>
        /// <param name="offline">Whether to work offline</param>
        public void StartActivationProcess(string[] swIds, bool offline)
        {
            if (this.IsOffline(offline))
            {
                this.RunOffline(swIds, LicenseProcessType.Activation, null, new AskTokenProcess(Resources.AskTokenMessageText, new ActivationRequestProcess()), new ActivationLicenseProcess(null));
            }
            else
            {
                this.AskText(Resources.AskTokenMessageText, this.processesHelper.HandleActivation);
            }
        }

        /// <summary>
        /// Reactivates with a token
        /// </summary>
        /// <param name="swIds">SWIDs</param>
        /// <param name="offline">Whether to work offline</param>
        public void StartReactivationProcess(string[] swIds, bool offline)
        {
            if (this.IsOffline(offline))
            {
                this.RunOffline(swIds, LicenseProcessType.Reactivation, null, new AskTokenProcess(Resources.AskTokenMessageText, new ReactivationRequestProcess()), new ReactivationLicenseProcess(null));
            }
            else
            {
                this.AskText(Resources.AskTokenMessageText, this.processesHelper.HandleReactivation);
            }
        }

        /// <summary>
        /// Cancels a licence: online by its key, offline by its installation id
        /// </summary>
        /// <param name="swIds">SWIDs</param>
        /// <param name="offline">Whether to work offline</param>
        public void StartCancellationProcess(string[] swIds, bool offline)
        {
            if (this.IsOffline(offline))
            {
                this.RunOffline(swIds, LicenseProcessType.Cancellation, null, new AskInstallationIdProcess(Resources.AskInstallationIdMessageText, new CancellationRequestProcess()));
            }
            else
            {
                this.AskText(Resources.AskLicenseKeyMessageText, this.processesHelper.HandleCancellation);
            }
        }

        /// <summary>
        /// Uninstalls the products' licences
        /// </summary>
        /// <param name="swIds">SWIDs, or null for all installations</param>
        /// <param name="offline">Whether to work offline</param>
        public void StartUninstallationProcess(string[] swIds, bool offline)
        {
            if (this.IsOffline(offline))
            {
                this.RunOffline(swIds, LicenseProcessType.Uninstall, this.installationHelper.GetAllIds(this.installationHelper.GetAll()), new UninstallRequestProcess());
            }
            else
            {
                this.communicationPoint.HandleValidationResult(this.processesHelper.HandleUnistallation(swIds));
            }
        }

        /// <summary>
        /// Uninstalls all installations
        /// </summary>
        public void StartUninstallationProcess()
        {
            this.StartUninstallationProcess(null, false);
        }

        /// <summary>
        /// Activates with the code, asking nothing
        /// </summary>
        /// <param name="swIds">SWIDs</param>
        /// <param name="activationCode">Activation code</param>
        public void StartSilentActivationProcess(string[] swIds, string activationCode)
        {
            this.communicationPoint.HandleValidationResult(this.processesHelper.HandleSilentActivation(activationCode));
        }

        /// <summary>
        /// Offline when the setting says so or the licence server cannot be reached
        /// </summary>
        /// <param name="offline">Offline setting</param>
        /// <returns>True, if offline</returns>
        private bool IsOffline(bool offline)
        {
            return offline || !this.serviceHelper.CheckConnection();
        }

        /// <summary>
        /// Asks a text and hands the result of the process run with it
        /// </summary>
        /// <param name="tipText">What to enter</param>
        /// <param name="process">Process</param>
        private void AskText(string tipText, Func<string, ValidationResult> process)
        {
            TextInputDialog.RequestText(this.uiOwner, tipText, false, text => this.communicationPoint.HandleValidationResult(process(text)), null);
        }

        /// <summary>
        /// Runs the offline flows, one after the other, over flow data filled from the helpers
        /// </summary>
        /// <param name="swIds">SWIDs</param>
        /// <param name="processType">Process type</param>
        /// <param name="allInstallations">Ids of all installations, for the flows that need them</param>
        /// <param name="flows">Flows</param>
        private void RunOffline(string[] swIds, LicenseProcessType processType, List<int> allInstallations, params IOfflineProcess[] flows)
        {
            OfflineFlowData offlineFlowData = new OfflineFlowData
            {
                UiOwner = this.uiOwner,
                ClientMachineId = this.clientMachineIdHelper.GetCMID(),
                CommunicationPoint = this.communicationPoint,
                Validation = new ValidationHelper(),
                XmlRsaManager = this.xmlRsaManager,
                LicenseHelper = this.licenseHelper,
                InstallationHelper = this.installationHelper,
                ProcessHelper = this.processesHelper,
                SWIDs = swIds,
                ProcessType = processType,
                AllInstallations = allInstallations
            };

            foreach (IOfflineProcess flow in flows)
            {
                flow.Execute(offlineFlowData);
            }
        }
    }
}
