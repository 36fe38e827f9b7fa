namespace Pridelio.ActivationTool.Extensions
{
    using Pridelio.ActivationTool.Exceptions;
    using Pridelio.Shared;

    /// <summary>
    /// Extensions of the validation result
    /// </summary>
    internal static class ValidationResultExtensions
    {
        /// <summary>
        /// Marks the result failed with the exception's codes
        /// </summary>
        /// <param name="validationResult">Validation result</param>
        /// <param name="exception">Exception</param>
        internal static void InitValidationResultFromException(this ValidationResult validationResult, ErrorCodeException exception)
        {
            validationResult.Result = false;
            validationResult.ErrorCode = exception.ErrorCode;
            validationResult.ErrorSubCode = exception.ErrorSubCode;
        }
    }
}
