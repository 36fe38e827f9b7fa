namespace Pridelio.ActivationTool.Core
{
    /// <summary>
    /// Record of an installation: its id and the path of its licence file
    /// </summary>
    public class Installation
    {
        /// <summary>
        /// Creates empty record, for the serializer
        /// </summary>
        public Installation()
        {
        }

        /// <summary>
        /// Creates record
        /// </summary>
        /// <param name="installationId">Installation id</param>
        /// <param name="path">Licence path</param>
        public Installation(int installationId, string path)
        {
            this.InstallationId = installationId;
            this.Path = path;
        }

        /// <summary>
        /// Gets or sets the installation id
        /// </summary>
        public int InstallationId { get; set; }

        /// <summary>
        /// Gets or sets the licence path
        /// </summary>
        public string Path { get; set; }
    }
}
