/*
 * Presses the in-test adjustment buttons for two machines and waits for each dot's variables to
 * reach the expected text. Step is the shared pattern: click, pump until the variable matches or
 * the time runs out, wait 300 ms more, then assert again. This way a value that matches briefly
 * and then changes still fails. Speeds are read in tenths of km/h, so 50 is 5.0 km/h.
 */
using Fixture;
using Xunit;

namespace RunnerConnect.Tests
{
    public class AdjustTests
    {
        [Fact]
        public void ButtonsChangeSetValuesDuringTest()
        {
            // borgmax 8, with BorgMin at 6, gives the 6..8 range that the Borg presses below test.
            Files.Reset(",\"borgmax\":\"8\",\"limite_max_bpm\":\"True\"");
            App.Run(app =>
            {
                app.AssignPatient("COM1", "0001");
                app.AssignPatient("COM2", "0002");
                app.StartTest("COM1", "Long Treadmill");
                app.StartTest("COM2", "Long Bike");
                // Both tests must have applied their first step, 5.0 km/h and 100 W, before any
                // press.
                app.PumpUntil(() => app.Var("COM1", "SpeedSet") == "50" && app.Var("COM2", "WattSet") == "100", 5000, "first steps not applied");

                Step(app, "speedmoreCOM1", "COM1", "SpeedSet", "51");
                Step(app, "elevationmoreCOM1", "COM1", "ElevationSet", "30");
                // wattless lowers the bike's load by 5 W, from 100 to 95.
                Step(app, "wattlessCOM2", "COM2", "WattSet", "95");

                // Borg starts at BorgMin (6) and stays within 6..8.
                Assert.Equal("6", app.Var("COM1", "BorgSet"));
                Step(app, "borglessCOM1", "COM1", "BorgSet", "6");
                Step(app, "borgmoreCOM1", "COM1", "BorgSet", "7");
                Step(app, "borgmoreCOM1", "COM1", "BorgSet", "8");
                // A further press at the top of the range leaves 8.
                Step(app, "borgmoreCOM1", "COM1", "BorgSet", "8");

                // +5 % on the exercise: the step is applied again, scaled (5.0 km/h -> 5.25, 100 W -> 105).
                Step(app, "deltaexmoreCOM1", "COM1", "DeltaExSet", "5");
                // The scaled 5.25 km/h reads as 52.
                app.PumpUntil(() => app.Var("COM1", "SpeedSet") == "52", 4000, "the % change was not applied to the treadmill step");
                Step(app, "deltaexmoreCOM2", "COM2", "DeltaExSet", "5");
                app.PumpUntil(() => app.Var("COM2", "WattSet") == "105", 4000, "the % change was not applied to the bike step");
                // From the scaled 105, wattmore adds 5 W.
                Step(app, "wattmoreCOM2", "COM2", "WattSet", "110");

                // The max limit: on at the current set value, then lowered by 1, which lowers the speed too.
                Step(app, "limitemaxCOM1", "COM1", "LimiteMax", "52");
                Step(app, "limitemaxlessCOM1", "COM1", "LimiteMax", "51");
                // Lowering the limit to 51 pulls SpeedSet down from 52 along with it.
                Assert.Equal("51", app.Var("COM1", "SpeedSet"));
            });
        }

        [Fact]
        public void MaxLimitCapsTheSpeedOfTheNextTreadmillStep()
        {
            Files.Reset(",\"limite_max_bpm\":\"True\"");
            App.Run(app =>
            {
                app.AssignPatient("COM1", "0001");
                app.StartTest("COM1", "Long Treadmill");
                app.PumpUntil(() => app.Var("COM1", "SpeedSet") == "50", 5000, "first step not applied");
                // The limit is set at the current 5.0 km/h.
                Step(app, "limitemaxCOM1", "COM1", "LimiteMax", "50");

                // RECOVERY goes to the 6 km/h 4 % step: the incline follows, the speed stays at the limit.
                app.Click("endCOM1");
                app.PumpUntil(() => app.Var("COM1", "TestStep") == "1", 4000, "recovery step not applied");
                // The 4 % incline reads as 40 in tenths, while 6 km/h is held at the 50 limit.
                Assert.Equal("40", app.Var("COM1", "ElevationSet"));
                Assert.Equal("50", app.Var("COM1", "SpeedSet"));
            });
        }

        static void Step(App app, string button, string machine, string variable, string expected)
        {
            app.Click(button);
            // On timeout, the message reports the value seen and the one expected.
            app.PumpUntil(() => app.Var(machine, variable) == expected, 3000, button + ": " + variable + " is " + app.Var(machine, variable) + ", not " + expected);
            app.Wait(300);
            Assert.Equal(expected, app.Var(machine, variable));
        }
    }
}
