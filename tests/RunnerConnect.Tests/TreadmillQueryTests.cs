/*
 * Plays a treadmill over a loopback TCP connection and checks that IsTreadTCP reads its model from
 * the answer to the model query. The machine side runs as a task that accepts one client, expects
 * the query byte and sends the reply. It then waits for the query side to close.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Fixture;
using Xunit;

namespace RunnerConnect.Tests
{
    public class TreadmillQueryTests
    {
        /// <summary>
        /// A treadmill that answers the model query (0xC8) with 0xD8 and four characters is
        /// reported with those characters as its model.
        /// </summary>
        [Fact]
        public void TreadmillAnsweringTheModelQueryGivesItsModel()
        {
            Files.Reset();
            // Port 0 lets the system pick a free port, which the client reads back from
            // LocalEndpoint.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task machine = Task.Run(() =>
            {
                using (TcpClient c = listener.AcceptTcpClient())
                {
                    NetworkStream s = c.GetStream();
                    Assert.Equal(0xC8, s.ReadByte());
                    s.Write(new byte[] { 0xD8, (byte)'7', (byte)'4', (byte)'1', (byte)'0' }, 0, 5);
                    // Blocks until the client disposes its end, so the reply is never cut off by
                    // this side closing first.
                    s.ReadByte();   // until the query side closes
                }
            });
            string model = null;
            App.Run(app =>
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                    // IsTreadTCP is called directly on the UI thread, not through a page command.
                    model = app.Form.IsTreadTCP(client.GetStream());
                }
            });
            listener.Stop();
            // Waiting for the task also surfaces the task's failed Assert on the query byte, if
            // any.
            Assert.True(machine.Wait(5000), "the machine side did not end");
            Assert.Equal("7410", model);
        }
    }
}
