/*
 * Wraps the DataExchangeService web client for the licensing calls and turns each reply into
 * either an ErrorCodeException or a small result object. Each operation logs a localized message,
 * calls one service method with the app id and license type taken from localized strings, and
 * checks the LicensesResult. A null result, or a missing license array (or one of the wrong
 * length), becomes 5/511; a false ResultValue becomes an exception with the server's own code,
 * subcode and message; any other exception is logged and wrapped as 5/500. Operations about one
 * license require exactly one entry, while GetAllLicenses and CancelAllLicenses accept any number,
 * including none. LicenseInfo and LicenseOperationInfo are read-only carriers for the license
 * text, the installation id and, for binding, the reported codes.
 */
namespace Pridelio.ActivationTool.Core
{
    using System;
    using System.Net;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;

    using Pridelio.ActivationTool.Exceptions;

    /// <summary>
    /// Helper class for sevice
    /// </summary>
    internal class ServiceHelper
    {
        /// <summary>
        /// Service
        /// </summary>
        private readonly Pridelio.ActivationTool.Web.Service.DataExchangeService service;

        /// <summary>
        /// Appid
        /// </summary>
        private readonly string appId;

        /// <summary>
        /// License type
        /// </summary>
        private readonly string licenseType;

        /// <summary>
        /// Creates instance of helper
        /// </summary>
        /// <param name="configurationHelper">Configuration</param>
        internal ServiceHelper(ConfigurationHelper configurationHelper)
        {
            // The service address comes from the configuration.
            this.service = new Pridelio.ActivationTool.Web.Service.DataExchangeService(configurationHelper.DataExchangeServiceUrl);
            // Requests go through the default system proxy, authenticated with the credentials of
            // the current user.
            this.service.Proxy = WebRequest.DefaultWebProxy;
            this.service.Proxy.Credentials = CredentialCache.DefaultCredentials;
            // These two values are sent as the first two arguments of every service call.
            this.appId = LocalizationStrings.Get(LocalizationStrings.AppIdKey);
            this.licenseType = LocalizationStrings.Get(LocalizationStrings.LicenseTypeKey);

            // This callback on ServicePointManager applies to the whole process and accepts a
            // server certificate only when no SSL policy error was reported. Each new
            // ServiceHelper adds one more handler.
            ServicePointManager.ServerCertificateValidationCallback += delegate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == SslPolicyErrors.None; };
        }

        /// <summary>
        /// Activates license and returns bytes inside information class
        /// </summary>
        /// <param name="license">License</param>
        /// <param name="cmid">Client machine id</param>
        /// <returns>License info</returns>
        internal virtual LicenseInfo ActivateLicense(string license, string cmid)
        {
            Pridelio.ActivationTool.Web.Service.LicensesResult result;
            try
            {
                LoggerHelper.LogInfo(LocalizationStrings.Get(LocalizationStrings.ServiceActivateLicenceMessageKey));
                // The license key and machine id are passed as given; the service decides whether
                // activation is allowed.
                result = this.service.Activate(this.appId, this.licenseType, license, cmid);

                if (result == null)
                {
                    // A null reply is treated as an invalid response, 5/511, without reading any
                    // field.
                    throw new ErrorCodeException(5, 511);
                }

                if (!result.ResultValue)
                {
                    // A refusal from the server keeps the server's code, subcode and message
                    // unchanged.
                    throw new ErrorCodeException(result.ErrorCode, result.ErrorSubCode, result.ErrorMessage);
                }

                if (result.Licenses == null || result.Licenses.Length != 1)
                {
                    // Exactly one license must come back; zero, several or a null array all give
                    // 5/511.
                    throw new ErrorCodeException(5, 511);
                }
            }
            catch (ErrorCodeException)
            {
                // ErrorCodeExceptions from the checks above are rethrown unchanged, so the general
                // catch below does not rewrap them as 5/500.
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception, such as a network or service fault, is logged with its
                // details and wrapped as 5/500 with the original as its inner exception.
                LoggerHelper.LogError(LocalizationStrings.Get(LocalizationStrings.ProcessFailedUnknownErrorMessageKey), ex);
                throw new ErrorCodeException(5, 500, LocalizationStrings.Get(LocalizationStrings.ProcessFailedUnknownErrorMessageKey), ex);
            }

            // Only the single entry is read; its license text and installation id become the
            // returned LicenseInfo.
            return new LicenseInfo(result.Licenses[0].License, result.Licenses[0].InstallationID);
        }

