namespace Pridelio.ActivationTool.Core
{
    using System;
    using System.Diagnostics;

    /// <summary>
    /// Writes the log through System.Diagnostics.Trace
    /// </summary>
    internal static class LoggerHelper
    {
        /// <summary>
        /// Logs information
        /// </summary>
        /// <param name="message">Message</param>
        internal static void LogInfo(string message)
        {
            Trace.TraceInformation(message);
        }

        /// <summary>
        /// Logs error
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="exception">Exception, if any</param>
        internal static void LogError(string message, Exception exception = null)
        {
            Trace.TraceError(exception == null ? message : message + Environment.NewLine + exception);
        }
    }
}
