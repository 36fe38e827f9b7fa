namespace Pridelio.Shared
{
    using System.IO;
    using System.Security.Cryptography;
    using System.Security.Cryptography.Xml;
    using System.Xml;

    /// <summary>
    /// Encrypts request files for the vendor and checks the vendor's signature on licences, both
    /// with the vendor's public RSA key
    /// </summary>
    public class XmlRsaManager
    {
        /// <summary>
        /// Name under which the encrypted session key names the vendor's key
        /// </summary>
        public const string KeyName = "VendorKey";

        /// <summary>
        /// Vendor's key
        /// </summary>
        private readonly RSA rsa;

        /// <summary>
        /// Creates instance of manager
        /// </summary>
        /// <param name="publicKeyXml">The vendor's public key as RSAKeyValue XML</param>
        public XmlRsaManager(string publicKeyXml)
        {
            this.rsa = RSA.Create();
            this.rsa.FromXmlString(publicKeyXml);
        }

        /// <summary>
        /// Encrypts the document's root element with a new AES session key, which only the vendor's
        /// private key can recover, and writes the document to the stream
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="output">Output</param>
        public void Encrypt(XmlDocument document, Stream output)
        {
            using (Aes sessionKey = Aes.Create())
            {
                EncryptedKey encryptedKey = new EncryptedKey
                {
                    CipherData = new CipherData(EncryptedXml.EncryptKey(sessionKey.Key, this.rsa, true)),
                    EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl)
                };
                encryptedKey.KeyInfo.AddClause(new KeyInfoName(KeyName));

                EncryptedData encryptedData = new EncryptedData
                {
                    Type = EncryptedXml.XmlEncElementUrl,
                    EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncAES256Url)
                };
                encryptedData.KeyInfo.AddClause(new KeyInfoEncryptedKey(encryptedKey));
                encryptedData.CipherData.CipherValue = new EncryptedXml().EncryptData(document.DocumentElement, sessionKey, false);

                EncryptedXml.ReplaceElement(document.DocumentElement, encryptedData, false);
            }

            document.Save(output);
        }

        /// <summary>
        /// Checks the document's one enveloped signature against the vendor's key
        /// </summary>
        /// <param name="document">Document</param>
        /// <returns>True, if the signature checks</returns>
        public bool IsSignatureValid(XmlDocument document)
        {
            XmlNodeList signatures = document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (signatures.Count != 1)
            {
                return false;
            }

            SignedXml signedXml = new SignedXml(document);
            signedXml.LoadXml((XmlElement)signatures[0]);
            return signedXml.CheckSignature(this.rsa);
        }
    }
}