        /// <summary>
        /// Reactivates license and returns bytes inside information class
        /// </summary>
        /// <param name="license">License</param>
        /// <param name="cmid">Client machine id</param>
        /// <returns>License info</returns>
        internal virtual LicenseInfo ReactivateLicense(string license, string cmid)
        {
            Pridelio.ActivationTool.Web.Service.LicensesResult result;
            try
            {
                LoggerHelper.LogInfo(LocalizationStrings.Get(LocalizationStrings.ServiceReActivateLicenceMessageKey));
                // Follows the same checks as ActivateLicense; only the service method and the log
                // message differ.
                result = this.service.Reactivate(this.appId, this.licenseType, license, cmid);

                if (result == null)
                {
                    throw new ErrorCodeException(5, 511);
                }

                if (!result.ResultValue)
                {
                    throw new ErrorCodeException(result.ErrorCode, result.ErrorSubCode, result.ErrorMessage);
                }

                if (result.Licenses == null || result.Licenses.Length != 1)
                {
                    throw new ErrorCodeException(5, 511);
                }
            }
            catch (ErrorCodeException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(LocalizationStrings.Get(LocalizationStrings.ProcessFailedUnknownErrorMessageKey), ex);
                throw new ErrorCodeException(5, 500, LocalizationStrings.Get(LocalizationStrings.ProcessFailedUnknownErrorMessageKey), ex);
            }

            // Returns the license text and installation id of the single entry the server sent
            // back.
            return new LicenseInfo(result.Licenses[0].License, result.Licenses[0].InstallationID);
        }

        /// <summary>
        /// Gets all licenses and returns their bytes inside list of license info class
        /// </summary>
        /// <param name="cmid">Cmid</param>
        /// <param name="swIds">SWIDs</param>
        /// <returns>List of license infos</returns>
        internal virtual LicenseInfo[] GetAllLicenses(string cmid, string[] swIds)
        {
            Pridelio.ActivationTool.Web.Service.LicensesResult result;
            LicenseInfo[] outModels;

            try
            {
                // The machine id is appended to the log message for this call.
                LoggerHelper.LogInfo(LocalizationStrings.Get(LocalizationStrings.ServiceGetAllLicensesMessageKey) + cmid);
                result = this.service.GetAll(this.appId, this.licenseType, cmid, swIds);

                if (result == null)
                {
                    throw new ErrorCodeException(5, 511);
                }

                if (!result.ResultValue)
                {
                    throw new ErrorCodeException(result.ErrorCode, result.ErrorSubCode, result.ErrorMessage);
                }

                // Only a null array is rejected here; an empty array is accepted and gives an
                // empty result.
                if (result.Licenses == null)
                {
                    throw new ErrorCodeException(5, 511);
                }
            }
            catch (ErrorCodeException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(LocalizationStrings.Get(LocalizationStrings.ProcessFailedUnknownErrorMessageKey), ex);
                throw new ErrorCodeException(5, 500, LocalizationStrings.Get(LocalizationStrings.ProcessFailedUnknownErrorMessageKey), ex);
            }

            // Each entry is copied into a LicenseInfo in server order; for example, three entries
            // give an array of length 3.
            outModels = new LicenseInfo[result.Licenses.Length];
            for (int i = 0; i < result.Licenses.Length; i++)
            {
                outModels[i] = new LicenseInfo(result.Licenses[i].License, result.Licenses[i].InstallationID);
            }

            return outModels;
        }

