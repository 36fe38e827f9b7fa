/*
 * Defines the XML shape of an offline request file, which RequestProcess serializes and then
 * encrypts.
 */
using Pridelio.Shared;
using System;
using System.Xml.Serialization;

namespace Pridelio.ActivationTool.Core.Offline.Base
{
    [Serializable]
    public sealed class RequestFileData
    {
        public RequestFileData()
        {
        }

        [XmlElement(ElementName = "Process")] public LicenseProcessType ProcessType { get; set; }

        [XmlElement(ElementName = "Token")] public String Token { get; set; }

        /// <summary>
        /// With XmlElement on an array, XmlSerializer writes one InstallationIds element per id
        /// with no wrapper, unlike SWIDs, which gets an SWIDs wrapper holding SWID items.
        /// </summary>
        [XmlElement(ElementName = "InstallationIds")] public int[] InstallationIds { get; set; }

        [XmlElement(ElementName = "ClientMachineId")] public string ClientMachineId { get; set; }

        [XmlArray(ElementName = "SWIDs")]
        [XmlArrayItem(ElementName = "SWID")]
        public string[] SWIDs { get; set; }
    }
}
