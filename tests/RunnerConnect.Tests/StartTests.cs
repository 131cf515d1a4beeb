/*
 * Checks startup from the files Files.Reset writes. comms.txt lists COM1 as a Treadmill and COM2
 * as a Bike, giving one demo driver of each kind. The menu page shown after the splash has an
 * exercise button for each.
 */
using System.Linq;
using BeldaLix;
using Fixture;
using Norrozo;
using Xunit;

namespace RunnerConnect.Tests
{
    public class StartTests
    {
        [Fact]
        public void OneDemoMachineEachCommsLineAndMenuPageAfterSplash()
        {
            Files.Reset();
            App.Run(app =>
            {
                // Only dots named COM… are machines, so any other installed dots are ignored.
                var machines = app.Engine.InstalledDots.Cast<Dot>().Where(d => d.Name.StartsWith("COM")).ToList();
                Assert.Equal(new[] { "COM1", "COM2" }, machines.Select(d => d.Name).ToArray());
                Assert.IsType<RunnerDotTrackMasterDemo>(machines[0]);
                Assert.IsType<RunnerDotErgolineDemo>(machines[1]);
                Assert.Equal("Treadmill", machines[0].ReadVariable("Type"));
                Assert.Equal("Bike", machines[1].ReadVariable("Type"));
                Assert.NotNull(app.Page.PageShapes.FindName("exercCOM1"));
                Assert.NotNull(app.Page.PageShapes.FindName("exercCOM2"));
            });
        }
    }
}
