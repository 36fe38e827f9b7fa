namespace Pridelio.Shared
{
    /// <summary>
    /// Point through which a finished process hands its result to the application
    /// </summary>
    public interface IApplicationSharedAction
    {
        /// <summary>
        /// Receives the result of a finished process
        /// </summary>
        /// <param name="validationResult">Validation result</param>
        void HandleValidationResult(ValidationResult validationResult);
    }
}
