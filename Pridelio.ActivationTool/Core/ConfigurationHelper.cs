namespace Pridelio.ActivationTool.Core
{
    using System;
    using System.Collections.Specialized;
    using System.IO;

    /// <summary>
    /// Reads the program's settings
    /// </summary>
    internal class ConfigurationHelper
    {
        /// <summary>
        /// Settings
        /// </summary>
        private readonly NameValueCollection settings;

        /// <summary>
        /// Creates instance of helper
        /// </summary>
        /// <param name="settings">The program's settings</param>
        internal ConfigurationHelper(NameValueCollection settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Gets the URL of the licence server
        /// </summary>
        internal virtual string DataExchangeServiceUrl
        {
            get { return this.settings["DataExchangeServiceUrl"]; }
        }

        /// <summary>
        /// Gets whether the default result replaces the result
        /// </summary>
        internal virtual bool EnableDefaultResult
        {
            get { return bool.Parse(this.settings["EnableDefaultResult"] ?? bool.FalseString); }
        }

        /// <summary>
        /// Gets the default result
        /// </summary>
        internal virtual bool DefaultResult
        {
            get { return bool.Parse(this.settings["DefaultResult"] ?? bool.FalseString); }
        }

        /// <summary>
        /// Gets the default error code
        /// </summary>
        internal virtual int DefaultErrorCode
        {
            get { return int.Parse(this.settings["DefaultErrorCode"] ?? "0"); }
        }

        /// <summary>
        /// Gets the default error subcode
        /// </summary>
        internal virtual int DefaultErrorSubCode
        {
            get { return int.Parse(this.settings["DefaultErrorSubCode"] ?? "0"); }
        }

        /// <summary>
        /// Gets the folder that holds the installations and licences folders
        /// </summary>
        internal virtual string StorageDirectory
        {
            get { return this.settings["StorageDirectory"] ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Pridelio", "ActivationTool"); }
        }

        /// <summary>
        /// Gets the vendor's public key as RSAKeyValue XML
        /// </summary>
        internal virtual string VendorPublicKey
        {
            get { return this.settings["VendorPublicKey"]; }
        }
    }
}
