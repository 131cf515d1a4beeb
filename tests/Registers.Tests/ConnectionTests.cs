/*
 * Drives the communications setup through the Fixture App helper, starting from the two
 * connections that Files.Reset provides: COM1 as a treadmill and COM2 as a bike. The handlers
 * given to app.On answer each dialog as it opens. For SetupMacchinaForm, the first handler serves
 * Add and the second serves Edit, and SetupButton opens the setup from the main window. Each test
 * ends by comparing the text of comms.txt.
 */
using System.IO;
using System.Windows.Forms;
using Fixture;
using RunnerConnect;
using Xunit;

namespace Registers.Tests
{
    public class ConnectionTests
    {
        [Fact]
        public void MachineAddedEditedDeletedIsSavedToCommsTxt()
        {
            Files.Reset();
            App.Run(app =>
            {
                app.On<SetupMacchinaForm>(m =>
                {
                    // Add proposes COM2. It is changed to COM3, so the new row survives the later
                    // removal of COM2.
                    Assert.Equal("COM2", App.Get<ComboBox>(m, "comboBoxPort").Text);
                    App.Get<ComboBox>(m, "comboBoxPort").Text = "COM3";
                    App.Click(m, "buttonOK");
                });
                app.On<SetupMacchinaForm>(m =>
                {
                    // Choosing Bike as the type first fills in the "bike" model, and the model is
                    // then changed to jogging.
                    App.Get<ComboBox>(m, "comboBoxTipo").SelectedItem = "Bike";
                    ComboBox model = App.Get<ComboBox>(m, "comboBoxModel");
                    Assert.Equal("bike", model.Text);
                    model.SelectedItem = "jogging";
                    App.Click(m, "buttonOK");
                });
                // Yes answers the confirmation that Remove asks for.
                app.OnMessageBox(DialogResult.Yes);
                app.On<SetupComunicazioni>(f =>
                {
                    ListView list = App.Get<ListView>(f, "listViewMacchine");
                    App.Click(f, "buttonAdd");
                    App.Select(list, "COM1");
                    App.Click(f, "buttonEdit");
                    App.Select(list, "COM2");
                    App.Click(f, "buttonRemove");
                    // COM1 was edited, COM2 removed and COM3 added, in that order.
                    Assert.Equal(new[] { "COM1", "COM3" }, App.Rows(list));
                    App.Click(f, "buttonOk");
                });
                app.SetupButton("buttonComm");
            });

            Assert.Equal("COM1;Bike;jogging;4800;\nCOM3;Bike;bike;4800;\n", File.ReadAllText(Files.PathOf("comms.txt")));
        }

        [Fact]
        public void CancelledAddLeavesTheConnectionsAsTheyWere()
        {
            Files.Reset();
            App.Run(app =>
            {
                // Cancel in the Add dialog must add no row.
                app.On<SetupMacchinaForm>(m => App.Click(m, "buttonCancel"));
                app.On<SetupComunicazioni>(f =>
                {
                    App.Click(f, "buttonAdd");
                    Assert.Equal(new[] { "COM1", "COM2" }, App.Rows(App.Get<ListView>(f, "listViewMacchine")));
                    App.Click(f, "buttonOk");
                });
                app.SetupButton("buttonComm");
            });

            // Pressing OK rewrites comms.txt with the two seeded connections unchanged.
            Assert.Equal("COM1;Treadmill;RUN-7410;4800;\nCOM2;Bike;bike;4800;\n", File.ReadAllText(Files.PathOf("comms.txt")));
        }
    }
}
