/*
 * Checks that TelnetClient returns a two-line reply sent in one TCP write in full, from both the
 * blocking and the async read.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace ObreRel.Tests;

public class TelnetClientTests
{
    [Fact]
    public async Task EveryLineOfAReplySentInOnePacketIsRead()
    {
        // Port 0 lets the system pick a free port, which the client then reads back.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var client = new TelnetClient();
        client.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
        using var device = listener.AcceptTcpClient();
        // Only one connection is needed, so the listener stops once it has accepted it.
        listener.Stop();
        const string reply = "127.0.0.1\r\n>\r\n";

        device.GetStream().Write(Encoding.ASCII.GetBytes(reply));
        Assert.Equal(reply, client.ReadResponse(300));

        device.GetStream().Write(Encoding.ASCII.GetBytes(reply));
        Assert.Equal(reply, await client.ReadResponseAsync(300));
        client.Disconnect();
    }
}
