/*
 * Runs each licensing operation (activation, reactivation, binding, license update, cancellation,
 * uninstallation and validation) across the web service helper, the license files and the
 * installation registry, and returns the outcome as a ValidationResult. Most handlers follow one
 * path: create a result tagged with the process type, make sure both storage directories exist and
 * can be accessed, call the service and change local files, apply the configured default result,
 * and then fill Licenses with the paths of licenses still valid after invalid installations are
 * pruned. An ErrorCodeException raised inside a handler's try is logged and copied into the result
 * instead of escaping. Online cancellation and uninstallation keep the bytes of deleted licenses
 * so that files and records can be restored if a later step fails. The offline handlers never call
 * the service and only change local state.
 */
namespace Pridelio.ActivationTool.Core
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Xml;

    using Pridelio.ActivationTool.Exceptions;
    using Pridelio.ActivationTool.Extensions;
    using Pridelio.Shared;

    /// <summary>
    /// Helper class for processes
    /// </summary>
    internal class ProcessesHelper
    {
        /// <summary>
        /// Service
        /// </summary>
        private readonly ServiceHelper serviceHelper;

        /// <summary>
        /// Configuration
        /// </summary>
        private readonly ConfigurationHelper configurationHelper;

        /// <summary>
        /// Installation
        /// </summary>
        private readonly InstallationHelper installationHelper;

        /// <summary>
        /// License
        /// </summary>
        private readonly LicenseHelper licenseHelper;

        /// <summary>
        /// Client machine id
        /// </summary>
        private readonly ClientMachineIdHelper clientMachineIdHelper;

        /// <summary>
        /// Creates instance of helper
        /// </summary>
        /// <param name="serviceHelper">Service</param>
        /// <param name="clientMachineIdHelper">Client machine id</param>
        /// <param name="installationHelper">Install</param>
        /// <param name="licenseHelper">License</param>
        /// <param name="configurationHelper">Configuration</param>
        internal ProcessesHelper(ServiceHelper serviceHelper, ClientMachineIdHelper clientMachineIdHelper, InstallationHelper installationHelper, LicenseHelper licenseHelper, ConfigurationHelper configurationHelper)
        {
            // The five helpers are stored as given, with no checks. The service helper and the
            // client machine id helper are read only by handlers that contact the service; the
            // offline handlers and generic validation never touch them.
            this.serviceHelper = serviceHelper;
            this.configurationHelper = configurationHelper;
            this.installationHelper = installationHelper;
            this.licenseHelper = licenseHelper;
            this.clientMachineIdHelper = clientMachineIdHelper;
        }

        /// <summary>
        /// Handles update licenses and returns validation result
        /// </summary>
        /// <param name="swIds">SWIDs</param>
        /// <returns>Validation result</returns>
        internal virtual ValidationResult HandleUpdateLicenses(string[] swIds)
        {
            // The result is tagged with the process type before anything can fail, so a result
            // built from an exception still reports which process ran.
            ValidationResult validationResult = this.CreateValidationResult(LicenseProcessType.Updation);

            try
            {
                // Both storage directories are created and their access checked before any license
                // is written; a failure here ends the handler before the service is called.
                this.DoStartValidation();

                List<int> installationIds = new List<int>();

                // The server returns every license known for this machine id and these SWIDs, and
                // each one is parsed, saved and registered in turn. An empty array skips the loop,
                // and the call below then saves installations looked up from an empty id list.
                foreach (ServiceHelper.LicenseInfo license in this.serviceHelper.GetAllLicenses(this.clientMachineIdHelper.GetCMID(), swIds))
                {
                    // The id is set before parsing and saving, so if either throws, the result
                    // names the installation that failed. Licenses handled in earlier passes stay
                    // saved, because nothing is undone here.
                    validationResult.InstallationID = license.InstallationId;

                    // A license whose content does not parse into valid XML throws and stops the
                    // loop at this entry.
                    XmlDocument xmlLicense = this.licenseHelper.ParseToValidXmlLicense(license.LicenseContent);

                    this.SaveOrUpdateLicenseAndRegisterInstallation(xmlLicense, license.InstallationId);

                    installationIds.Add(license.InstallationId);
                }

                // The installations just registered are read back by id and saved as belonging to
                // the given products in one call after the loop.
                this.installationHelper.SaveAllForProducts(this.installationHelper.GetAllByIds(installationIds), swIds);

                // The configured defaults are applied here, inside the try, so they are skipped
                // when an exception is caught and the result then comes from that exception.
                this.DoEndValidation(validationResult);

                // Listed last, so it includes the licenses just saved and excludes installations
                // pruned as invalid.
                validationResult.Licenses = this.licenseHelper.GetValidXmlLicensePathesAndRemoveInvalidInstallations();
            }
            catch (ErrorCodeException ex)
            {
                // The localized error message is formatted with the error code, the subcode and
                // the exception message, in that order.
                LoggerHelper.LogError(string.Format(CultureInfo.InvariantCulture, LocalizationStrings.Get(LocalizationStrings.UpdateLicensesErrorMessageKey), ex.ErrorCode, ex.ErrorSubCode, ex.Message));
                validationResult.InitValidationResultFromException(ex);
            }

            // When Result is true, the per-license id is cleared to 0; otherwise it keeps the id
            // of the license that was being handled when the failure occurred.
            if (validationResult.Result)
            {
                validationResult.InstallationID = 0;
            }

            return validationResult;
        }

        /// <summary>
        /// Handles activation and returns validation result
        /// </summary>
        /// <param name="license">License</param>
        /// <returns>Validation result</returns>
        internal virtual ValidationResult HandleActivation(string license)
        {
            // Activation and silent activation share the same service call; only the process type
            // recorded in the result differs.
            return this.HandleRequest(license, LicenseProcessType.Activation);
        }

        /// <summary>
        /// Handles silent activation and returns validation result
        /// </summary>
        /// <param name="license">License</param>
        /// <returns>Validation result</returns>
        internal virtual ValidationResult HandleSilentActivation(string license)
        {
            // Same path as HandleActivation, with SilentActivation recorded as the process type.
            return this.HandleRequest(license, LicenseProcessType.SilentActivation);
        }

        /// <summary>
        /// Handles given request
        /// </summary>
        /// <param name="license">License</param>
        /// <param name="requestType">Type</param>
        /// <returns>Validation result</returns>
        private ValidationResult HandleRequest(string license, LicenseProcessType requestType)
        {
            // Only these three process types are handled. Any other value falls through to the
            // throw at the end of the method.
            if (requestType == LicenseProcessType.Activation || requestType == LicenseProcessType.Reactivation || requestType == LicenseProcessType.SilentActivation)
            {
                // Created inside the type check, so it is only built for a type that will actually
                // be processed.
                ValidationResult validationResult = this.CreateValidationResult(requestType);

                try
                {
                    this.DoStartValidation();

                    ServiceHelper.LicenseInfo responseLicense;
                    // The machine id is read once and passed to whichever service call the switch
                    // chooses.
                    string cmid = this.clientMachineIdHelper.GetCMID();
                    // Activation and SilentActivation both go to ActivateLicense; the only other
                    // type that can reach the switch is Reactivation, which takes the default
                    // branch.
                    switch (requestType)
                    {
                        case LicenseProcessType.Activation:
                        case LicenseProcessType.SilentActivation:
                            responseLicense = this.serviceHelper.ActivateLicense(license, cmid);
                            break;
                        default:
                            responseLicense = this.serviceHelper.ReactivateLicense(license, cmid);
                            break;
                    }

                    // Set before parsing, so a parse or save failure still reports which
                    // installation the server returned.
                    validationResult.InstallationID = responseLicense.InstallationId;

                    // The license text from the service must parse into valid XML; otherwise
                    // nothing is saved or registered.
                    XmlDocument xmlLicense = this.licenseHelper.ParseToValidXmlLicense(responseLicense.LicenseContent);

                    // The file is written first and the installation is then recorded with the
                    // path it was written to.
                    this.SaveOrUpdateLicenseAndRegisterInstallation(xmlLicense, responseLicense.InstallationId);

                    // Inside the try, so the configured defaults never replace a result built from
                    // a caught exception.
                    this.DoEndValidation(validationResult);

                    // Filled only after a successful save, and it reflects every valid license on
                    // disk, not just the new one.
                    validationResult.Licenses = this.licenseHelper.GetValidXmlLicensePathesAndRemoveInvalidInstallations();
                }
                catch (ErrorCodeException ex)
                {
                    // Logged under the activation message key for all three process types,
                    // reactivation included.
                    LoggerHelper.LogError(string.Format(CultureInfo.InvariantCulture, LocalizationStrings.Get(LocalizationStrings.ActivateLicenseErrorMessageKey), ex.ErrorCode, ex.ErrorSubCode, ex.Message));
                    validationResult.InitValidationResultFromException(ex);
                }

                return validationResult;
            }

            // Reached only for a process type other than the three above. Because it is outside
            // the try, this exception reaches the caller instead of being turned into a result.
            throw new ArgumentNullException("requestType", LocalizationStrings.Get(LocalizationStrings.RequestTypeCannotBeNull));
        }

        /// <summary>
        /// Handles offline activation and returns validation result
        /// </summary>
        /// <returns>Validation result</returns>
        internal virtual ValidationResult HandleOfflineActivation()
        {
            // Offline activation makes no service call and no directory check; it only reports the
            // licenses already on disk.
            return this.HandleRequest(LicenseProcessType.Activation);
        }

        /// <summary>
        /// Saves license and registers installation
        /// </summary>
        /// <param name="xmlLicense">Xml license</param>
        /// <param name="installationId">Installation id</param>
        internal virtual void SaveOrUpdateLicenseAndRegisterInstallation(XmlDocument xmlLicense, int installationId)
        {
            // SaveOrUpdateLicense returns the path where the file was stored, and that path is
            // recorded so that cancellation and uninstallation can later find and delete the file.
            // If the write throws, no record is added.
            string licensePath = this.licenseHelper.SaveOrUpdateLicense(xmlLicense, installationId);

            // AddOrUpdate is used so that a license saved again for an existing installation id
            // updates that record instead of adding a second one.
            this.installationHelper.AddOrUpdate(new Installation(installationId, licensePath));
        }

        /// <summary>
        /// Handles request
        /// </summary>
        /// <param name="requestType">Type</param>
        /// <returns>Validation result</returns>
        private ValidationResult HandleRequest(LicenseProcessType requestType)
        {
            // Builds a result with no service call and no directory check.
            ValidationResult validationResult = this.CreateValidationResult(requestType);

            // This call has no try around it, unlike the one in HandleOfflineReactivation, so an
            // ErrorCodeException from it reaches the caller.
            List<string> license = this.licenseHelper.GetValidXmlLicensePathesAndRemoveInvalidInstallations();

            // The same fixed code pair 5/509 is set here and in HandleOfflineReactivation,
            // whatever licenses are found.
            validationResult.ErrorCode = 5;
            validationResult.ErrorSubCode = 509;
            validationResult.Licenses = license;

            return validationResult;
        }

        /// <summary>
        /// Handles reactivation and returns validation result
        /// </summary>
        /// <param name="license">License</param>
        /// <returns>Validation result</returns>
        internal virtual ValidationResult HandleReactivation(string license)
        {
            // Goes through the same HandleRequest path as activation; the switch's default branch
            // sends it to ReactivateLicense.
            return this.HandleRequest(license, LicenseProcessType.Reactivation);
        }

        /// <summary>
        /// Handles offline reactivation and returns validation result
        /// </summary>
        /// <returns>Validation result</returns>
        internal virtual ValidationResult HandleOfflineReactivation()
        {
            // Same as offline activation except for the Reactivation type and the try that turns
            // an ErrorCodeException into the result. Neither the directory check nor
            // DoEndValidation runs here.
            ValidationResult validationResult = this.CreateValidationResult(LicenseProcessType.Reactivation);

            try
            {
                // Pruning runs before the fixed codes are set, so an exception here leaves the
                // codes to InitValidationResultFromException instead.
                List<string> activeLicenses = this.licenseHelper.GetValidXmlLicensePathesAndRemoveInvalidInstallations();

                validationResult.ErrorCode = 5;
                validationResult.ErrorSubCode = 509;
                validationResult.Licenses = activeLicenses;
            }
            catch (ErrorCodeException ex)
            {
                LoggerHelper.LogError(string.Format(CultureInfo.InvariantCulture, LocalizationStrings.Get(LocalizationStrings.ReActivateLicenseErrorMessageKey), ex.ErrorCode, ex.ErrorSubCode, ex.Message));
                validationResult.InitValidationResultFromException(ex);
            }

            return validationResult;
        }

        /// <summary>
        /// Handles binding and returns validation result
        /// </summary>
        /// <param name="appId">AppId</param>
        /// <param name="cmid">Cmid</param>
        /// <param name="swIds">SWIDs</param>
        /// <returns>Validation result</returns>
        internal virtual ValidationResult HandleBinding(string appId, string cmid, string[] swIds)
        {
            // Binding contacts the server once for each installation that qualifies, rather than
            // once in total.
            ValidationResult validationResult = this.CreateValidationResult(LicenseProcessType.Binding);

            try
            {
                this.DoStartValidation();

                // Installations for the given products are loaded, and the license helper then
                // narrows them to those that are valid and not yet bound.
                List<Installation> installations = this.installationHelper.GetAllForProduct(swIds);

                ServiceHelper.LicenseOperationInfo responseLicense;
                XmlDocument xmlLicense;

                // With no valid unbound installation, the loop does nothing and the result carries
                // only the list of valid licenses.
                foreach (Installation installation in this.licenseHelper.GetAllValidAndUnboundInstallations(installations))
                {
                    // The caller's appId is sent alongside the service helper's own app id; a
                    // failed call throws and ends the loop, keeping bindings already saved.
                    responseLicense = this.serviceHelper.BindLicense(appId, cmid, installation.InstallationId, swIds);
                    xmlLicense = this.licenseHelper.ParseToValidXmlLicense(responseLicense.LicenseContent);

                    // The bound license is saved under the installation id returned by the server.
                    this.SaveOrUpdateLicenseAndRegisterInstallation(xmlLicense, responseLicense.InstallationId);

                    // set binding result for invalid license
                    if (responseLicense.ErrorCode != 0 && responseLicense.ErrorSubCode != 0)
                    {
                        // The pair is copied only when both the code and the subcode are nonzero,
                        // and binding goes on for the remaining installations. A later pair
                        // overwrites an earlier one, so the result keeps the last such pair.
                        validationResult.ErrorCode = responseLicense.ErrorCode;
                        validationResult.ErrorSubCode = responseLicense.ErrorSubCode;
                    }
                }

                // Listed after every installation has been handled, so it reflects all bindings
                // made in this call.
                validationResult.Licenses = this.licenseHelper.GetValidXmlLicensePathesAndRemoveInvalidInstallations();
            }
            catch (ErrorCodeException ex)
            {
                LoggerHelper.LogError(string.Format(CultureInfo.InvariantCulture, LocalizationStrings.Get(LocalizationStrings.BindLicenceErrorMessageKey), ex.ErrorCode, ex.ErrorSubCode, ex.Message));
                validationResult.InitValidationResultFromException(ex);
            }

            // Runs after the catch, so when defaults are enabled they also replace codes set from
            // a caught exception.
            this.DoEndValidation(validationResult);

            return validationResult;
        }

        /// <summary>
        /// Handles cancellation and returns validation result
        /// </summary>
        /// <param name="license">License</param>
        /// <returns>Validation result</returns>
        internal virtual ValidationResult HandleCancellation(string license)
        {
            // Online cancellation deletes local state first and asks the server to cancel last,
            // undoing the local steps if anything fails.
            ValidationResult validationResult = this.CreateValidationResult(LicenseProcessType.Cancellation);

            try
            {
                this.DoStartValidation();

                List<Installation> installations;
                Installation installation;
                string cmid = this.clientMachineIdHelper.GetCMID();
                // The server maps the license to an installation id before any local state is
                // touched; a failure here leaves files and records unchanged.
                int installationId = this.serviceHelper.GetInstallationId(license, cmid);

                /* unlock and load installations from file */
                installations = this.installationHelper.GetAll();
                // The installation is looked up in the full list loaded from disk, which
                // DoRemoveInstallationAndSaveAll later saves back.
                installation = this.installationHelper.GetOneById(installations, installationId);

                if (installation == null)
                {
                    // An installation unknown locally fails with 5/505 before any file is read or
                    // deleted.
                    throw new ErrorCodeException(5, 505);
                }

                // Set as soon as the installation is found, so failures further on still report
                // its id.
                validationResult.InstallationID = installation.InstallationId;

                /* load license bytes */
                byte[] licenseBytes = this.licenseHelper.FileToBytes(installation.Path);

                // The bytes read just before this are the only copy kept for the rollback below;
                // any failure inside this block triggers the restore.
                try
                {
                    // delete license file for installationId
                    this.licenseHelper.DeleteXmlLicense(installation.Path);
                    // The record is removed and the list saved only if the id is still present in
                    // the list.
                    this.DoRemoveInstallationAndSaveAll(installations, installation.InstallationId);
                    // The server is told last, so a rejected cancellation can still be undone
                    // locally. The machine id is read again here rather than reused from above.
                    this.serviceHelper.CancelLicense(license, this.clientMachineIdHelper.GetCMID());
                }
                catch (ErrorCodeException ex)
                {
                    /* try rollbacking actions after licenseHelper and serviceHelper */
                    try
                    {
                        // The rollback restores the record and then the file. Only a failing
                        // rollback joins its message to the original one.
                        this.installationHelper.AddOrUpdate(installation);
                        this.licenseHelper.SaveOrUpdateLicense(installation.Path, licenseBytes);
                    }
                    catch (ErrorCodeException innerEx)
                    {
                        /* add error message from inner exception to the proper message out */
                        throw new ErrorCodeException(ex.ErrorCode, ex.ErrorSubCode, string.Format(CultureInfo.InvariantCulture, LocalizationStrings.Get(LocalizationStrings.ErrorMessageConjunctionKey), ex.Message, innerEx.Message));
                    }

                    // When the rollback succeeds, the original error is reported unchanged.
                    throw;
                }

                // Reached only when the file deletion, the record removal and the server
                // cancellation have all succeeded.
                validationResult.Licenses = this.licenseHelper.GetValidXmlLicensePathesAndRemoveInvalidInstallations();
            }
            catch (ErrorCodeException ex)
            {
                // Also logs the combined message when both the operation and its rollback failed.
                LoggerHelper.LogError(string.Format(CultureInfo.InvariantCulture, LocalizationStrings.Get(LocalizationStrings.CancelLicenceErrorMessageKey), ex.ErrorCode, ex.ErrorSubCode, ex.Message));
                validationResult.InitValidationResultFromException(ex);
            }

            // Runs after the catch, so configured defaults replace codes from a caught exception
            // as well.
            this.DoEndValidation(validationResult);

            return validationResult;
        }

        /// <summary>
        /// Handles offline cancellation and returns validation result
        /// </summary>
        /// <param name="installationId">Installation id</param>
        /// <returns>Validation result</returns>
        internal virtual ValidationResult HandleOfflineCancellation(int installationId)
        {
            // Offline cancellation repeats the local steps of HandleCancellation without a service
            // call or a rollback, so a failure after the file is deleted leaves it deleted.
            ValidationResult validationResult = this.CreateValidationResult(LicenseProcessType.Cancellation);

            try
            {
                this.DoStartValidation();

                /* unlock and load installations from file */
                List<Installation> installations = this.installationHelper.GetAll();

                // The id comes from the caller, for example the first id of an offline
                // cancellation request, rather than from the service.
                Installation installation = this.installationHelper.GetOneById(installations, installationId);

                if (installation == null)
                {
                    // An id with no local installation fails with 5/505 before anything is
                    // deleted.
                    throw new ErrorCodeException(5, 505);
                }

                validationResult.InstallationID = installation.InstallationId;

                // delete license file for installationId
                this.licenseHelper.DeleteXmlLicense(installation.Path);

                // Runs after the file deletion, so if the deletion throws, the record stays in the
                // list.
                this.DoRemoveInstallationAndSaveAll(installations, installation.InstallationId);

                // Inside the try, so the defaults are skipped when an exception was caught.
                this.DoEndValidation(validationResult);

                validationResult.Licenses = this.licenseHelper.GetValidXmlLicensePathesAndRemoveInvalidInstallations();
            }
            catch (ErrorCodeException ex)
            {
                LoggerHelper.LogError(string.Format(CultureInfo.InvariantCulture, LocalizationStrings.Get(LocalizationStrings.OfflineCancelLicenceErrorMessageKey), ex.ErrorCode, ex.ErrorSubCode, ex.Message));
                validationResult.InitValidationResultFromException(ex);
            }

            return validationResult;
        }

        /// <summary>
        /// Handles uninstallation and returns validation result
        /// </summary>
        /// <param name="swIds">SWIDs</param>
        /// <returns>Validation result</returns>
        internal virtual ValidationResult HandleUnistallation(string[] swIds)
        {
            // Online uninstallation deletes every license for the given products locally, then
            // cancels them all on the server, and restores them if any step fails.
            List<Installation> installations;
            ValidationResult validationResult = this.CreateValidationResult(LicenseProcessType.Uninstall);

            try
            {
                this.DoStartValidation();

                // The machine id is read before any local change; it is used only by the final
                // server call.
                string cmid = this.clientMachineIdHelper.GetCMID();

                /* unlock and load installations from file */
                installations = this.installationHelper.GetAllForProduct(swIds);

                // With no installations for these products, no file is touched and the server is
                // not called at all.
                if (installations.Count > 0)
                {
                    /* load all license paths and bytes */
                    Dictionary<Installation, byte[]> licenses = new Dictionary<Installation, byte[]>();
                    foreach (Installation installation in installations)
                    {
                        // Every file is read before any is deleted, so a read failure stops the
                        // handler with all files still in place.
                        licenses.Add(installation, this.licenseHelper.FileToBytes(installation.Path));
                    }

                    try
                    {
                        // delete all license files
                        foreach (Installation installation in installations)
                        {
                            // Deletion stops at the first failure, and the catch below then
                            // restores every file from the saved bytes, including those not yet
                            // deleted.
                            this.licenseHelper.DeleteXmlLicense(installation.Path);
                        }

                        // The records are removed, the local list is cleared, the registry is
                        // cleared if it is empty, and the server call comes last.
                        this.installationHelper.RemoveAll(installations);
                        installations.Clear();
                        this.installationHelper.ClearIfEmpty();
                        // A rejected server cancellation still leads to the full local restore
                        // below.
                        this.serviceHelper.CancelAllLicenses(cmid, swIds);
                    }
                    catch (ErrorCodeException ex)
                    {
                        /* try rollbacking actions after licenseHelper and serviceHelper */
                        try
                        {
                            // Rebuilds the files and records from the saved bytes; if that also
                            // fails, both messages are joined into one exception.
                            this.DoSaveAll(licenses, swIds);
                        }
                        catch (ErrorCodeException innerEx)
                        {
                            /* add error message from inner exception to the proper message out */
                            throw new ErrorCodeException(ex.ErrorCode, ex.ErrorSubCode, string.Format(CultureInfo.InvariantCulture, LocalizationStrings.Get(LocalizationStrings.ErrorMessageConjunctionKey), ex.Message, innerEx.Message));
                        }

                        // After a successful restore the original error goes on unchanged to the
                        // outer catch.
                        throw;
                    }
                }

                // Inside the try, so the configured defaults are not applied after a caught
                // exception.
                this.DoEndValidation(validationResult);

                validationResult.Licenses = this.licenseHelper.GetValidXmlLicensePathesAndRemoveInvalidInstallations();
            }
            catch (ErrorCodeException ex)
            {
                LoggerHelper.LogError(string.Format(CultureInfo.InvariantCulture, LocalizationStrings.Get(LocalizationStrings.UninstallErrorMessageKey), ex.ErrorCode, ex.ErrorSubCode, ex.Message));
                validationResult.InitValidationResultFromException(ex);
            }

            return validationResult;
        }

        /// <summary>
        /// Saves all at given paths
        /// </summary>
        /// <param name="licenses">License</param>
        /// <param name="swIds">SWIDs</param>
        private void DoSaveAll(Dictionary<Installation, byte[]> licenses, IEnumerable<string> swIds)
        {
            // Each saved file is written back to its original path, and the installations are
            // collected as it goes.
            List<Installation> installations = new List<Installation>();
            foreach (Installation installation in licenses.Keys)
            {
                installations.Add(installation);
                // The bytes come from the dictionary, so each file is restored exactly as it was
                // read before deletion.
                this.licenseHelper.SaveOrUpdateLicense(installation.Path, licenses[installation]);
            }

            // All records are saved for the products in one call, after every file has been
            // rewritten; a failed write stops before this.
            this.installationHelper.SaveAllForProducts(installations, swIds);
        }

        /// <summary>
        /// Handles offline uninstallation and returns validation result
        /// </summary>
        /// <param name="swIds">SWIDs</param>
        /// <returns>Validation result</returns>
        internal virtual ValidationResult HandleOfflineUninstallation(string[] swIds)
        {
            // Offline uninstallation deletes the files and records for the products without
            // calling the server and without any rollback.
            ValidationResult validationResult = this.CreateValidationResult(LicenseProcessType.Uninstall);

            try
            {
                this.DoStartValidation();

                /* unlock and load installations from file */
                List<Installation> installations = this.installationHelper.GetAllForProduct(swIds);

                Installation installation;
                // Each id is looked up again in the same list. A missing one throws 5/505 partway
                // through, leaving files already deleted removed and all records kept, because
                // RemoveAll is only reached after the loop.
                foreach (int installationId in this.installationHelper.GetAllIds(installations))
                {
                    installation = this.installationHelper.GetOneById(installations, installationId);

                    if (installation == null)
                    {
                        throw new ErrorCodeException(5, 505);
                    }

                    // delete license file for installationId
                    this.licenseHelper.DeleteXmlLicense(installation.Path);
                }

                // Records go only after every file is deleted; the local list is then cleared and
                // the registry emptied if nothing remains.
                this.installationHelper.RemoveAll(installations);
                installations.Clear();
                this.installationHelper.ClearIfEmpty();
                validationResult.Licenses = this.licenseHelper.GetValidXmlLicensePathesAndRemoveInvalidInstallations();
            }
            catch (ErrorCodeException ex)
            {
                LoggerHelper.LogError(string.Format(CultureInfo.InvariantCulture, LocalizationStrings.Get(LocalizationStrings.OfflineUninstallErrorMessageKey), ex.ErrorCode, ex.ErrorSubCode, ex.Message));
                validationResult.InitValidationResultFromException(ex);
            }

            // Runs after the catch, so configured defaults also replace codes from a caught
            // exception.
            this.DoEndValidation(validationResult);

            return validationResult;
        }

        /// <summary>
        /// Handles generic validation and returns validation result
        /// </summary>
        /// <returns>Validation result</returns>
        internal virtual ValidationResult HandleGenericValidation()
        {
            // Validation only checks the directories and lists the valid licenses. DoEndValidation
            // is never called here, so configured defaults never change this result.
            ValidationResult validationResult = this.CreateValidationResult(LicenseProcessType.Validation);

            try
            {
                this.DoStartValidation();

                validationResult.Licenses = this.licenseHelper.GetValidXmlLicensePathesAndRemoveInvalidInstallations();
            }
            catch (ErrorCodeException ex)
            {
                LoggerHelper.LogError(string.Format(CultureInfo.InvariantCulture, LocalizationStrings.Get(LocalizationStrings.GenericInstallationValidationErrorMessageKey), ex.ErrorCode, ex.ErrorSubCode, ex.Message));
                validationResult.InitValidationResultFromException(ex);
            }

            return validationResult;
        }

        /// <summary>
        /// Starts the validation by creating directory for installations and licenses
        /// </summary>
        private void DoStartValidation()
        {
            // The installation directory is prepared before the license directory; if the first
            // throws, the second is not attempted.
            this.installationHelper.CreateDirectoryAndCheckAccessRights();
            this.licenseHelper.CreateDirectoryAndCheckAccessRights();
        }

        /// <summary>
        /// Ends the validation by changing data of validation result
        /// </summary>
        /// <param name="validationResult">Validation result</param>
        private void DoEndValidation(ValidationResult validationResult)
        {
            // When enabled, the configured result, code and subcode replace whatever the handler
            // computed, including codes from an exception when this runs after a catch.
            if (this.configurationHelper.EnableDefaultResult)
            {
                validationResult.Result = this.configurationHelper.DefaultResult;
                validationResult.ErrorCode = this.configurationHelper.DefaultErrorCode;
                validationResult.ErrorSubCode = this.configurationHelper.DefaultErrorSubCode;
            }
        }

        /// <summary>
        /// Creates validation result
        /// </summary>
        /// <param name="licenseProcessType">Process type</param>
        /// <returns>Validation result</returns>
        private ValidationResult CreateValidationResult(LicenseProcessType licenseProcessType)
        {
            // Result, codes and Licenses keep their defaults until a handler sets them.
            return new ValidationResult() { ProcessType = licenseProcessType };
        }

        /// <summary>
        /// Removes installation and saves installations
        /// </summary>
        /// <param name="installations">All installations</param>
        /// <param name="installationId">For removing</param>
        private void DoRemoveInstallationAndSaveAll(List<Installation> installations, int installationId)
        {
            // Contains is checked first, so a missing id neither changes the list nor rewrites the
            // saved installations.
            if (this.installationHelper.Contains(installations, installationId))
            {
                this.installationHelper.RemoveIfContains(installations, installationId);
                this.installationHelper.SaveAll(installations);
            }
        }
    }
}
