using System.Net;
using System.Net.Sockets;

namespace BackEnd.Tests
{
    /// <summary>A port on 127.0.0.1 that nothing listens on, for a server a test starts or a closed port.</summary>
    internal static class Loopback
    {
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