        /// <summary>
        /// Gets installation id from license and returns it
        /// </summary>
        /// <param name="license">License</param>
        /// <param name="cmid">Client machine id</param>
        /// <returns>Installation id</returns>
        internal virtual int GetInstallationId(string license, string cmid)
        {
            Pridelio.ActivationTool.Web.Service.LicensesResult result;
            try
            {
                LoggerHelper.LogInfo(LocalizationStrings.Get(LocalizationStrings.ServiceGetInstallationIDMessageKey));
                // Only the installation id is used from this reply; the license text it carries is
                // ignored.
                result = this.service.GetInstallationId(this.appId, this.licenseType, license, cmid);

                if (result == null)
                {
                    throw new ErrorCodeException(5, 511);
                }

                if (!result.ResultValue)
                {
                    throw new ErrorCodeException(result.ErrorCode, result.ErrorSubCode, result.ErrorMessage);
                }

                if (result.Licenses == null || result.Licenses.Length != 1)
                {
                    throw new ErrorCodeException(5, 511);
                }
            }
            catch (ErrorCodeException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(LocalizationStrings.Get(LocalizationStrings.ProcessFailedUnknownErrorMessageKey), ex);
                throw new ErrorCodeException(5, 500, LocalizationStrings.Get(LocalizationStrings.ProcessFailedUnknownErrorMessageKey), ex);
            }

            // The id of the single returned entry is all the caller receives.
            return result.Licenses[0].InstallationID;
        }

        /// <summary>
        /// Binds license and returns bytes inside license operation information class
        /// </summary>
        /// <param name="appId">AppId</param>
        /// <param name="cmid">Cmid</param>
        /// <param name="installationId">Installation id</param>
        /// <param name="swIds">SWIDs</param>
        /// <returns>License operation information</returns>
        internal virtual LicenseOperationInfo BindLicense(string appId, string cmid, int installationId, string[] swIds)
        {
            Pridelio.ActivationTool.Web.Service.LicensesResult result;
            try
            {
                // The installation id is appended to the log message.
                LoggerHelper.LogInfo(LocalizationStrings.Get(LocalizationStrings.ServiceBindLicenceMessageKey) + installationId.ToString());
                // Two app ids are sent: this helper's own as the first argument and the caller's
                // appId as the third.
                result = this.service.Bind(this.appId, this.licenseType, appId, cmid, installationId, swIds);

                if (result == null)
                {
                    throw new ErrorCodeException(5, 511);
                }

                if (!result.ResultValue)
                {
                    // Because a false ResultValue throws, the codes passed on below always come
                    // from a reply the server marked as successful.
                    throw new ErrorCodeException(result.ErrorCode, result.ErrorSubCode, result.ErrorMessage);
                }

                if (result.Licenses == null || result.Licenses.Length != 1)
                {
                    throw new ErrorCodeException(5, 511);
                }
            }
            catch (ErrorCodeException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(LocalizationStrings.Get(LocalizationStrings.ProcessFailedUnknownErrorMessageKey), ex);
                throw new ErrorCodeException(5, 500, LocalizationStrings.Get(LocalizationStrings.ProcessFailedUnknownErrorMessageKey), ex);
            }

            // The reply's code and subcode travel with the license, and HandleBinding records them
            // only when both are nonzero.
            return new LicenseOperationInfo(result.Licenses[0].License, result.Licenses[0].InstallationID, result.ErrorCode, result.ErrorSubCode);
        }

        /// <summary>
        /// Cancels license and returns installation id
        /// </summary>
        /// <param name="license">License</param>
        /// <param name="cmid">Client machine id</param>
        /// <returns>Installation id</returns>
        internal virtual int CancelLicense(string license, string cmid)
        {
            Pridelio.ActivationTool.Web.Service.LicensesResult result;
            try
            {
                LoggerHelper.LogInfo(LocalizationStrings.Get(LocalizationStrings.ServiceCancelLicenceMessageKey));
                // Cancels one license for this machine; HandleCancellation calls this last and
                // ignores the returned id.
                result = this.service.Cancel(this.appId, this.licenseType, license, cmid);

                if (result == null)
                {
                    throw new ErrorCodeException(5, 511);
                }

                if (!result.ResultValue)
                {
                    throw new ErrorCodeException(result.ErrorCode, result.ErrorSubCode, result.ErrorMessage);
                }

                if (result.Licenses == null || result.Licenses.Length != 1)
                {
                    throw new ErrorCodeException(5, 511);
                }
            }
            catch (ErrorCodeException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(LocalizationStrings.Get(LocalizationStrings.ProcessFailedUnknownErrorMessageKey), ex);
                throw new ErrorCodeException(5, 500, LocalizationStrings.Get(LocalizationStrings.ProcessFailedUnknownErrorMessageKey), ex);
            }

            // Returns the installation id of the single entry the server cancelled.
            return result.Licenses[0].InstallationID;
        }

