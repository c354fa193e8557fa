/*
 * Finds a free loopback port by binding to port 0, reading the port the OS assigned, releasing it
 * and returning the number as text.
 */
using System.Net;
using System.Net.Sockets;

namespace PrileTor.Tests
{
    public static class Loopback
    {
        public static string FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port.ToString();
        }
    }
}
