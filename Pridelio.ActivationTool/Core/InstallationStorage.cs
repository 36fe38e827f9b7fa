/*
 * Logs any failure from the inherited directory creation and rethrows it as an ErrorCodeException
 * with codes 5 and 516.
 */
using System;

namespace Pridelio.ActivationTool.Core
{
    public class InstallationStorage : AccessibleFileStorage
    {
        public InstallationStorage()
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
                // Callers receive only the codes; the original exception survives only in the log.
                throw new Exceptions.ErrorCodeException(5, 516);
            }
        }
    }
}
