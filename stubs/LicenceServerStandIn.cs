// Stand-in for the vendor's licence server, which cannot be had here. It answers, on this
// machine, the SOAP 1.1 calls of the library's DataExchangeService client: every licence call is
// refused with the stand-in's own error code, subcode and message, and CheckConnection is answered
// as by a reachable server. Each call it receives is written to its log.
namespace LicenceServer
{
    using System;
    using System.IO;
    using System.Net;
    using System.Security;
    using System.Text;
    using System.Threading;
    using System.Xml;

    public sealed class LicenceServerStandIn : IDisposable
    {
        public const int ErrorCode = 9;

        public const int ErrorSubCode = 901;

        public const string ErrorMessage = "The licence server stand-in refuses every licence call.";

        private readonly HttpListener listener = new HttpListener();

        private readonly TextWriter log;

        /// <summary>
        /// Starts answering at the URL's host and port
        /// </summary>
        public LicenceServerStandIn(string url, TextWriter log)
        {
            this.log = TextWriter.Synchronized(log);
            this.listener.Prefixes.Add(new Uri(url).GetLeftPart(UriPartial.Authority) + "/");
            this.listener.Start();
            new Thread(this.Listen) { IsBackground = true }.Start();
        }

        public static void Main(string[] args)
        {
            using (new LicenceServerStandIn(args[0], Console.Out))
            {
                Console.WriteLine("Licence server stand-in answers at " + args[0]);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Dispose()
        {
            this.listener.Close();
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = this.listener.GetContext();
                }
                catch (Exception)
                {
                    // The listener was closed.
                    return;
                }

                this.Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            XmlDocument request = new XmlDocument();
            request.Load(context.Request.InputStream);
            XmlElement call = (XmlElement)request.SelectSingleNode("/*[local-name()='Envelope']/*[local-name()='Body']/*");
            this.log.WriteLine(call.OuterXml);

            bool reachable = call.LocalName == "CheckConnection";
            string answer = string.Format(
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + "<{0}Response xmlns=\"{1}\"><{0}Result><ResultValue>{2}</ResultValue><ErrorCode>{3}</ErrorCode><ErrorSubCode>{4}</ErrorSubCode><ErrorMessage>{5}</ErrorMessage></{0}Result></{0}Response>"
                + "</soap:Body></soap:Envelope>",
                call.LocalName,
                SecurityElement.Escape(call.NamespaceURI),
                reachable ? "true" : "false",
                reachable ? 0 : ErrorCode,
                reachable ? 0 : ErrorSubCode,
                reachable ? string.Empty : SecurityElement.Escape(ErrorMessage));

            byte[] body = Encoding.UTF8.GetBytes(answer);
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
