namespace Pridelio.ActivationTool.Exceptions
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Error of a licence process, identified by a code and a subcode
    /// </summary>
    public class ErrorCodeException : Exception
    {
        /// <summary>
        /// Creates exception whose message names the codes
        /// </summary>
        /// <param name="errorCode">Error code</param>
        /// <param name="errorSubCode">Error subcode</param>
        public ErrorCodeException(int errorCode, int errorSubCode)
            : this(errorCode, errorSubCode, string.Format(CultureInfo.InvariantCulture, "Error {0}/{1}", errorCode, errorSubCode))
        {
        }

        /// <summary>
        /// Creates exception with message
        /// </summary>
        /// <param name="errorCode">Error code</param>
        /// <param name="errorSubCode">Error subcode</param>
        /// <param name="message">Message</param>
        public ErrorCodeException(int errorCode, int errorSubCode, string message)
            : this(errorCode, errorSubCode, message, null)
        {
        }

        /// <summary>
        /// Creates exception with message and inner exception
        /// </summary>
        /// <param name="errorCode">Error code</param>
        /// <param name="errorSubCode">Error subcode</param>
        /// <param name="message">Message</param>
        /// <param name="innerException">Inner exception</param>
        public ErrorCodeException(int errorCode, int errorSubCode, string message, Exception innerException)
            : base(message, innerException)
        {
            this.ErrorCode = errorCode;
            this.ErrorSubCode = errorSubCode;
        }

        /// <summary>
        /// Gets error code
        /// </summary>
        public int ErrorCode { get; }

        /// <summary>
        /// Gets error subcode
        /// </summary>
        public int ErrorSubCode { get; }
    }
}
