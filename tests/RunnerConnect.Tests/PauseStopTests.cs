/*
 * Runs the Long protocols on both machines and exercises PAUSE, START, RECOVERY (end) and STOP in
 * turn. Speeds and elevations appear in the machine variables at ten times their protocol value,
 * so 5.0 km/h reads as 50 and 4 % as 40. Started reads 1 while running, 2 in pause and 0 once
 * stopped. Each step waits on variables with PumpUntil, because the drivers apply commands
 * asynchronously.
 */
using Fixture;
using Xunit;

namespace RunnerConnect.Tests
{
    public class PauseStopTests
    {
        [Fact]
        public void PauseResumeRecoveryAndStop()
        {
            Files.Reset();
            App.Run(app =>
            {
                app.AssignPatient("COM1", "0001");
                app.AssignPatient("COM2", "0002");
                app.StartTest("COM1", "Long Treadmill");
                app.StartTest("COM2", "Long Bike");
                // 50 is the first Long Treadmill step of 5.0 km/h, and 100 W is the first Long
                // Bike step.
                app.PumpUntil(() => app.Var("COM1", "Speed") == "50" && app.Var("COM2", "WattSet") == "100", 15000, "first steps not running");

                // PAUSE: the belt stops and the bike load drops; START resumes both at their set values.
                app.Click("pauseCOM1");
                app.Click("pauseCOM2");
                app.PumpUntil(() => app.Var("COM1", "Started") == "2" && app.Var("COM2", "Started") == "2", 3000, "not paused");
                // In pause the set values stay, while the live Speed and Watt drop to 0.
                app.PumpUntil(() => app.Var("COM1", "Speed") == "0" && app.Var("COM2", "Watt") == "0", 10000, "the machines did not stop in pause");
                // START is clicked only once the page has switched its command to startTest, so
                // the click resumes the test.
                app.PumpUntil(() => app.Page.PageShapes.FindName("startCOM1").Command.Contains("startTest")
                    && app.Page.PageShapes.FindName("startCOM2").Command.Contains("startTest"), 3000, "START does not resume");
                app.Click("startCOM1");
                app.Click("startCOM2");
                app.PumpUntil(() => app.Var("COM1", "Started") == "1" && app.Var("COM2", "Started") == "1", 15000, "not resumed");
                app.PumpUntil(() => app.Var("COM1", "Speed") == "50", 10000, "the belt did not restart at the set speed");
                app.PumpUntil(() => app.Var("COM2", "Watt") == "100", 10000, "the bike did not restart at the set load");

                // RECOVERY: both jump to the last step (6 km/h 4 %, 150 W) at its start time.
                app.Click("endCOM1");
                app.Click("endCOM2");
                // Step 1 is the last of the two 60 s steps: 6.0 km/h gives 60 and 4 % gives 40.
                app.PumpUntil(() => app.Var("COM1", "TestStep") == "1" && app.Var("COM1", "SpeedSet") == "60" && app.Var("COM1", "ElevationSet") == "40", 4000, "treadmill recovery");
                app.PumpUntil(() => app.Var("COM2", "TestStep") == "1" && app.Var("COM2", "WattSet") == "150", 4000, "bike recovery");
                // The last step starts at 60 s, and the upper bound of 65 allows for seconds
                // elapsing before the check.
                Assert.InRange(int.Parse(app.Var("COM1", "TimeSec")), 60, 65);
                // After 2.5 s the machines must still be on the last step, so recovery does not
                // advance past it.
                app.Wait(2500);
                Assert.Equal("1", app.Var("COM1", "TestStep"));
                Assert.Equal("150", app.Var("COM2", "WattSet"));

                // STOP
                app.Click("stopCOM1");
                app.Click("stopCOM2");
                app.PumpUntil(() => app.Var("COM1", "Started") == "0" && app.Var("COM2", "Started") == "0", 3000, "not stopped");
                // A stopped treadmill's SpeedSet reads four zeros, not "0".
                Assert.Equal("0000", app.Var("COM1", "SpeedSet"));
                Assert.Equal("0", app.Var("COM2", "WattSet"));
            });
        }
    }
}
