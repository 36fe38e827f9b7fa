namespace Pridelio.ActivationTool.Core
{
    using System;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Identifies this machine to the licence server
    /// </summary>
    internal class ClientMachineIdHelper
    {
        /// <summary>
        /// Gets the client machine id: the SHA-256 of the machine name, in hex
        /// </summary>
        /// <returns>Client machine id</returns>
        internal virtual string GetCMID()
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                return BitConverter.ToString(sha256.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName))).Replace("-", string.Empty);
            }
        }
    }
}
