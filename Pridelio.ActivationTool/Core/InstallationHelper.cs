namespace Pridelio.ActivationTool.Core
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Serialization;

    using Pridelio.ActivationTool.Exceptions;

    /// <summary>
    /// Keeps the installation records in one file of the installations folder
    /// </summary>
    internal class InstallationHelper
    {
        /// <summary>
        /// Serializer of the installations file
        /// </summary>
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(List<Installation>));

        /// <summary>
        /// Storage
        /// </summary>
        private readonly InstallationStorage storage = new InstallationStorage();

        /// <summary>
        /// Installations folder
        /// </summary>
        private readonly string directoryPath;

        /// <summary>
        /// Installations file
        /// </summary>
        private readonly string filePath;

        /// <summary>
        /// Creates instance of helper
        /// </summary>
        /// <param name="configurationHelper">Configuration</param>
        internal InstallationHelper(ConfigurationHelper configurationHelper)
        {
            this.directoryPath = Path.Combine(configurationHelper.StorageDirectory, "Installations");
            this.filePath = Path.Combine(this.directoryPath, "Installations.xml");
        }

        /// <summary>
        /// Makes the installations folder and checks that it can be written
        /// </summary>
        internal virtual void CreateDirectoryAndCheckAccessRights()
        {
            this.storage.CreateDirectoryAndCheckAccessRights(this.directoryPath);
        }

        /// <summary>
        /// Loads all records; 5/517 when the file cannot be read
        /// </summary>
        /// <returns>Installations</returns>
        internal virtual List<Installation> GetAll()
        {
            if (!File.Exists(this.filePath))
            {
                return new List<Installation>();
            }

            try
            {
                using (FileStream input = File.OpenRead(this.filePath))
                {
                    return (List<Installation>)Serializer.Deserialize(input);
                }
            }
            catch (Exception ex)
            {
                throw new ErrorCodeException(5, 517, ex.Message, ex);
            }
        }

        /// <summary>
        /// Replaces all records; 5/517 when the file cannot be written
        /// </summary>
        /// <param name="installations">Installations</param>
        internal virtual void SaveAll(List<Installation> installations)
        {
            try
            {
                using (FileStream output = File.Create(this.filePath))
                {
                    Serializer.Serialize(output, installations);
                }
            }
            catch (Exception ex)
            {
                throw new ErrorCodeException(5, 517, ex.Message, ex);
            }
        }

        /// <summary>
        /// Gets the records of the given products; all of them when no products are given
        /// </summary>
        /// <param name="swIds">SWIDs</param>
        /// <returns>Installations</returns>
        internal virtual List<Installation> GetAllForProduct(string[] swIds)
        {
            return this.GetAll().Where(installation => BelongsTo(installation, swIds)).ToList();
        }

        /// <summary>
        /// Replaces the records of the given products, and those with the same ids, by the given ones
        /// </summary>
        /// <param name="installations">Installations</param>
        /// <param name="swIds">SWIDs</param>
        internal virtual void SaveAllForProducts(List<Installation> installations, IEnumerable<string> swIds)
        {
            List<Installation> all = this.GetAll();
            all.RemoveAll(installation => BelongsTo(installation, swIds) || this.Contains(installations, installation.InstallationId));
            all.AddRange(installations);
            this.SaveAll(all);
        }

        /// <summary>
        /// Gets the stored records with the given ids
        /// </summary>
        /// <param name="installationIds">Installation ids</param>
        /// <returns>Installations</returns>
        internal virtual List<Installation> GetAllByIds(List<int> installationIds)
        {
            return this.GetAll().Where(installation => installationIds.Contains(installation.InstallationId)).ToList();
        }

        /// <summary>
        /// Adds the record, or replaces the one with its id
        /// </summary>
        /// <param name="installation">Installation</param>
        internal virtual void AddOrUpdate(Installation installation)
        {
            List<Installation> all = this.GetAll();
            this.RemoveIfContains(all, installation.InstallationId);
            all.Add(installation);
            this.SaveAll(all);
        }

        /// <summary>
        /// Removes the stored records with the ids of the given ones
        /// </summary>
        /// <param name="installations">Installations</param>
        internal virtual void RemoveAll(List<Installation> installations)
        {
            List<Installation> all = this.GetAll();
            all.RemoveAll(installation => this.Contains(installations, installation.InstallationId));
            this.SaveAll(all);
        }

        /// <summary>
        /// Deletes the installations file when it holds no record
        /// </summary>
        internal virtual void ClearIfEmpty()
        {
            if (File.Exists(this.filePath) && this.GetAll().Count == 0)
            {
                File.Delete(this.filePath);
            }
        }

        /// <summary>
        /// Gets the record with the id, or null
        /// </summary>
        /// <param name="installations">Installations</param>
        /// <param name="installationId">Installation id</param>
        /// <returns>Installation</returns>
        internal virtual Installation GetOneById(List<Installation> installations, int installationId)
        {
            return installations.FirstOrDefault(installation => installation.InstallationId == installationId);
        }

        /// <summary>
        /// Gets the ids of the records
        /// </summary>
        /// <param name="installations">Installations</param>
        /// <returns>Installation ids</returns>
        internal virtual List<int> GetAllIds(List<Installation> installations)
        {
            return installations.Select(installation => installation.InstallationId).ToList();
        }

        /// <summary>
        /// Whether a record has the id
        /// </summary>
        /// <param name="installations">Installations</param>
        /// <param name="installationId">Installation id</param>
        /// <returns>True, if one has</returns>
        internal virtual bool Contains(List<Installation> installations, int installationId)
        {
            return this.GetOneById(installations, installationId) != null;
        }

        /// <summary>
        /// Removes the records with the id from the list
        /// </summary>
        /// <param name="installations">Installations</param>
        /// <param name="installationId">Installation id</param>
        internal virtual void RemoveIfContains(List<Installation> installations, int installationId)
        {
            installations.RemoveAll(installation => installation.InstallationId == installationId);
        }

        /// <summary>
        /// An installation belongs to the products that its licence names
        /// </summary>
        /// <param name="installation">Installation</param>
        /// <param name="swIds">SWIDs, or null for every product</param>
        /// <returns>True, if it belongs to one of them</returns>
        private static bool BelongsTo(Installation installation, IEnumerable<string> swIds)
        {
            if (swIds == null)
            {
                return true;
            }

            if (!File.Exists(installation.Path))
            {
                return false;
            }

            XmlDocument license = new XmlDocument();
            license.Load(installation.Path);
            return license.GetElementsByTagName(LicenseHelper.SwidElement).Cast<XmlNode>().Any(swId => swIds.Contains(swId.InnerText));
        }
    }
}
