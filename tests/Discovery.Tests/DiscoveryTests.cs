using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using MachineSimulator;
using Xunit;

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
            string found = Scan(() => new DiscoveryBikeTcp.frmDiscoveryBikeTcp(), "TcpBike.txt", "bike", "R 5", "R 9", "127.0.0.5", "127.0.0.1");
            Assert.Equal("", found);
        }

        [Fact]
        public void TreadmillScanWritesFoundTreadmills()
        {
            string found = Scan(() => new DiscoveryTreadmillTCP.frmDiscoveryTreadmillTcp(), "TcpTreadMill.txt", "treadmill", "7", "99", "127.0.0.1", "127.0.0.5");
            Assert.Equal("TCP:127.0.0.2;Treadmill;RUN-7410-R;4800;\nTCP:127.0.0.3;Treadmill;99;4800;\n", found);
        }

        /// <summary>
        /// Shows the form (its Load writes MachinesList.txt), types the range, presses the button
        /// and returns the file it wrote beside MainModule.
        /// </summary>
        private static string Scan(Func<Form> newForm, string file, string kind, string code2, string code3, string from, string to)
        {
            string folder = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            string path = Path.Combine(folder, file);
            File.Delete(path);
            File.Delete(Path.Combine(folder, "MachinesList.txt"));
            SimulatedMachine m2 = new SimulatedMachine("127.0.0.2", kind, code2);
            SimulatedMachine m3 = new SimulatedMachine("127.0.0.3", kind, code3);
            m2.Start();
            m3.Start();
            try
            {
                Exception error = null;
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
                        error = e;
                    }
                });
                ui.IsBackground = true;
                ui.SetApartmentState(ApartmentState.STA);
                ui.Start();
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
    }
}
