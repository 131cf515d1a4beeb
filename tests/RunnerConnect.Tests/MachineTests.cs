/*
 * Clicking a machine's type label toggles its connection once enable_disconnect is on.
 * Disconnecting sets NoConnect to 1, hides that machine's panel but not its label, and prefixes
 * the label with "OFF - ". A second click undoes all three, and COM2 is unaffected throughout.
 */
using System.IO;
using Fixture;
using Xunit;

namespace RunnerConnect.Tests
{
    public class MachineTests
    {
        [Fact]
        public void StoppedMachineDisconnectsAndReconnectsFromItsLabel()
        {
            // The text is spliced into setup.txt's JSON object, so it starts with a comma.
            Files.Reset(",\"enable_disconnect\":\"True\"");
            App.Run(app =>
            {
                app.Click("typeCOM1");
                app.PumpUntil(() => app.Var("COM1", "NoConnect") == "1", 5000, "not disconnected");
                app.PumpUntil(() => !app.Page.PageShapes.FindName("startCOM1").Visible, 3000, "the panel stays shown");
                app.PumpUntil(() => app.Page.PageShapes.FindName("typeCOM1").Text.StartsWith("OFF - "), 3000, "the label does not show OFF");
                Assert.True(app.Page.PageShapes.FindName("typeCOM1").Visible);
                // Only the clicked machine's panel is hidden.
                Assert.True(app.Page.PageShapes.FindName("startCOM2").Visible);

                app.Click("typeCOM1");
                app.PumpUntil(() => app.Var("COM1", "NoConnect") == "0", 5000, "not reconnected");
                app.PumpUntil(() => app.Page.PageShapes.FindName("startCOM1").Visible, 3000, "the panel stays hidden");
                app.PumpUntil(() => !app.Page.PageShapes.FindName("typeCOM1").Text.StartsWith("OFF"), 3000, "the label still shows OFF");
            });
        }
    }
}
