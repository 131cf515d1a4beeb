using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Fixture;
using Xunit;

namespace RunnerConnect.Tests
{
    public class TestRunTests
    {
        [Fact]
        public void ProtocolRunsOnTreadmillAndBikeThenStopsWithSummaryAndCsv()
        {
            Files.Reset();
            App.Run(app =>
            {
                app.AssignPatient("COM1", "0001");
                app.AssignPatient("COM2", "0002");
                app.StartTest("COM1", "Short Treadmill");
                app.StartTest("COM2", "Short Bike");

                // 2.5 km/h 0 % for 3 s, then 4.5 km/h 3 % for 6 s; the bike 40 W, then 80 W, 3 s each.
                app.PumpUntil(() => app.Var("COM1", "SpeedSet") == "25" && app.Var("COM1", "ElevationSet") == "0", 10000, "treadmill step 0 not applied");
                app.PumpUntil(() => app.Var("COM2", "WattSet") == "40", 10000, "bike step 0 not applied");
                app.PumpUntil(() => app.Var("COM1", "SpeedSet") == "45" && app.Var("COM1", "ElevationSet") == "30", 15000, "treadmill step 1 not applied");
                app.PumpUntil(() => app.Var("COM2", "WattSet") == "80", 15000, "bike step 1 not applied");

                // A stopping driver writes Started before the summary.
                app.PumpUntil(() => new[] { "COM1", "COM2" }.All(m => app.Var(m, "Started") == "0" && app.Var(m, "RiepilogoEx") != ""), 20000, "the tests did not stop at their end");
                foreach (string m in new[] { "COM1", "COM2" })
                {
                    string summary = app.Var(m, "RiepilogoEx");
                    Assert.Contains("Bpm", summary);
                    app.PumpUntil(() => app.Page.PageShapes.FindName("exgraph" + m).Text == summary, 10000, "the summary did not replace the test map on " + m);
                }

                foreach (string folder in new[] { "0001-Rossi", "0002-Bianchi" })
                {
                    string[] csv = Directory.GetFiles(Files.PathOf(Path.Combine("TestCSV", folder)), "*.csv");
                    Assert.Single(csv);
                    string[] lines = File.ReadAllLines(csv[0]);
                    // After the names and units lines, a row a sample from 0:0:0, its time rising (a
                    // busy machine may log a sample a second late).
                    string[] header = lines[0].Split(';');
                    string[][] rows = lines.Skip(2).Select(l => l.Split(';')).ToArray();
                    Func<string, string[]> column = name => rows.Select(r => r[Array.IndexOf(header, name)]).ToArray();
                    Assert.Equal("hh:mm:ss", lines[1].Split(';')[Array.IndexOf(header, "Time")]);
                    string[] times = column("Time");
                    Assert.Equal("0:0:0", times[0]);
                    int[] seconds = times.Select(t => t.Split(':').Aggregate(0, (a, x) => a * 60 + int.Parse(x))).ToArray();
                    Assert.True(seconds.Zip(seconds.Skip(1), (a, b) => a < b).All(r => r), "times not rising: " + string.Join(", ", times));
                    // The columns that the summary filters are as long as Time.
                    Assert.All(rows, row =>
                        Assert.Empty(header.Where((h, c) => new[] { "Speed", "Elevation", "Watt", "Rpm" }.Contains(h) && row[c] == "")));
                    if (folder == "0001-Rossi")
                    {
                        // Speed and elevation of a step change on the same row (the summary's
                        // filter on the first step's speed leaves the log as it is).
                        string[] speed = column("Speed");
                        string[] elevation = column("Elevation");
                        Assert.Contains("4.5", speed);
                        Assert.Equal(Array.IndexOf(speed, "4.5"), Array.IndexOf(elevation, "3"));
                        Assert.Equal("0.0", speed[0]);
                    }
                }
            });
        }

        [Fact]
        public void ProtocolGoesOnWhileADialogFromThePageIsOpen()
        {
            Files.Reset();
            App.Run(app =>
            {
                app.AssignPatient("COM1", "0001");
                app.StartTest("COM1", "Short Treadmill");
                app.PumpUntil(() => app.Var("COM1", "SpeedSet") == "25", 10000, "treadmill step 0 not applied");

                // NOTE is opened from the page's tick and kept open, through its modal loop, until the
                // 3 s step has changed (or 15 s have passed).
                string atOpen = null;
                bool stepped = false;
                var open = System.Diagnostics.Stopwatch.StartNew();
                Action<Form> poll = null;
                poll = d => app.Later(100, () =>
                {
                    atOpen = atOpen ?? app.Var("COM1", "SpeedSet");
                    stepped = app.Var("COM1", "SpeedSet") == "45";
                    if (stepped || open.ElapsedMilliseconds > 15000) App.Click(d, "buttonCancel");
                    else poll(d);
                });
                app.On<NotePaziente>(d => poll(d));
                app.Click("noteCOM1");
                app.Done(30000);
                Assert.Equal("25", atOpen);
                Assert.True(stepped, "the treadmill's step did not change while NOTE was open");
            });
        }
    }
}
