/*
 * Checks both ways of leaving the program: Esc answered No leaves the form shown and each
 * machine's Stopped variable at 0. The context menu's Close answered Yes disposes the form, sets
 * Stopped to 1 on every machine and lets each machine's MainThread end. Each message box answer is
 * queued before the action that raises it.
 */
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Fixture;
using Xunit;

namespace RunnerConnect.Tests
{
    public class ExitTests
    {
        [Fact]
        public void EscAsksThenCloseStopsAndClosesMachines()
        {
            Files.Reset();
            App.Run(app =>
            {
                var machines = new[] { app.Machine("COM1"), app.Machine("COM2") };
                foreach (var m in machines) m.WriteVariable("Stopped", "0");

                // Esc, answered No: the program stays.
                app.OnMessageBox(DialogResult.No);
                // OnKeyDown is protected, so reflection raises the Esc key as the form would
                // receive it.
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(app.Form, new object[] { new KeyEventArgs(Keys.Escape) });
                app.PumpUntil(() => app.DialogsAnswered, 5000, "Esc asked nothing");
                // The extra half second gives a close that Esc might still start time to happen
                // before the form is checked.
                app.Wait(500);
                Assert.True(app.Form.Visible);
                Assert.All(machines, m => Assert.Equal("0", m.ReadVariable("Stopped")));

                // Context menu Close, answered Yes: every machine gets StopMachine and is closed.
                app.OnMessageBox(DialogResult.Yes);
                ((ToolStripMenuItem)app.Form.ContextMenuStrip.Items["closeToolStripMenuItem"]).PerformClick();
                app.PumpUntil(() => app.Form.IsDisposed, 15000, "the program did not close");
                Assert.All(machines, m => Assert.Equal("1", m.ReadVariable("Stopped")));
                // App.Run's own Quit skips a form that is already disposed, so this close is the
                // only one.
                app.PumpUntil(() => machines.All(m => !App.Get<Thread>(m, "MainThread").IsAlive), 3000, "the machines were not closed");
            });
        }
    }
}
