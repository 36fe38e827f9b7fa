namespace Pridelio.Shared
{
    using System.Collections.Generic;

    /// <summary>
    /// Outcome of a licence process, handed to the application
    /// </summary>
    public class ValidationResult
    {
        /// <summary>
        /// Gets or sets the process type
        /// </summary>
        public LicenseProcessType ProcessType { get; set; }

        /// <summary>
        /// Gets or sets the installation id
        /// </summary>
        public int InstallationID { get; set; }

        /// <summary>
        /// Gets or sets the paths of the valid licences
        /// </summary>
        public List<string> Licenses { get; set; }

        /// <summary>
        /// Gets or sets the result. Success paths never set it, so a new result counts as
        /// successful until an error says otherwise.
        /// </summary>
        public bool Result { get; set; } = true;

        /// <summary>
        /// Gets or sets the error code
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// Gets or sets the error subcode
        /// </summary>
        public int ErrorSubCode { get; set; }
    }
}
