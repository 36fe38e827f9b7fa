using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using LicenceServer;
using Pridelio.ActivationTool.Core;
using Pridelio.ActivationTool.Core.Offline.Base;
using Pridelio.ActivationTool.Core.Offline.Processes;
using Pridelio.ActivationTool.Exceptions;
using Pridelio.Shared;
using Xunit;

namespace Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// Runs once, before any test of this class, so the registration is in place before
        /// WriteRequest decrypts.
        /// </summary>
        static LibraryTests()
        {
            // Mono's CryptoConfig does not name the AES of XML encryption, which the test needs to decrypt.
            CryptoConfig.AddAlgorithm(typeof(AesManaged), EncryptedXml.XmlEncAES256Url);
        }

        [Fact]
        public void OnlineActivationsEndInTheServersRefusal()
        {
            // A plain Harness gets a fresh random folder with no installations.
            Harness harness = new Harness();

            AssertCodes(harness.Processes.HandleActivation("TOKEN-A"), LicenceServerStandIn.ErrorCode, LicenceServerStandIn.ErrorSubCode);
            AssertCodes(harness.Processes.HandleReactivation("TOKEN-R"), LicenceServerStandIn.ErrorCode, LicenceServerStandIn.ErrorSubCode);
            // The silent path is refused like the others, but its result is marked
            // SilentActivation.
            ValidationResult silent = harness.Processes.HandleSilentActivation("CODE-S");

            AssertCodes(silent, LicenceServerStandIn.ErrorCode, LicenceServerStandIn.ErrorSubCode);
            Assert.Equal(LicenseProcessType.SilentActivation, silent.ProcessType);
            string[] calls = Harness.ServerLog.ToString().Split('\n');
            Assert.Contains(calls, call => call.StartsWith("<Activate ") && call.Contains("<license>TOKEN-A</license>"));
            Assert.Contains(calls, call => call.StartsWith("<Reactivate ") && call.Contains("<license>TOKEN-R</license>"));
            // The silent code goes to the server in the same license element of an Activate call
            // that a token uses.
            Assert.Contains(calls, call => call.StartsWith("<Activate ") && call.Contains("<license>CODE-S</license>"));
        }

        [Fact]
        public void CancellationIsRefusedBeforeAnyLocalFileChanges()
        {
            Harness harness = new Harness();
            Installation installation = harness.Install(7, "SW-A");
            // These bytes are taken before the call so that the file can be compared byte for byte
            // afterwards.
            byte[] license = File.ReadAllBytes(installation.Path);

            AssertCodes(harness.Processes.HandleCancellation("KEY-7"), LicenceServerStandIn.ErrorCode, LicenceServerStandIn.ErrorSubCode);

            // Unchanged bytes and a single registration with ID 7 show that the refusal came
            // before any local change.
            Assert.Equal(license, File.ReadAllBytes(installation.Path));
            Assert.Equal(7, Assert.Single(harness.Installations.GetAll()).InstallationId);
        }

        [Fact]
        public void RefusedUninstallationRollsBackAndLogsTheServersMessageOnce()
        {
            Harness harness = new Harness();
            Installation first = harness.Install(1, "SW-A");
            // Two installations hold SW-A, one of them together with SW-B; installation 3 does not
            // hold SW-A.
            Installation second = harness.Install(2, "SW-A", "SW-B");
            Installation other = harness.Install(3, "SW-C");
            ValidationResult result = null;

            // The result is set inside the lambda so that the trace lines written during the call
            // can be returned as well.
            var trace = Harness.CaptureTrace(() => result = harness.Processes.HandleUnistallation(new[] { "SW-A" }));

            AssertCodes(result, LicenceServerStandIn.ErrorCode, LicenceServerStandIn.ErrorSubCode);
            Assert.All(new[] { first, second, other }, installation => Assert.True(File.Exists(installation.Path)));
            // All three registrations remain, IDs 1, 2 and 3, just as all three files do.
            Assert.Equal(new[] { 1, 2, 3 }, harness.Installations.GetAll().Select(installation => installation.InstallationId).OrderBy(id => id));
            // The server's message has to appear in exactly one trace line, and the next check
            // makes sure it appears only once in that line.
            string error = Assert.Single(trace, line => line.Contains(LicenceServerStandIn.ErrorMessage));
            Assert.Equal(error.IndexOf(LicenceServerStandIn.ErrorMessage), error.LastIndexOf(LicenceServerStandIn.ErrorMessage));
        }

        [Fact]
        public void GenericValidationUpdateAndBindingGiveTheirResults()
        {
            Harness harness = new Harness();
            harness.Install(4, "SW-A");

            // Validation succeeds but returns no licences, and the installation that Install(4)
            // registered is gone afterwards.
            ValidationResult validation = harness.Processes.HandleGenericValidation();
            Assert.True(validation.Result);
            Assert.Empty(validation.Licenses);
            Assert.Empty(harness.Installations.GetAll());

            AssertCodes(harness.Processes.HandleUpdateLicenses(new[] { "SW-A" }), LicenceServerStandIn.ErrorCode, LicenceServerStandIn.ErrorSubCode);

            // Binding succeeds, with no refusal codes and no licences.
            ValidationResult binding = harness.Processes.HandleBinding("APP", "CMID", new[] { "SW-A" });
            Assert.True(binding.Result);
            Assert.Equal(LicenseProcessType.Binding, binding.ProcessType);
            Assert.Empty(binding.Licenses);
        }

        [Fact]
        public void UnsignedLicenceOfThisMachineIsRefused()
        {
            Harness harness = new Harness();
            // This licence names this machine's ID and carries no signature.
            string license = "<License><InstallationId>5</InstallationId><ClientMachineId>" + new ClientMachineIdHelper().GetCMID() + "</ClientMachineId></License>";

            ErrorCodeException refusal = Assert.Throws<ErrorCodeException>(() => harness.Licenses.ParseToValidXmlLicense(license));

            // The refusal is expected with the codes 5/502.
            Assert.Equal(new[] { 5, 502 }, new[] { refusal.ErrorCode, refusal.ErrorSubCode });
        }

        [Fact]
        public void OfflineCancellationWritesItsEncryptedRequestAndRemovesTheLicence()
        {
            Harness harness = new Harness();
            Installation installation = harness.Install(5, "SW-A");
            OfflineFlowData input = FlowData(harness, LicenseProcessType.Cancellation);
            // Cancels installation 5 only.
            input.InstallationIds = new[] { 5 };

            XmlDocument request = WriteRequest(input, new CancellationRequestProcess());

            Assert.Equal("Cancellation", request.SelectSingleNode("/RequestFileData/Process").InnerText);
            Assert.Equal("5", request.SelectSingleNode("/RequestFileData/InstallationIds").InnerText);
            Assert.Equal("SW-A", request.SelectSingleNode("/RequestFileData/SWIDs/SWID").InnerText);
            // The machine ID is CMID-T from FlowData, not this machine's own ID.
            Assert.Equal("CMID-T", request.SelectSingleNode("/RequestFileData/ClientMachineId").InnerText);
            Assert.False(File.Exists(installation.Path));
            Assert.Empty(harness.Installations.GetAll());
            // The process reports its result to Harness.HandleValidationResult: one successful
            // result for installation 5.
            ValidationResult result = Assert.Single(harness.Results);
            Assert.True(result.Result);
            Assert.Equal(5, result.InstallationID);
        }

        [Fact]
        public void OfflineUninstallationRequestsEveryInstallationButRemovesOnlyTheProducts()
        {
            Harness harness = new Harness();
            Installation product = harness.Install(1, "SW-A");
            Installation other = harness.Install(2, "SW-B");
            OfflineFlowData input = FlowData(harness, LicenseProcessType.Uninstall);
            // The request is asked to cover both installations, 1 and 2.
            input.AllInstallations = harness.Installations.GetAllIds(harness.Installations.GetAll());

            XmlDocument request = WriteRequest(input, new UninstallRequestProcess());

            // Each ID is its own InstallationIds element. Only the SW-A licence file is removed,
            // because the input's SWIDs name SW-A alone.
            Assert.Equal(new[] { "1", "2" }, request.SelectNodes("/RequestFileData/InstallationIds").Cast<XmlNode>().Select(node => node.InnerText));
            Assert.False(File.Exists(product.Path));
            Assert.True(File.Exists(other.Path));
            Assert.Equal(LicenseProcessType.Uninstall, Assert.Single(harness.Results).ProcessType);
        }

        [Fact]
        public void StorageFolderThatCannotBeMadeGivesItsCode()
        {
            Harness harness = new Harness();
            string storage = harness.Settings["StorageDirectory"];

            // A file sitting at the folder's path stops the folder from being made, which is
            // expected to give 5/516.
            File.WriteAllText(storage, string.Empty);
            AssertCodes(harness.Processes.HandleGenericValidation(), 5, 516);

            File.Delete(storage);
            Directory.CreateDirectory(storage);
            // Here the folder exists but "Licenses" inside it is a file, which is expected to give
            // 5/507.
            File.WriteAllText(Path.Combine(storage, "Licenses"), string.Empty);
            AssertCodes(harness.Processes.HandleGenericValidation(), 5, 507);
        }

        [Fact]
        public void DefaultResultReplacesTheResultWhereTheCodeAppliesIt()
        {
            Harness harness = new Harness();
            // These settings change the harness's own copy of the settings after its helpers were
            // built.
            harness.Settings["EnableDefaultResult"] = "true";
            harness.Settings["DefaultResult"] = "false";
            harness.Settings["DefaultErrorCode"] = "6";
            harness.Settings["DefaultErrorSubCode"] = "601";

            // The default result replaces binding's success with 6/601, while activation still
            // returns the server's refusal.
            AssertCodes(harness.Processes.HandleBinding("APP", "CMID", new[] { "SW-A" }), 6, 601);
            AssertCodes(harness.Processes.HandleActivation("TOKEN"), LicenceServerStandIn.ErrorCode, LicenceServerStandIn.ErrorSubCode);
        }

        internal static void AssertCodes(ValidationResult result, int errorCode, int errorSubCode)
        {
            Assert.False(result.Result);
            // Both codes are compared as one array, so a failure shows the pair.
            Assert.Equal(new[] { errorCode, errorSubCode }, new[] { result.ErrorCode, result.ErrorSubCode });
        }

        private static OfflineFlowData FlowData(Harness harness, LicenseProcessType processType)
        {
            // CommunicationPoint is the harness, so results that the process reports land in
            // harness.Results.
            return new OfflineFlowData
            {
                CommunicationPoint = harness,
                ProcessHelper = harness.Processes,
                InstallationHelper = harness.Installations,
                LicenseHelper = harness.Licenses,
                ClientMachineId = "CMID-T",
                SWIDs = new[] { "SW-A" },
                ProcessType = processType
            };
        }

        /// <summary>
        /// Runs the request process, saving where the test says, and decrypts the request file with
        /// a key of the test's own that stands for the vendor's
        /// </summary>
        private static XmlDocument WriteRequest(OfflineFlowData input, IOfflineProcess process)
        {
            // The public half of this key stands in for the vendor's key when encrypting, and the
            // private half decrypts.
            using (RSA key = RSA.Create())
            {
                string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                input.XmlRsaManager = new XmlRsaManager(key.ToXmlString(false));

                // One dialog is answered with the random path and OK; WithDialogs fails if there
                // are more.
                Harness.WithDialogs(() => process.Execute(input), (path, "OK"));

                XmlDocument request = new XmlDocument();
                request.Load(path);
                // Before decryption there is no plain RequestFileData root, so the file was
                // written encrypted.
                Assert.Null(request.SelectSingleNode("/RequestFileData"));
                EncryptedXml encryptedXml = new EncryptedXml(request);
                // EncryptedXml looks up the key by the name in the document's KeyInfo, so the
                // mapping has to use XmlRsaManager.KeyName.
                encryptedXml.AddKeyNameMapping(XmlRsaManager.KeyName, key);
                encryptedXml.DecryptDocument();
                return request;
            }
        }
    }
}
