namespace Pridelio.ActivationTool.Core
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml;

    using Pridelio.ActivationTool.Exceptions;
    using Pridelio.Shared;

    /// <summary>
    /// Keeps one licence file per installation in the licences folder. A licence is XML signed by
    /// the vendor that names the installation, this machine's CMID, its products (SWIDs) and, once
    /// bound, the application it is bound to.
    /// </summary>
    internal class LicenseHelper
    {
        /// <summary>
        /// Element of a licence that names a product
        /// </summary>
        internal const string SwidElement = "SWID";

        /// <summary>
        /// Storage
        /// </summary>
        private readonly LicenseStorage storage = new LicenseStorage();

        /// <summary>
        /// Licences folder
        /// </summary>
        private readonly string directoryPath;

        /// <summary>
        /// Installation
        /// </summary>
        private readonly InstallationHelper installationHelper;

        /// <summary>
        /// Client machine id
        /// </summary>
        private readonly ClientMachineIdHelper clientMachineIdHelper;

        /// <summary>
        /// Vendor's key
        /// </summary>
        private readonly XmlRsaManager xmlRsaManager;

        /// <summary>
        /// Creates instance of helper
        /// </summary>
        /// <param name="configurationHelper">Configuration</param>
        /// <param name="installationHelper">Installation</param>
        /// <param name="clientMachineIdHelper">Client machine id</param>
        /// <param name="xmlRsaManager">Vendor's key</param>
        internal LicenseHelper(ConfigurationHelper configurationHelper, InstallationHelper installationHelper, ClientMachineIdHelper clientMachineIdHelper, XmlRsaManager xmlRsaManager)
        {
            this.directoryPath = Path.Combine(configurationHelper.StorageDirectory, "Licenses");
            this.installationHelper = installationHelper;
            this.clientMachineIdHelper = clientMachineIdHelper;
            this.xmlRsaManager = xmlRsaManager;
        }

        /// <summary>
        /// Makes the licences folder and checks that it can be written
        /// </summary>
        internal virtual void CreateDirectoryAndCheckAccessRights()
        {
            this.storage.CreateDirectoryAndCheckAccessRights(this.directoryPath);
        }

        /// <summary>
        /// Parses the licence; 5/502 unless it is XML whose signature checks against the vendor's key
        /// and that names this machine
        /// </summary>
        /// <param name="licenseContent">Licence</param>
        /// <returns>Xml licence</returns>
        internal virtual XmlDocument ParseToValidXmlLicense(string licenseContent)
        {
            XmlDocument xmlLicense = new XmlDocument { PreserveWhitespace = true };
            try
            {
                xmlLicense.LoadXml(licenseContent);
            }
            catch (Exception ex)
            {
                throw new ErrorCodeException(5, 502, LocalizationStrings.Get(LocalizationStrings.InvalidLicenseMessageKey), ex);
            }

            if (!this.xmlRsaManager.IsSignatureValid(xmlLicense) || GetValue(xmlLicense, "ClientMachineId") != this.clientMachineIdHelper.GetCMID())
            {
                throw new ErrorCodeException(5, 502, LocalizationStrings.Get(LocalizationStrings.InvalidLicenseMessageKey));
            }

            return xmlLicense;
        }

        /// <summary>
        /// Gets the installation id that the licence names
        /// </summary>
        /// <param name="xmlLicense">Xml licence</param>
        /// <returns>Installation id</returns>
        internal virtual int GetInstallationId(XmlDocument xmlLicense)
        {
            return int.Parse(GetValue(xmlLicense, "InstallationId"), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes the licence file of the installation
        /// </summary>
        /// <param name="xmlLicense">Xml licence</param>
        /// <param name="installationId">Installation id</param>
        /// <returns>Licence path</returns>
        internal virtual string SaveOrUpdateLicense(XmlDocument xmlLicense, int installationId)
        {
            string path = Path.Combine(this.directoryPath, installationId.ToString(CultureInfo.InvariantCulture) + ".xml");
            Access(() => xmlLicense.Save(path));
            return path;
        }

        /// <summary>
        /// Writes the licence bytes back to their path
        /// </summary>
        /// <param name="path">Licence path</param>
        /// <param name="licenseBytes">Licence bytes</param>
        internal virtual void SaveOrUpdateLicense(string path, byte[] licenseBytes)
        {
            Access(() => File.WriteAllBytes(path, licenseBytes));
        }

        /// <summary>
        /// Reads the licence file
        /// </summary>
        /// <param name="path">Licence path</param>
        /// <returns>Licence bytes</returns>
        internal virtual byte[] FileToBytes(string path)
        {
            byte[] licenseBytes = null;
            Access(() => licenseBytes = File.ReadAllBytes(path));
            return licenseBytes;
        }

        /// <summary>
        /// Deletes the licence file
        /// </summary>
        /// <param name="path">Licence path</param>
        internal virtual void DeleteXmlLicense(string path)
        {
            Access(() => File.Delete(path));
        }

        /// <summary>
        /// Gets the paths of the valid licences and removes the records of the others
        /// </summary>
        /// <returns>Licence paths</returns>
        internal virtual List<string> GetValidXmlLicensePathesAndRemoveInvalidInstallations()
        {
            List<Installation> installations = this.installationHelper.GetAll();
            List<Installation> valid = installations.Where(installation => this.ReadValidLicense(installation) != null).ToList();

            if (valid.Count != installations.Count)
            {
                this.installationHelper.SaveAll(valid);
            }

            return valid.Select(installation => installation.Path).ToList();
        }

        /// <summary>
        /// Gets the installations whose licence is valid and bound to no application
        /// </summary>
        /// <param name="installations">Installations</param>
        /// <returns>Installations</returns>
        internal virtual IEnumerable<Installation> GetAllValidAndUnboundInstallations(List<Installation> installations)
        {
            return installations.Where(installation =>
            {
                XmlDocument xmlLicense = this.ReadValidLicense(installation);
                return xmlLicense != null && string.IsNullOrEmpty(GetValue(xmlLicense, "AppId"));
            }).ToList();
        }

        /// <summary>
        /// Gets the text of the licence's element, or null
        /// </summary>
        /// <param name="xmlLicense">Xml licence</param>
        /// <param name="name">Element name</param>
        /// <returns>Text</returns>
        private static string GetValue(XmlDocument xmlLicense, string name)
        {
            XmlNode node = xmlLicense.GetElementsByTagName(name).Item(0);
            return node == null ? null : node.InnerText;
        }

        /// <summary>
        /// Runs a file operation; 5/508 when it fails
        /// </summary>
        /// <param name="operation">Operation</param>
        private static void Access(Action operation)
        {
            try
            {
                operation();
            }
            catch (Exception ex)
            {
                throw new ErrorCodeException(5, 508, ex.Message, ex);
            }
        }

        /// <summary>
        /// Reads the installation's licence file, or null when it is missing or invalid
        /// </summary>
        /// <param name="installation">Installation</param>
        /// <returns>Xml licence</returns>
        private XmlDocument ReadValidLicense(Installation installation)
        {
            try
            {
                return this.ParseToValidXmlLicense(File.ReadAllText(installation.Path));
            }
            catch (Exception ex)
            {
                LoggerHelper.LogInfo(installation.Path + ": " + ex.Message);
                return null;
            }
        }
    }
}
