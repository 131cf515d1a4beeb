/*
 * Exercises the serial and TCP drivers for a bike and a treadmill, plus a few dot calculations,
 * with no real machine. FakeMachine listens on a loopback address. It treats a first byte from
 * 0x80 up as a treadmill code and everything else as carriage-return-ended bike lines, which it
 * records for the tests to inspect. ClosedPort supplies a port that was just freed, so nothing
 * answers there, and the serial tests use a device path that does not exist. Tests that install a
 * dot call OnInstall first and OnClose last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BeldaLix;
using Fixture;
using Xunit;

namespace RunnerConnect.Tests
{
    /// <summary>
    /// The machine drivers and their protocols. A loopback TCP listener plays the machine where one
    /// is needed; serial cases use a port that does not exist. Calls on a driver are made under
    /// its Variables lock, which its own tick holds while it polls, as the dot's thread would.
    /// </summary>
    public class DeviceTests
    {
        const string Ip = "127.0.0.63";
        const string MissingPort = "/dev/ttyMISSING63";

        /// <summary>
        /// Answers the bike's line commands from BikeReplies (nothing for W, S, F), and each
        /// treadmill code with the code plus 0x10 and the model "0001". The time reply comes in
        /// two packets.
        /// </summary>
        sealed class FakeMachine : IDisposable
        {
            /// <summary>
            /// Each entry lists the pieces sent back for one command. The xT reply is split in two,
            /// so a reader must join packets to get the whole line.
            /// </summary>
            static readonly Dictionary<string, string[]> BikeReplies = new Dictionary<string, string[]>
            {
                { "I", new[] { "R 1\r" } }, { "xT", new[] { "T00", "12\r" } }, { "xD", new[] { "D0000\r" } },
                { "xC", new[] { "C000\r" } }, { "B", new[] { "B 050\r" } }, { "D", new[] { "n 50\r" } }, { "H", new[] { "H 80\r" } },
            };
            readonly TcpListener listener;
            /// <summary>
            /// These are the bike lines received, in order, shared between serving threads and
            /// tests, so they are only touched under their own lock.
            /// </summary>
            readonly List<string> commands = new List<string>();

            /// <summary>
            /// With port 0 the system picks a free port, which this reads back after Start.
            /// </summary>
            public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

            /// <summary>
            /// The array copy is taken under the lock, so a caller can enumerate it while serving
            /// threads keep adding.
            /// </summary>
            public string[] BikeCommands { get { lock (commands) return commands.ToArray(); } }

            public FakeMachine(int port = 0)
            {
                listener = new TcpListener(IPAddress.Parse(Ip), port);
                listener.Start();
                // The accept loop runs on a background thread. Stop in Dispose makes AcceptSocket
                // throw, and the empty catch then ends the loop.
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            Socket client = listener.AcceptSocket();
                            // NoDelay sends each small reply piece at once instead of merging
                            // them, which keeps the pieces of the two-packet reply apart.
                            client.NoDelay = true;
                            new Thread(() => Serve(client)) { IsBackground = true }.Start();
                        }
                    }
                    catch { }
                }) { IsBackground = true }.Start();
            }

            void Serve(Socket client)
            {
                byte[] buf = new byte[256];
                int n;
                try
                {
                    // Receive returns 0 when the client closes, which ends this thread's loop.
                    while ((n = client.Receive(buf)) > 0)
                    {
                        IEnumerable<string> reply;
                        // The treadmill reply is the code byte plus 0x10 followed by the model.
                        // Code page 28591 maps each byte value 0 to 255 to one character, so that
                        // byte survives the trip through a string.
                        if (buf[0] >= 0x80)
                            reply = new[] { Encoding.GetEncoding(28591).GetString(new byte[] { (byte)(buf[0] + 0x10) }) + "0001" };
                        else
                        {
                            // One receive may hold several bike commands. Splitting on CR
                            // separates them, and dropping empty entries skips the final
                            // terminator.
                            string[] lines = Encoding.ASCII.GetString(buf, 0, n).Split(new[] { '\r' }, StringSplitOptions.RemoveEmptyEntries);
                            lock (commands) commands.AddRange(lines);
                            // Commands without an entry, such as W, S and F, are recorded but get
                            // no reply.
                            reply = lines.Where(BikeReplies.ContainsKey).SelectMany(c => BikeReplies[c]);
                        }
                        foreach (string piece in reply)
                        {
                            client.Send(Encoding.GetEncoding(28591).GetBytes(piece));
                            // The 100 ms pause between pieces makes them arrive as separate
                            // packets.
                            Thread.Sleep(100);
                        }
                    }
                }
                catch { }
            }

            public void Dispose() { listener.Stop(); }
        }

        /// <summary>
        /// Lets a test call RecalcTimeEsercizio on a dot of its own.
        /// </summary>
        class TimeDot : RunnerDotBase
        {
            public TimeDot() : base("TIME63") { }
            public void Recalc() { RecalcTimeEsercizio(); }
        }

        /// <summary>
        /// Binds port 0, reads the port that was given, and stops at once, so the port is free and
        /// nothing listens on it.
        /// </summary>
        static int ClosedPort()
        {
            TcpListener l = new TcpListener(IPAddress.Parse(Ip), 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void SerialBikeCommandOnAMissingPortReportsFailure()
        {
            // ComName names a port that does not exist, so the watt command cannot be sent and
            // returns false.
            ProtocolErgoline bike = new ProtocolErgoline { ComName = MissingPort, ComBaudRate = 4800, ComDataBits = 8, ComParity = Parity.None, ComStopBits = StopBits.One };
            Assert.False(bike.IC_TrasmittWatt(50));
        }

        [Fact]
        public void SerialTreadmillOnAMissingPortIsNotConnected()
        {
            ProtocolTrackMaster belt = new ProtocolTrackMaster { ComName = MissingPort, ComBaudRate = 4800, ComDataBits = 8, ComParity = Parity.None, ComStopBits = StopBits.One };
            // Opening fails without an exception reaching the test, and IsConnected stays false.
            belt.OpenComPort();
            Assert.False(belt.IsConnected);
        }

        [Fact]
        public void TcpMachinesThatAreOffAreNotConnected()
        {
            int port = ClosedPort();
            // Nothing listens on the freed port, so neither driver connects.
            Assert.False(new ProtocolErgolineTCP(Ip, port).IsConnected);
            Assert.False(new ProtocolTrackMasterTCP(Ip, port).IsConnected);
        }

        [Fact]
        public void TcpBikeCommandWhileTheLinkIsDownReportsFailure()
        {
            ProtocolErgolineTCP bike = new ProtocolErgolineTCP(Ip, ClosedPort());
            // Commands on a driver with no link return false instead of throwing.
            Assert.False(bike.IC_StartExWithFC());
            Assert.False(bike.IC_TrasmittWatt(50));
        }

        [Fact]
        public void TcpMachinesAreReachedOnTheGivenPort()
        {
            using (FakeMachine machine = new FakeMachine())
            {
                Assert.Equal("R 1", new ProtocolErgolineTCP(Ip, machine.Port).IsErgoLineTCP());
                Assert.Equal("0001", new ProtocolTrackMasterTCP(Ip, machine.Port).IsTrackMasterTCP());
            }
        }

        [Fact]
        public void TcpTreadmillMadeFromASocketAndAnEndpointReachesTheMachine()
        {
            using (FakeMachine machine = new FakeMachine())
            {
                Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // The driver gets an unconnected socket plus the endpoint, and reaches the machine
                // through them.
                ProtocolTrackMasterTCP belt = new ProtocolTrackMasterTCP(socket, new IPEndPoint(IPAddress.Parse(Ip), machine.Port));
                Assert.Equal("0001", belt.IsTrackMasterTCP());
            }
        }

        [Fact]
        public void TcpBikeReplyInTwoPacketsIsReadWhole()
        {
            // The xT reply arrives as T00 and then 12. The result 0012 is right only if both
            // pieces are joined into T0012 before the T is dropped.
            using (FakeMachine machine = new FakeMachine())
                Assert.Equal("0012", new ProtocolErgolineTCP(Ip, machine.Port).StateReq_Time());
        }

        [Fact]
        public void TcpTreadmillSpeedAndElevationAcknowledgedReportSuccess()
        {
            using (FakeMachine machine = new FakeMachine())
            {
                ProtocolTrackMasterTCP belt = new ProtocolTrackMasterTCP(Ip, machine.Port);
                // 0 is returned once the acknowledgment, the code plus 0x10, has come back.
                Assert.Equal(0, belt.IC_SetSpeed(45));
                Assert.Equal(0, belt.IC_SetElevation(30));
            }
        }

        [Fact]
        public void TcpBikeResumedAfterALoadChangeKeepsTheNewLoad()
        {
            Files.Reset();
            // The dot's constructor takes no port, so the fake listens on the fixed port 3000.
            using (FakeMachine machine = new FakeMachine(3000))
            {
                RunnerDotErgolineTCP bike = new RunnerDotErgolineTCP("TCP:" + Ip, "R 1", 25, 400);
                bike.OnInstall();
                try
                {
                    // Holding the Variables lock keeps the dot's tick from running between these
                    // calls: load 50, start, pause, load 80, resume.
                    lock (bike.Variables)
                    {
                        bike.OnSetWatt(50);
                        bike.OnStartTest();
                        bike.OnPauseTest();
                        bike.OnSetWatt(80);
                        bike.OnStartTest();
                    }
                    // Resuming must send the new load W080, not the 50 set before the pause.
                    Assert.True(SpinWait.SpinUntil(() => machine.BikeCommands.Contains("W080"), 5000), "the resume load was not sent");
                    // The tick sends the load again every 5 s while the test runs.
                    Func<string[]> after = () => machine.BikeCommands.SkipWhile(c => c != "W080").Skip(1).Where(c => c.StartsWith("W")).ToArray();
                    // 10 s covers the 5 s repeat with margin.
                    Assert.True(SpinWait.SpinUntil(() => after().Length > 0, 10000), "the load was not sent again");
                    Assert.Equal("W080", after()[0]);
                }
                finally
                {
                    lock (bike.Variables) bike.OnUninstall();
                    bike.OnClose();
                }
            }
        }

        [Fact]
        public void TreadmillStepWithAPositiveDeltaStaysWithinTheMaxima()
        {
            Files.Reset();
            // speedMax 10.0 km/h and elevationMax 15 %, in tenths; neither machine is there.
            foreach (RunnerDotBase belt in new RunnerDotBase[] { new RunnerDotTrackMaster(MissingPort, "RUN", 4800, 100, 0, 150), new RunnerDotTrackMasterTCP("TCP:" + Ip, "RUN", 100, 0, 150) })
            {
                belt.OnInstall();
                lock (belt.Variables)
                {
                    belt.OnStartTest();
                    // DeltaExSet 20 % raises 9.5 km/h to 11.4 and 14 % to 16.8. Both exceed the
                    // maxima, so the values are capped at SpeedSet 100 and ElevationSet 150.
                    belt.WriteVariable("DeltaExSet", "20");
                    belt.WriteVariable("Beep", "");
                    belt.OnSetTestStep(0, 9.5, 14);
                }
                Assert.Equal("100", belt.ReadVariable("SpeedSet"));
                Assert.Equal("150", belt.ReadVariable("ElevationSet"));
                belt.OnClose();
            }
        }

        [Fact]
        public void DemoTreadmillRestartedAfterAStopCountsDistanceFromZero()
        {
            Files.Reset();
            RunnerDotTrackMasterDemo belt = new RunnerDotTrackMasterDemo("DEMO63", "9", 250, 0, 150);
            belt.OnInstall();
            belt.Variables.Add("TestName", "Short Treadmill");
            lock (belt.Variables)
            {
                // SpeedSet 60 makes the demo belt move once the test starts.
                belt.WriteVariable("SpeedSet", "60");
                belt.OnStartTest();
            }
            // Distance moves away from 000 and empty once the belt has run.
            Assert.True(SpinWait.SpinUntil(() => belt.ReadVariable("Distance") != "000" && belt.ReadVariable("Distance") != "", 5000), "no distance run");
            lock (belt.Variables)
            {
                belt.OnStopTest();
                belt.OnStartTest();
                // The marker - shows when the demo next writes Distance.
                belt.WriteVariable("Distance", "-");
            }
            // The belt stands (SpeedSet is 0 after the stop), so the new test's distance is 0,
            // which the demo writes as "".
            Assert.True(SpinWait.SpinUntil(() => belt.ReadVariable("Distance") != "-", 5000), "no distance written");
            Assert.Equal("", belt.ReadVariable("Distance"));
            belt.OnClose();
        }

        [Fact]
        public void ExerciseTimeCountsWholeSecondsBetweenTwoReadings()
        {
            Files.Reset();
            TimeDot dot = new TimeDot();
            dot.OnInstall();
            // The last reading is set 3 s back, so the recalculation counts 3 whole seconds.
            dot.LastReadExTime = DateTime.Now.AddSeconds(-3);
            dot.Recalc();
            Assert.Equal("3", dot.ReadVariable("TimeSecReg"));
            dot.OnClose();
        }

        [Fact]
        public void CsvExportWritesTheLastSample()
        {
            Files.Reset();
            TimeDot dot = new TimeDot();
            dot.OnInstall();
            dot.Variables.Add("PatientID", "0063");
            dot.Variables.Add("PatientName", "Verdi");
            foreach (string key in new[] { "TimeSecReg", "Bpm" })
            {
                // Each measure gets three samples one second apart: TimeSecReg runs 0 to 2 and Bpm
                // runs 80 to 82.
                dot.Log[key] = new Measure(key, "sec");
                for (int s = 0; s < 3; s++)
                    dot.Log[key].Values.add(new Sample(DateTime.Now.AddSeconds(s), key == "Bpm" ? 80 + s : s));
            }
            dot.ExportCSV();
            dot.OnClose();
            // The export lands under TestCSV in a folder named ID-name that holds a single csv
            // file.
            string[] lines = File.ReadAllLines(Directory.GetFiles(Files.PathOf(Path.Combine("TestCSV", "0063-Verdi")), "*.csv").Single());
            // The Time column is located by its header in the first line. Data rows start on the
            // third line and show the seconds as h:m:s without padding.
            int time = Array.IndexOf(lines[0].Split(';'), "Time");
            Assert.Equal(new[] { "0:0:0", "0:0:1", "0:0:2" }, lines.Skip(2).Select(l => l.Split(';')[time]));
        }
    }
}
