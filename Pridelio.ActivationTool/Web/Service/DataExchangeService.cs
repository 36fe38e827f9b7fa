/*
 * Calls the licence server's operations over SOAP 1.1. Each method packs its arguments, in
 * signature order, into an object array. SoapHttpClientProtocol.Invoke serializes that array into
 * a document-style request, sends it to the Url set in the constructor, and blocks until the
 * answer arrives. The first element of the returned array is cast to LicensesResult. Transport and
 * SOAP faults surface as exceptions thrown by Invoke, not as a failed result.
 */
namespace Pridelio.ActivationTool.Web.Service
{
    using System.Web.Services;
    using System.Web.Services.Protocols;

    /// <summary>
    /// SOAP 1.1 client of the licence server's data exchange service
    /// </summary>
    [WebServiceBinding(Name = "DataExchangeServiceSoap", Namespace = DataExchangeService.Namespace)]
    public class DataExchangeService : SoapHttpClientProtocol
    {
        /// <summary>
        /// Namespace of the service's messages
        /// </summary>
        public const string Namespace = "http://tempuri.org/";

        /// <summary>
        /// Creates client of the service at the URL
        /// </summary>
        /// <param name="url">URL</param>
        public DataExchangeService(string url)
        {
            // Url is the only setting the constructor makes, so timeout, credentials and proxy
            // keep the protocol's defaults.
            this.Url = url;
        }

        /// <summary>
        /// Calls Activate
        /// </summary>
        [SoapDocumentMethod(Namespace + "Activate", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
        public LicensesResult Activate(string appId, string licenseType, string license, string cmid)
        {
            // The attribute makes the SOAPAction the namespace followed by Activate. Invoke
            // matches the array to the parameters by position, so the order appId, licenseType,
            // license, cmid must follow the signature. Element 0 is the return value, and there
            // are no out parameters after it.
            return (LicensesResult)this.Invoke("Activate", new object[] { appId, licenseType, license, cmid })[0];
        }

        /// <summary>
        /// Calls Reactivate
        /// </summary>
        [SoapDocumentMethod(Namespace + "Reactivate", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
        public LicensesResult Reactivate(string appId, string licenseType, string license, string cmid)
        {
            // Sends the same four fields as Activate, and only the operation name differs.
            return (LicensesResult)this.Invoke("Reactivate", new object[] { appId, licenseType, license, cmid })[0];
        }

        /// <summary>
        /// Calls GetAll
        /// </summary>
        [SoapDocumentMethod(Namespace + "GetAll", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
        public LicensesResult GetAll(string appId, string licenseType, string cmid, string[] swIds)
        {
            // Carries no licence string; cmid comes before the swIds array.
            return (LicensesResult)this.Invoke("GetAll", new object[] { appId, licenseType, cmid, swIds })[0];
        }

        /// <summary>
        /// Calls GetInstallationId
        /// </summary>
        [SoapDocumentMethod(Namespace + "GetInstallationId", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
        public LicensesResult GetInstallationId(string appId, string licenseType, string license, string cmid)
        {
            // Has the same four-field shape as Activate, under its own operation name.
            return (LicensesResult)this.Invoke("GetInstallationId", new object[] { appId, licenseType, license, cmid })[0];
        }

        /// <summary>
        /// Calls Bind
        /// </summary>
        [SoapDocumentMethod(Namespace + "Bind", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
        public LicensesResult Bind(string appId, string licenseType, string boundAppId, string cmid, int installationId, string[] swIds)
        {
            // installationId is boxed into the array, and all six values must stay in signature
            // order.
            return (LicensesResult)this.Invoke("Bind", new object[] { appId, licenseType, boundAppId, cmid, installationId, swIds })[0];
        }

        /// <summary>
        /// Calls Cancel
        /// </summary>
        [SoapDocumentMethod(Namespace + "Cancel", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
        public LicensesResult Cancel(string appId, string licenseType, string license, string cmid)
        {
            // Cancels the single licence it is given.
            return (LicensesResult)this.Invoke("Cancel", new object[] { appId, licenseType, license, cmid })[0];
        }

        /// <summary>
        /// Calls CancelAll
        /// </summary>
        [SoapDocumentMethod(Namespace + "CancelAll", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
        public LicensesResult CancelAll(string appId, string licenseType, string cmid, string[] swIds)
        {
            // Takes swIds instead of a licence, like GetAll.
            return (LicensesResult)this.Invoke("CancelAll", new object[] { appId, licenseType, cmid, swIds })[0];
        }

        /// <summary>
        /// Calls CheckConnection
        /// </summary>
        [SoapDocumentMethod(Namespace + "CheckConnection", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
        public LicensesResult CheckConnection(string appId, string licenseType)
        {
            // Sends only the two identifying fields.
            return (LicensesResult)this.Invoke("CheckConnection", new object[] { appId, licenseType })[0];
        }
    }
}
