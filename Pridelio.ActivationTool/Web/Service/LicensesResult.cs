namespace Pridelio.ActivationTool.Web.Service
{
    using System.Xml.Serialization;

    /// <summary>
    /// Answer of the licence server
    /// </summary>
    [XmlType(Namespace = DataExchangeService.Namespace)]
    public class LicensesResult
    {
        /// <summary>
        /// Gets or sets whether the call succeeded
        /// </summary>
        public bool ResultValue { get; set; }

        /// <summary>
        /// Gets or sets the error code
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// Gets or sets the error subcode
        /// </summary>
        public int ErrorSubCode { get; set; }

        /// <summary>
        /// Gets or sets the error message
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets the licences
        /// </summary>
        public LicenseData[] Licenses { get; set; }
    }

    /// <summary>
    /// A licence and its installation
    /// </summary>
    [XmlType(Namespace = DataExchangeService.Namespace)]
    public class LicenseData
    {
        /// <summary>
        /// Gets or sets the licence
        /// </summary>
        public string License { get; set; }

        /// <summary>
        /// Gets or sets the installation id
        /// </summary>
        public int InstallationID { get; set; }
    }
}
