/*
 * Hosts PronounceService over net.tcp at the ServiceAddress setting until standard input ends,
 * then disposes the host.
 */
using System;
using System.Configuration;
using System.ServiceModel;
using Pronounce;

internal static class Program
{
    private static void Main()
    {
        using (ServiceHost host = Open())
        {
            Console.WriteLine("Listening on " + host.Description.Endpoints[0].Address + " for Pronounce.IPronounceSvc; runs until standard input ends.");
            // Blocks until input closes, and returns at once on empty redirected input.
            Console.In.ReadToEnd();
        }
    }

    /// <summary>
    /// Opens the service on the net.tcp address that the settings name.
    /// </summary>
    internal static ServiceHost Open()
    {
        ServiceHost host = new ServiceHost(typeof(PronounceService));
        host.AddServiceEndpoint(typeof(IPronounceSvc), new NetTcpBinding(SecurityMode.None), ConfigurationManager.AppSettings["ServiceAddress"]);
        host.Open();
        return host;
    }
}
