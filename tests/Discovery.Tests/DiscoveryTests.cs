/*
 * Runs the bike and treadmill discovery forms against simulated machines and checks the text file
 * each one writes. It also checks the file helpers and the TrackMaster TCP class in both
 * assemblies. The extern alias tells apart the treadmill assembly's types, such as
 * Norrozo.FilesManagement, from the same-named types in the bike build. Scan clears old output,
 * starts two SimulatedMachine instances and runs the form on its own STA thread. It waits up to 60
 * s for that thread, stops the machines in finally, and only then reads the result. The
 * TrackMaster tests talk to a small TcpListener fake built by Treadmill, and stopping that
 * listener ends its serving thread.
 */
extern alias treadmill;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using MachineSimulator;
using Xunit;
using TrackMaster = treadmill::BeldaLix.ProtocolTrackMasterTCP;

namespace Discovery.Tests
{
    /// <summary>
    /// Scans 127.0.0.1 .. 127.0.0.5 through each program's form, with simulated machines on
    /// 127.0.0.2 (known code) and 127.0.0.3 (unknown code) only. One class, so the scans never overlap.
    /// </summary>
    public class DiscoveryTests
    {
        [Fact]
        public void BikeScanWritesFoundBikes()
        {
            string found = Scan(() => new DiscoveryBikeTcp.frmDiscoveryBikeTcp(), "TcpBike.txt", "bike", "R 5", "R 9", "127.0.0.1", "127.0.0.5");
            Assert.Equal("TCP:127.0.0.2;Bike;MoviBras;4800;\nTCP:127.0.0.3;Bike;R 9;4800;\n", found);
        }

        [Fact]
        public void BikeReversedRangeFindsNothing()
        {
            // The range runs from .5 down to .1, so no address is probed. The form still writes
            // the file, because ReadAllText in Scan would throw if the file were missing.
            string found = Scan(() => new DiscoveryBikeTcp.frmDiscoveryBikeTcp(), "TcpBike.txt", "bike", "R 5", "R 9", "127.0.0.5", "127.0.0.1");
            Assert.Equal("", found);
        }

        [Fact]
        public void ReplyInTwoSegmentsIsReadWhole()
        {
            // With split set, each machine sends its reply in two segments. The expected text
            // matches the unsplit scan, so the reader must join both segments before parsing.
            string found = Scan(() => new DiscoveryBikeTcp.frmDiscoveryBikeTcp(), "TcpBike.txt", "bike", "R 5", "R 9", "127.0.0.1", "127.0.0.5", true);
            Assert.Equal("TCP:127.0.0.2;Bike;MoviBras;4800;\nTCP:127.0.0.3;Bike;R 9;4800;\n", found);
            // For the treadmill, code "7" maps to RUN-7410-R, and the unknown code "99" is written
            // as it arrived.
            found = Scan(() => new treadmill::DiscoveryTreadmillTCP.frmDiscoveryTreadmillTcp(), "TcpTreadMill.txt", "treadmill", "7", "99", "127.0.0.1", "127.0.0.5", true);
            Assert.Equal("TCP:127.0.0.2;Treadmill;RUN-7410-R;4800;\nTCP:127.0.0.3;Treadmill;99;4800;\n", found);
        }

        [Fact]
        public void BikeInvalidAddressFindsNothing()
        {
            Assert.Equal("", Scan(() => new DiscoveryBikeTcp.frmDiscoveryBikeTcp(), "TcpBike.txt", "bike", "R 5", "R 9", "127.0.0.255", "127.0.0.256"));
            Assert.Equal("", Scan(() => new DiscoveryBikeTcp.frmDiscoveryBikeTcp(), "TcpBike.txt", "bike", "R 5", "R 9", "127.0.x.1", "127.0.x.5"));
        }

