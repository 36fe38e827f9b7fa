/*
 * Carries the state shared by the chained offline processes: each Execute receives the same
 * instance and reads the UI owner and helpers from it. Some steps write back to it; for example,
 * AskTokenProcess stores a validated Token that RequestProcess later copies into the request file.
 */
using Pridelio.Shared;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pridelio.ActivationTool.Core.Offline.Base
{
    internal class OfflineFlowData
    {
        public OfflineFlowData()
        {
        }

        public Form UiOwner { get; set; }

        public string ClientMachineId { get; set; }

        public object InputData { get; set; }

        public IApplicationSharedAction CommunicationPoint { get; set; }

        public ValidationHelper Validation { get; set; }

        public XmlRsaManager XmlRsaManager { get; set; }

        public LicenseHelper LicenseHelper { get; set; }

        public InstallationHelper InstallationHelper { get; set; }

        public ProcessesHelper ProcessHelper { get; set; }

        public string Token { get; set; }

        public int[] InstallationIds { get; set; }

        public string[] SWIDs { get; set; }

        public LicenseProcessType ProcessType { get; set; }

        public List<int> AllInstallations { get; set; }
    }
}
