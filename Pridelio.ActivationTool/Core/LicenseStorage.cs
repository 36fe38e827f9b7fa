/*
 * Uses the same directory-creation wrapper as InstallationStorage, but failures are logged and
 * rethrown as ErrorCodeException 5, 507, so callers can tell which storage failed.
 */
using System;

namespace Pridelio.ActivationTool.Core
{
    public class LicenseStorage : AccessibleFileStorage
    {
        public LicenseStorage()
        {
        }

        protected override void EnsureDirectoryExistence(string directoryPath, bool allUsers)
        {
            try
            {
                base.EnsureDirectoryExistence(directoryPath, allUsers);
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(ex.Message, ex);
                // The inner exception is not attached here; only the log keeps it.
                throw new Exceptions.ErrorCodeException(5, 507);
            }
        }
    }
}