        [Fact]
        public void TreadmillReversedOrInvalidRangeFindsNothing()
        {
            // These are the same reversed and out-of-range cases as for the bike, but through the
            // treadmill form and its own output file.
            Assert.Equal("", Scan(() => new treadmill::DiscoveryTreadmillTCP.frmDiscoveryTreadmillTcp(), "TcpTreadMill.txt", "treadmill", "7", "99", "127.0.0.5", "127.0.0.1"));
            Assert.Equal("", Scan(() => new treadmill::DiscoveryTreadmillTCP.frmDiscoveryTreadmillTcp(), "TcpTreadMill.txt", "treadmill", "7", "99", "127.0.0.255", "127.0.0.256"));
        }

        [Fact]
        public void TreadmillScanWritesFoundTreadmills()
        {
            string found = Scan(() => new treadmill::DiscoveryTreadmillTCP.frmDiscoveryTreadmillTcp(), "TcpTreadMill.txt", "treadmill", "7", "99", "127.0.0.1", "127.0.0.5");
            Assert.Equal("TCP:127.0.0.2;Treadmill;RUN-7410-R;4800;\nTCP:127.0.0.3;Treadmill;99;4800;\n", found);
        }

        /// <summary>
        /// Shows the form (its Load writes MachinesList.txt), types the range, presses the button
        /// and returns the file it wrote beside MainModule.
        /// </summary>
        private static string Scan(Func<Form> newForm, string file, string kind, string code2, string code3, string from, string to, bool split = false)
        {
            // Output files are looked for in the folder of the process's main executable, since
            // that is where the form writes them.
            string folder = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            string path = Path.Combine(folder, file);
            // Clearing old output first means the final read sees only this scan, so a file left
            // by an earlier test cannot pass. File.Delete does not throw when the file is absent.
            File.Delete(path);
            File.Delete(Path.Combine(folder, "MachinesList.txt"));
            SimulatedMachine m2 = new SimulatedMachine("127.0.0.2", kind, code2);
            SimulatedMachine m3 = new SimulatedMachine("127.0.0.3", kind, code3);
            // The chained assignment gives both machines the same reply mode.
            m2.SplitReply = m3.SplitReply = split;
            m2.Start();
            m3.Start();
            try
            {
                Exception error = null;
                // WinForms controls need an STA thread with no other form running on it.
                // PerformClick raises Click on this thread before it returns, so the thread ends
                // once the scan handler has finished and the form is disposed.
                Thread ui = new Thread(() =>
                {
                    try
                    {
                        using (Form form = newForm())
                        {
                            form.Show();
                            form.Controls["txtStart"].Text = from;
                            form.Controls["txtStop"].Text = to;
                            ((Button)form.Controls["btnStart"]).PerformClick();
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception on this thread would not fail the test by itself. It is
                        // stored here and surfaced by Assert.Null after the Join.
                        error = e;
                    }
                });
                // As a background thread, a hung form cannot keep the test process alive after the
                // Join times out.
                ui.IsBackground = true;
                ui.SetApartmentState(ApartmentState.STA);
                ui.Start();
                // Join returns false if the thread is still running after 60 s. That turns a stuck
                // scan into a failure instead of a hang.
                Assert.True(ui.Join(TimeSpan.FromSeconds(60)), "the scan did not end within 60 s");
                Assert.Null(error);
            }
            finally
            {
                m2.Stop();
                m3.Stop();
            }
            return File.ReadAllText(path);
        }

        [Fact]
        public void FilesAreReadBackAsWritten()
        {
            string path = Path.Combine(Path.GetTempPath(), "discovery-files.txt");
            // The text mixes an accented letter, '+' and ';'. Writing it and reading it back
            // through each assembly's helpers must return it unchanged, and both assemblies reuse
            // the same temp path.
            string text = "Bike;R+1;Però;0;600;\n";
            Norrozo.FilesManagement.WriteContentAsFile(path, text);
            Assert.Equal(text, Norrozo.FilesManagement.ContentOfFile(path));
            treadmill::Norrozo.FilesManagement.WriteContentAsFile(path, text);
            Assert.Equal(text, treadmill::Norrozo.FilesManagement.ContentOfFile(path));
        }

        [Fact]
        public void BinaryReadLeavesTheFileFree()
        {
            string path = Path.Combine(Path.GetTempPath(), "discovery-binary.bin");
            // Each WriteAllText after a read succeeds only if the previous BinaryContentOfFile
            // call released the file. The last write checks the release done by the treadmill
            // copy.
            File.WriteAllText(path, "abc");
            Assert.Equal(3, Norrozo.FilesManagement.BinaryContentOfFile(path).Length);
            File.WriteAllText(path, "abcd");
            Assert.Equal(4, treadmill::Norrozo.FilesManagement.BinaryContentOfFile(path).Length);
            File.WriteAllText(path, "abcde");
        }

        [Fact]
        public void TrackMasterConnectsToTheGivenEndpoint()
        {
            TcpListener device = Treadmill("127.0.0.4", 3001);
            try
            {
                // The address and port constructor opens its own connection. The fake replies with
                // a status byte followed by "0007", and IsTrackMasterTCP must return that "0007".
                TrackMaster byAddress = new TrackMaster("127.0.0.4", 3001);
                Assert.Equal("0007", byAddress.IsTrackMasterTCP());
                // The fake serves one connection at a time, so this socket is closed before the
                // second constructor connects.
                byAddress.CloseSocketTCP();
                // The second constructor takes an unconnected socket plus an endpoint and must
                // reach the same device.
                TrackMaster bySocket = new TrackMaster(new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp), new IPEndPoint(IPAddress.Parse("127.0.0.4"), 3001));
                Assert.Equal("0007", bySocket.IsTrackMasterTCP());
                bySocket.CloseSocketTCP();
            }
            finally
            {
                device.Stop();
            }
        }

