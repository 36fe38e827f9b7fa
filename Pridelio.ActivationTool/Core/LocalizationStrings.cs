/*
 * Maps resource names to their localized texts. Each constant holds the entry name under which the
 * generated Resources class stores one text. Get looks that name up in the resource manager under
 * the culture that Resources.Culture holds.
 */
namespace Pridelio.ActivationTool.Core
{
    using Pridelio.ActivationTool.Properties;

    /// <summary>
    /// Texts of the library, kept in its resources
    /// </summary>
    internal static class LocalizationStrings
    {
        /// <summary>
        /// Each constant below holds its own name without the Key suffix, so the resource entry
        /// name can be read straight from the constant.
        /// </summary>
        internal const string AppIdKey = "AppId";

        internal const string LicenseTypeKey = "LicenseType";

        internal const string ServiceActivateLicenceMessageKey = "ServiceActivateLicenceMessage";

        internal const string ServiceReActivateLicenceMessageKey = "ServiceReActivateLicenceMessage";

        internal const string ServiceGetAllLicensesMessageKey = "ServiceGetAllLicensesMessage";

        internal const string ServiceGetInstallationIDMessageKey = "ServiceGetInstallationIDMessage";

        internal const string ServiceBindLicenceMessageKey = "ServiceBindLicenceMessage";

        internal const string ServiceCancelLicenceMessageKey = "ServiceCancelLicenceMessage";

        internal const string ServiceCancelAllLicencesMessageKey = "ServiceCancelAllLicencesMessage";

        internal const string ProcessFailedUnknownErrorMessageKey = "ProcessFailedUnknownErrorMessage";

        internal const string UpdateLicensesErrorMessageKey = "UpdateLicensesErrorMessage";

        internal const string ActivateLicenseErrorMessageKey = "ActivateLicenseErrorMessage";

        internal const string ReActivateLicenseErrorMessageKey = "ReActivateLicenseErrorMessage";

        internal const string BindLicenceErrorMessageKey = "BindLicenceErrorMessage";

        internal const string CancelLicenceErrorMessageKey = "CancelLicenceErrorMessage";

        internal const string OfflineCancelLicenceErrorMessageKey = "OfflineCancelLicenceErrorMessage";

        internal const string UninstallErrorMessageKey = "UninstallErrorMessage";

        internal const string OfflineUninstallErrorMessageKey = "OfflineUninstallErrorMessage";

        internal const string GenericInstallationValidationErrorMessageKey = "GenericInstallationValidationErrorMessage";

        internal const string ErrorMessageConjunctionKey = "ErrorMessageConjunction";

        /// <summary>
        /// This value is a resource entry name like the others and is looked up through Get in the
        /// same way.
        /// </summary>
        internal const string RequestTypeCannotBeNull = "RequestTypeCannotBeNull";

        internal const string InvalidLicenseMessageKey = "InvalidLicenseMessage";

        /// <summary>
        /// Gets the text of the key
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>Text</returns>
        internal static string Get(string key)
        {
            // GetString falls back through parent cultures down to the neutral resources and
            // returns null when no entry matches. When Resources.Culture is null, the current UI
            // culture is used. A misspelt key therefore yields null rather than an exception.
            return Resources.ResourceManager.GetString(key, Resources.Culture);
        }
    }
}