        /// <summary>
        /// Cancels all licenses from server and returns their installation ids
        /// </summary>
        /// <param name="cmid">Client machine id</param>
        /// <param name="swIds">SWIDs</param>
        /// <returns>Array of installation ids</returns>
        internal virtual int[] CancelAllLicenses(string cmid, string[] swIds)
        {
            Pridelio.ActivationTool.Web.Service.LicensesResult result;
            int[] outModels;
            try
            {
                LoggerHelper.LogInfo(LocalizationStrings.Get(LocalizationStrings.ServiceCancelAllLicencesMessageKey) + cmid);
                // Cancels every license for this machine and the given SWIDs in a single request.
                result = this.service.CancelAll(this.appId, this.licenseType, cmid, swIds);

                if (result == null)
                {
                    throw new ErrorCodeException(5, 511);
                }

                if (!result.ResultValue)
                {
                    throw new ErrorCodeException(result.ErrorCode, result.ErrorSubCode, result.ErrorMessage);
                }

                // Only a null array is rejected; an empty array means nothing was cancelled and
                // gives an empty result.
                if (result.Licenses == null)
                {
                    throw new ErrorCodeException(5, 511);
                }
            }
            catch (ErrorCodeException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(LocalizationStrings.Get(LocalizationStrings.ProcessFailedUnknownErrorMessageKey), ex);
                throw new ErrorCodeException(5, 500, LocalizationStrings.Get(LocalizationStrings.ProcessFailedUnknownErrorMessageKey), ex);
            }

            // Copies each returned installation id in order; for example, two entries give an int
            // array of length 2.
            outModels = new int[result.Licenses.Length];
            for (int i = 0; i < result.Licenses.Length; i++)
            {
                outModels[i] = result.Licenses[i].InstallationID;
            }

            return outModels;
        }

        /// <summary>
        /// Checks connection to the web service
        /// </summary>
        /// <returns>True, if web service is reachable; otherwise - false</returns>
        internal bool CheckConnection()
        {
            try
            {
                // Any exception, including the one from reading ResultValue on a null reply, is
                // caught below and reported as false.
                return this.service.CheckConnection(this.appId, this.licenseType).ResultValue;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// LicenseInfo class
        /// </summary>
        public class LicenseInfo
        {
            /// <summary>
            /// License
            /// </summary>
            private readonly string license;

            /// <summary>
            /// InstallationId
            /// </summary>
            private readonly int installationId;

            /// <summary>
            /// Creates instance of information
            /// </summary>
            /// <param name="license">License</param>
            /// <param name="installationId">Installation id</param>
            public LicenseInfo(string license, int installationId)
            {
                // The values are stored as given, with no checks, and can't be changed afterwards.
                this.license = license;
                this.installationId = installationId;
            }

            /// <summary>
            /// Gets license
            /// </summary>
            public string LicenseContent
            {
                get
                {
                    return this.license;
                }
            }

            /// <summary>
            /// Gets installation id
            /// </summary>
            public int InstallationId
            {
                get
                {
                    return this.installationId;
                }
            }
        }

        /// <summary>
        /// LicenseOperationInfo class
        /// </summary>
        public class LicenseOperationInfo : LicenseInfo
        {
            /// <summary>
            /// ErrorCode
            /// </summary>
            private readonly int errorCode;

            /// <summary>
            ///  ErrorSubCode
            /// </summary>
            private readonly int errorSubCode;

            /// <summary>
            /// Creates instance of information
            /// </summary>
            /// <param name="license">License</param>
            /// <param name="installationId">Installation id</param>
            /// <param name="errorCode">Error code</param>
            /// <param name="errorSubCode">Error subcode</param>
            public LicenseOperationInfo(string license, int installationId, int errorCode, int errorSubCode)
                : base(license, installationId)
            {
                // The codes are stored next to the license data; a caller decides whether they
                // count as an error.
                this.errorCode = errorCode;
                this.errorSubCode = errorSubCode;
            }

            /// <summary>
            /// Gets error code
            /// </summary>
            public int ErrorCode
            {
                get
                {
                    return this.errorCode;
                }
            }

            /// <summary>
            /// Gets error subcode
            /// </summary>
            public int ErrorSubCode
            {
                get
                {
                    return this.errorSubCode;
                }
            }
        }
    }
}