        [Fact]
        public void TrackMasterNotConnectedWhenNothingListens()
        {
            // Nothing listens on port 3002, so the connection fails. The constructor must report
            // this through IsConnected rather than by throwing.
            Assert.False(new TrackMaster("127.0.0.4", 3002).IsConnected);
        }

        [Fact]
        public void TrackMasterSpeedAndElevationReportTheAcknowledge()
        {
            TcpListener device = Treadmill("127.0.0.4", 3000);
            try
            {
                TrackMaster tappeto = new TrackMaster("127.0.0.4", 3000);
                // Both commands must return 0x00 when the fake acknowledges them.
                Assert.Equal(0x00, tappeto.IC_SetSpeed(45));
                Assert.Equal(0x00, tappeto.IC_SetElevation(20));
                tappeto.CloseSocketTCP();
            }
            finally
            {
                device.Stop();
            }
        }

        /// <summary>
        /// A treadmill on ip:port that answers every frame with its status byte (opcode + 0x10)
        /// and "0007", one connection at a time.
        /// </summary>
        private static TcpListener Treadmill(string ip, int port)
        {
            // The listener binds to one loopback address, not to all of them, so it does not clash
            // with the simulated machines on other 127.0.0.x addresses.
            TcpListener listener = new TcpListener(IPAddress.Parse(ip), port);
            listener.Start();
            Thread serve = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        // AcceptSocket blocks until a client connects. The using block closes the
                        // socket once Receive returns 0, meaning the client closed, and then the
                        // loop accepts the next client.
                        using (Socket client = listener.AcceptSocket())
                        {
                            byte[] buf = new byte[16];
                            while (client.Receive(buf) > 0)
                            {
                                // Only the first byte of each received chunk is used. For example,
                                // opcode 0x41 gets 0x51 followed by '0','0','0','7'. The byte cast
                                // wraps values above 0xFF, so 0xF5 becomes 0x05.
                                client.Send(new byte[] { (byte)(buf[0] + 0x10), (byte)'0', (byte)'0', (byte)'0', (byte)'7' });
                            }
                        }
                    }
                }
                catch
                {
                    // Stop closed the listener.
                }
            });
            // A background thread stuck in AcceptSocket does not keep the process from exiting.
            serve.IsBackground = true;
            serve.Start();
            return listener;
        }
    }
}
