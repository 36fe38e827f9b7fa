namespace Pridelio.Shared
{
    /// <summary>
    /// Checks what the user types in
    /// </summary>
    public class ValidationHelper
    {
        /// <summary>
        /// A token is valid when it holds more than white space
        /// </summary>
        /// <param name="token">Token</param>
        /// <returns>True, if the token is valid</returns>
        public bool IsTokenValid(string token)
        {
            return !string.IsNullOrWhiteSpace(token);
        }
    }
}
